using System.Diagnostics;

namespace UGAUtilLib
{
    /// <summary>
    /// Keeps whether the RGA program's window is docked, and finds the RGA program by its process
    /// name.
    /// </summary>
    public class CRGADockController
    {
        private const string RGAProcessName = "rga3_0";
        private static CRGADockController m_instance = new CRGADockController();

        public bool bDocked = false;

        public static CRGADockController Instance { get { return m_instance; } }

        public void EnableDocking(bool bEnable)
        {
            bDocked = bEnable;
        }

        /// <summary>
        /// True while a process of the RGA program's name runs.
        /// </summary>
        public bool DetectRGA()
        {
            return Process.GetProcessesByName(RGAProcessName).Length > 0;
        }
    }
}
