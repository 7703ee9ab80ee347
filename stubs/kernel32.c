/*
 * Stand-in for the two kernel32.dll calls that WinApiLib.WinCall makes, for Linux under Mono.
 * Mono looks kernel32.dll up in the process itself, so this library is loaded with LD_PRELOAD.
 * QueryDosDevice lists the device names found in /dev; GetVersionEx answers from uname.
 */
#include <dirent.h>
#include <errno.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/utsname.h>

typedef struct
{
	int dwOSVersionInfoSize;
	int dwMajorVersion;
	int dwMinorVersion;
	int dwBuildNumber;
	int dwPlatformId;
	char szCSDVersion[128];
} OSVERSIONINFO;

/* Appends one '\0'-ended name at pos; returns the new position, or -1 when it does not fit. */
static int AppendName(char *pBuf, int nPos, int nMax, const char *szName)
{
	int nLen = (int)strlen(szName) + 1;
	if (nPos + nLen > nMax)
	{
		return -1;
	}
	memcpy(pBuf + nPos, szName, nLen);
	return nPos + nLen;
}

/* Returns the chars written, list end included, or 0 when the list does not fit in ucchMax. */
int QueryDosDevice(const char *lpDeviceName, char *lpTargetPath, int ucchMax)
{
	int nPos = 0;

	if (lpDeviceName != NULL)
	{
		char szPath[4096];
		struct stat st;
		snprintf(szPath, sizeof(szPath), "/dev/%s", lpDeviceName);
		if (stat(szPath, &st) != 0)
		{
			return 0;
		}
		nPos = AppendName(lpTargetPath, 0, ucchMax, szPath);
	}
	else
	{
		struct dirent *pEntry;
		DIR *pDir = opendir("/dev");
		if (pDir == NULL)
		{
			return 0;
		}
		while (nPos >= 0 && (pEntry = readdir(pDir)) != NULL)
		{
			if (strcmp(pEntry->d_name, ".") != 0 && strcmp(pEntry->d_name, "..") != 0)
			{
				nPos = AppendName(lpTargetPath, nPos, ucchMax, pEntry->d_name);
			}
		}
		closedir(pDir);
	}

	if (nPos < 0 || nPos + 1 > ucchMax)
	{
		errno = 122; /* ERROR_INSUFFICIENT_BUFFER, the last error the caller reads */
		return 0;
	}
	lpTargetPath[nPos++] = '\0';
	return nPos;
}

int GetVersionEx(OSVERSIONINFO *pInfo)
{
	struct utsname name;

	if (pInfo->dwOSVersionInfoSize != (int)sizeof(OSVERSIONINFO) || uname(&name) != 0)
	{
		return 0;
	}
	pInfo->dwMajorVersion = 0;
	pInfo->dwMinorVersion = 0;
	pInfo->dwBuildNumber = 0;
	sscanf(name.release, "%d.%d.%d", &pInfo->dwMajorVersion, &pInfo->dwMinorVersion,
		&pInfo->dwBuildNumber);
	pInfo->dwPlatformId = 2;
	snprintf(pInfo->szCSDVersion, sizeof(pInfo->szCSDVersion), "%s", name.version);
	return 1;
}
