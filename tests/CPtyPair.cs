using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace UGALib.Tests
{
    /// <summary>
    /// A connected pty pair made by socat: PortName is the instrument's line, Far the test's end
    /// of it, where the test plays the instrument.
    /// </summary>
    internal sealed class CPtyPair : IDisposable
    {
        private Process m_socat;
        public string PortName;
        public SerialPort Far;

        public CPtyPair()
        {
            string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            PortName = Path.Combine(strDir, "ttyUGA");
            string strFar = Path.Combine(strDir, "ttyFar");
            m_socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + PortName + " pty,raw,echo=0,link=" + strFar) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(PortName) && File.Exists(strFar)); i++)
            {
                Thread.Sleep(50);
            }
            Far = new SerialPort(strFar) { ReadTimeout = 2000 };
            Far.Open();
        }

        public void Dispose()
        {
            Far.Close();
            m_socat.Kill();
            m_socat.WaitForExit();
        }
    }
}
