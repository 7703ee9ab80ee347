/*
 * Serial-line stand-in: lets Mono's System.IO.Ports.SerialPort open a pty, which takes the place
 * of the instrument's serial port here (tests and the example make the pty with socat).
 * Opening a port sets DTR with TIOCMBIS, which a pty refuses with ENOTTY. Loaded with LD_PRELOAD,
 * this wraps ioctl: only when the real call fails with ENOTTY, it accepts the modem-line sets
 * (TIOCMBIS, TIOCMBIC, TIOCMSET) and answers TIOCMGET with DSR, CTS and CD on.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*pRealIoctl)(int, unsigned long, void *) = 0;
	va_list args;
	void *pArg;
	int nRet;

	va_start(args, request);
	pArg = va_arg(args, void *);
	va_end(args);

	if (pRealIoctl == 0)
	{
		pRealIoctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	}
	nRet = pRealIoctl(fd, request, pArg);
	if (nRet == -1 && errno == ENOTTY)
	{
		switch (request)
		{
		case TIOCMBIS:
		case TIOCMBIC:
		case TIOCMSET:
			return 0;
		case TIOCMGET:
			*(int *)pArg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
			return 0;
		}
	}
	return nRet;
}
