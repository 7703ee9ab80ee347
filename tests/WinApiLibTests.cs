/*
 * Checks WinApiLib helpers against the running system: DebugHelper's exception text and its output
 * through Trace, and WinCall's device names, version info and window calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using WinApiLib;
using Xunit;

namespace UGALib.Tests
{
    public class WinApiLibTests
    {
        [Fact]
        public void DebugHelperDetailsReachTrace()
        {
            Exception e;
            // Throwing and catching sets the stack trace and TargetSite that GetDetails reports.
            try { throw new InvalidOperationException("port lost"); }
            catch (Exception x) { e = x; }
            string strDetails = DebugHelper.GetDetails(e);
            // The text begins with "Error:", the message and a newline, and then names the
            // throwing method.
            Assert.StartsWith("Error:port lost\n", strDetails);
            Assert.Contains("TargetSite --- Void DebugHelperDetailsReachTrace()", strDetails);

            StringWriter sw = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(sw);
            Trace.Listeners.Add(listener);
            try
            {
                DebugHelper.WriteDetails(e);
                listener.Flush();
            }
            finally
            {
                // The listener is removed in finally, so the global Trace.Listeners list is not
                // left holding it.
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains(strDetails, sw.ToString());
        }

        [Fact]
        public void QueryDosDeviceListsDevNames()
        {
            Assert.Contains("null", WinCall.QueryDosDevice());
        }

        [Fact]
        public void GetVersionExFillsVersionAndPlatform()
        {
            WinCall.OSVERSIONINFO info = new WinCall.OSVERSIONINFO();
            Assert.True(WinCall.Win32GetVersionEx(info));
            Assert.Equal((int)WinCall.ePlatform.VER_PLATFORM_WIN32_NT, info.dwPlatformId);
            // The reported major and minor version must match the start of the kernel release
            // string.
            Assert.StartsWith(info.dwMajorVersion + "." + info.dwMinorVersion + ".",
                File.ReadAllText("/proc/sys/kernel/osrelease"));
            Assert.False(string.IsNullOrEmpty(info.szCSDVersion));
        }

        [Fact]
        public void WindowCallsReturn()
        {
            Assert.Equal(1234, WinCall.UpdatePosition(1234, 0, 0, 100, 100));
            using (Form form = new Form())
            {
                form.Show();
                // The test only checks that SetWindowPos returns without throwing for a shown
                // form's handle.
                WinCall.SetWindowPos(form.Handle.ToInt32(), WinCall.HWND_TOP, 10, 10, 0, 0,
                    WinCall.SWP_NOSIZE | WinCall.SWP_SHOWWINDOW);
            }
        }
    }
}
