using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace InstrumentLib
{
    /// <summary>
    /// The link to one instrument over a serial port. No call throws: a failure returns false (or
    /// 0) and keeps its message for GetErrorMessage.
    /// </summary>
    public class CConnector
    {
        /// <summary>
        /// Time in ms that ReadBytes and GetSinglePoint wait for their bytes.
        /// </summary>
        private const int ReadTimeout = 1000;

        public bool bConnected = false;
        public bool bAvailable = false;
        /// <summary>
        /// Set when Connect finds the port held by another program.
        /// </summary>
        public bool bOccupied = false;
        public bool bConnectedViaProxy = false;
        public CBaseUGAInstrument instrument = null;

        protected SerialPort m_port;
        protected string m_strErrorMessage = "";
        private AutoResetEvent m_shakeEvent = new AutoResetEvent(false);

        public CConnector(string strPortName)
        {
            m_port = new SerialPort(strPortName);
            CInstrumentPool.Instance.Add(this);
        }

        public ConnectorType GetConnectorType()
        {
            return ConnectorType.Serial;
        }

        /// <summary>
        /// A port that is already open stays open and counts as connected.
        /// </summary>
        public bool Connect()
        {
            try
            {
                if (!m_port.IsOpen)
                {
                    m_port.Open();
                }
                bOccupied = false;
                bConnected = true;
            }
            catch (Exception e)
            {
                bOccupied = e is UnauthorizedAccessException;
                bConnected = false;
                m_strErrorMessage = e.Message;
            }
            bAvailable = bConnected;
            return bConnected;
        }

        public bool Disconnect()
        {
            try
            {
                m_port.Close();
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
            bConnected = false;
            return true;
        }

        public bool SendCommand(string str)
        {
            try
            {
                m_port.Write(str);
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one reply ended by '\r'; a '\n' on either side of the reply is dropped.
        /// </summary>
        public bool Receive(ref string str, int nTimeOut)
        {
            try
            {
                m_port.ReadTimeout = nTimeOut;
                str = m_port.ReadTo("\r").Trim('\n');
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
            return true;
        }

        public bool GetInBufferCount(out int n)
        {
            try
            {
                n = m_port.BytesToRead;
            }
            catch (Exception e)
            {
                n = 0;
                m_strErrorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Discards the bytes waiting and returns how many there were.
        /// </summary>
        public int FlushInBuffer()
        {
            int n;
            if (!GetInBufferCount(out n))
            {
                return 0;
            }
            try
            {
                m_port.DiscardInBuffer();
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return 0;
            }
            return n;
        }

        /// <summary>
        /// True as soon as nn bytes wait, false when nMaxWaitTime ms pass first; nc is the count
        /// last seen.
        /// </summary>
        public bool WaitAndGetInBufferCount(int nn, ref int nc, int nMaxWaitTime)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (GetInBufferCount(out nc))
            {
                if (nc >= nn)
                {
                    return true;
                }
                if (watch.ElapsedMilliseconds >= nMaxWaitTime)
                {
                    m_strErrorMessage = "Timed out waiting for " + nn + " bytes";
                    return false;
                }
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>
        /// The next four bytes as a little-endian int.
        /// </summary>
        public bool GetSinglePoint(ref int current)
        {
            byte[] buf = new byte[4];
            if (!ReadBytes(4, buf))
            {
                return false;
            }
            current = buf[0] | (buf[1] << 8) | (buf[2] << 16) | (buf[3] << 24);
            return true;
        }

        /// <summary>
        /// Reads exactly n bytes into buf, or fails when they do not come within ReadTimeout.
        /// </summary>
        public bool ReadBytes(int n, byte[] buf)
        {
            try
            {
                m_port.ReadTimeout = ReadTimeout;
                for (int nRead = 0; nRead < n; )
                {
                    nRead += m_port.Read(buf, nRead, n - nRead);
                }
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
            return true;
        }

        public bool GetDsr()
        {
            try
            {
                return m_port.DsrHolding;
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
        }

        public bool IsValid()
        {
            return m_port.IsOpen;
        }

        /// <summary>
        /// Blocks until the line drops (DSR off or the port closed) and returns true, or returns
        /// false when ShakeMonitor wakes it first.
        /// </summary>
        public bool WaitLineDisconnection()
        {
            m_shakeEvent.Reset();
            while (IsValid() && GetDsr())
            {
                if (m_shakeEvent.WaitOne(50, false))
                {
                    return false;
                }
            }
            return true;
        }

        public void ShakeMonitor()
        {
            m_shakeEvent.Set();
        }

        public string GetErrorMessage()
        {
            return m_strErrorMessage;
        }
    }
}
