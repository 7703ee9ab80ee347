using System;
using System.Runtime.InteropServices;

namespace WinApiLib
{
	public class WinCall
	{
		
		/// <summary>
		/// List with Dos names of device
		/// </summary>
		[DllImport("kernel32.dll", SetLastError=true)] 
		private static extern int QueryDosDevice 
		(string lpDeviceName, IntPtr lpTargetPath, int ucchMax); 


		[DllImport("kernel32")] 
		private static extern bool GetVersionEx 
			( 
			[In, Out] OSVERSIONINFO osvi 
			); 

		// os version 

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)] 
		public class OSVERSIONINFO 
		{ 
			public int dwOSVersionInfoSize; 
			public int dwMajorVersion; 
			public int dwMinorVersion; 
			public int dwBuildNumber; 
			public int dwPlatformId; 

			[MarshalAs(UnmanagedType.ByValTStr,SizeConst=128)] 
			public string szCSDVersion; 
		} 

		// platform calls 
		public enum ePlatform 
		{ 
			VER_PLATFORM_WIN32_NT = 2 
		} 


		/// <summary>
		/// Update overlay window 
		/// </summary>
		/// <param name="nHandle">handle of overlay window</param>
		/// <param name="nX">X position</param>
		/// <param name="nY">Y position</param>
		/// <param name="nWidth">width</param>
		/// <param name="nHeight">height</param>
		/// <returns>updated handle</returns>
		[DllImport("ProxyLib.dll", ExactSpelling=true)]
		private static extern int RGAUpdatePosition(int nHandle, int nX, int nY, int nWidth, int nHeight);

		/// <summary>
		/// Update overlay window
		/// </summary>
		/// <param name="nHandle">handle of overlay window</param>
		/// <param name="nX">X position</param>
		/// <param name="nY">Y position</param>
		/// <param name="nWidth">width</param>
		/// <param name="nHeight">height</param>
		/// <returns>update handle</returns>
		public static int UpdatePosition(int nHandle, int nX, int nY, int nWidth, int nHeight)
		{
			return RGAUpdatePosition(nHandle, nX, nY, nWidth, nHeight);
		}

		/// <summary>
		/// Query MS-DOS device letter names
		/// </summary>
		/// <returns>returns array with device names</returns>
		public static string[] QueryDosDevice()
		{
			int Result = 0;
			int Max = 100;
			const int MAX_BUFFER_VALUE = 65535;
			string Devlist = null;
			IntPtr ptrDevlist;
			string[] splitStrArray = null;

			// Each failed call retries with a buffer ten times larger: 100, 1000, 10000, then
			// 100000 bytes. After 100000 no longer passes the limit check, so a further failure
			// throws.
			while (Result == 0)
			{
				// The block is freed in finally on every pass, including break and throw, so each
				// retry allocates a new one.
				ptrDevlist = Marshal.AllocHGlobal(Max);
				if (ptrDevlist != IntPtr.Zero)
				{
					try
					{
						// A null device name asks for every device name. The names come back
						// separated by zero chars, and Result counts the chars written.
						Result = WinCall.QueryDosDevice(null, ptrDevlist, Max);
						if (Result != 0)
						{
							Devlist = Marshal.PtrToStringAnsi(ptrDevlist, Result);
							// Splitting on zero chars leaves empty entries where the list ends
							// with terminators.
							splitStrArray = Devlist.Split('\0');
							break;
						}
						else 
						{
							if (Max<MAX_BUFFER_VALUE)
							{
								Max *= 10;
							}
							else
							{
								throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
							}
						}
					}
					finally
					{
						Marshal.FreeHGlobal(ptrDevlist);
					}
				}
				else throw new OutOfMemoryException();
			}
			return splitStrArray;
		}


		public static bool Win32GetVersionEx 
			( 
			[In, Out] OSVERSIONINFO lpVersionInformation 
			) 
		{ 
			// GetVersionEx reads this size before it fills the structure, so it must be set first.
			// With five ints and a 128-char ANSI string it is 20 + 128 = 148 bytes.
			lpVersionInformation.dwOSVersionInfoSize = 
				Marshal.SizeOf(lpVersionInformation);

			return GetVersionEx(lpVersionInformation); 
		} 

		/// <summary>
		/// flags for overlay window
		/// </summary>
		public const int  HWND_BOTTOM =		1;
		/// <summary>
		/// Negative values are special insert-after positions for SetWindowPos, not real window
		/// handles.
		/// </summary>
		public const int  HWND_TOPMOST =	-1;
		public const int  HWND_NOTOPMOST =	-2;
		public const int  HWND_TOP =		0;
		/// <summary>
		/// Flags are bits and can be combined with |. For example, SWP_NOSIZE | SWP_NOMOVE changes
		/// only the z-order.
		/// </summary>
		public const uint SWP_NOSIZE =		0x0001;
		public const uint SWP_NOMOVE =		0x0002;
		public const uint SWP_SHOWWINDOW =	0x0040;
		public const uint SWP_HIDEWINDOW =	0x0080;
		
		/// <summary>
		/// Update position of overlay window
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="hWndInsertAfter"></param>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		/// <param name="cx"></param>
		/// <param name="cy"></param>
		/// <param name="uFlags"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern bool SetWindowPos(int hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
	}
}
