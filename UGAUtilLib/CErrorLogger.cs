using System.Diagnostics;

namespace UGAUtilLib
{
    /// <summary>
    /// Error log: the errors are written to System.Diagnostics.Trace (as DebugHelper.WriteDetails
    /// does), and FlushBuffer flushes them to its listeners.
    /// </summary>
    public class CErrorLogger
    {
        public void FlushBuffer()
        {
            Trace.Flush();
        }
    }
}
