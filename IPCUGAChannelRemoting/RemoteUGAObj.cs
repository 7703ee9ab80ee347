/*
 * Lets remote callers reach a fixed table of instruments through one marshal-by-reference object,
 * passing each indexed call to that instrument's Connector. Static manual-reset events mark when
 * UGA and RGA commands are running. Begin methods set the Begin event and reset End. End methods
 * do the reverse. The Wait methods let another thread block until a window opens or, after seeing
 * it open, until it closes. The table and the events are static, so all instances share them.
 * Init, which SetInstrument runs if needed, must run before any indexed call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UGARemote;
using InstrumentLib;

namespace IPCUGAChannelRemoting
{
    public class RemoteUGAObj : MarshalByRefObject, IMultiUGARemote
    {
        private static ReaderWriterLock rwLock = new ReaderWriterLock();
        /// <summary>
        /// Holds five slots once Init runs, indexed 0 to 4; a slot with no instrument is null.
        /// </summary>
        public static List<CBaseUGAInstrument> instrumentList = null;

        /// <summary>
        /// All four events start signalled, so until a Begin or End resets one, waits on them
        /// return at once.
        /// </summary>
        private static EventWaitHandle UGACommandBegin = new ManualResetEvent(true);
        private static EventWaitHandle RGACommandBegin = new ManualResetEvent(true);
        private static EventWaitHandle UGACommandEnd = new ManualResetEvent(true);
        private static EventWaitHandle RGACommandEnd = new ManualResetEvent(true);
        private static object monitorLock = new object();
        /// <summary>
        /// Holds both Begin events. WaitAny returns once either kind of command is open; WaitAll
        /// returns only when both are.
        /// </summary>
        private static WaitHandle[] waitHandles = new WaitHandle[2] { UGACommandBegin, RGACommandBegin };
        /// <summary>
        /// Number of RGA commands now in progress, changed only through Interlocked.
        /// </summary>
        private static int m_nRGALocks = 0;
        static UGAUtilLib.CErrorLogger logger = new UGAUtilLib.CErrorLogger();

        /// <summary>
        /// An index outside 0 to 4 makes the List indexer throw ArgumentOutOfRangeException, since
        /// Init adds exactly five slots and nothing here grows the list.
        /// </summary>
        public static void SetInstrument(int ind, CBaseUGAInstrument instrument)
        {
            if (instrumentList == null)
            {
                RemoteUGAObj.Init();
            }

            instrumentList[ind] = instrument;
        }

        public static CBaseUGAInstrument GetInstrument(int ind)
        {
            return instrumentList[ind];
        }

        public RemoteUGAObj()
        {
        }

        public static void Init()
        {
            if (instrumentList == null)
            {
                instrumentList = new List<CBaseUGAInstrument>();
                // The slots are filled with null first so SetInstrument can assign by index,
                // because the List indexer cannot add items.
                for (int i = 0; i < 5; i++)
                {
                    instrumentList.Add(null);
                }
            }
        }

        public bool ProbeUGA(int ind)
        {
            return true;
        }

        public bool IsConnectedToRGA(int ind)
        {
            // A missing instrument or connector counts as not connected instead of throwing.
            if (instrumentList[ind] == null || instrumentList[ind].Connector == null)
            {
                return false;
            }

            return instrumentList[ind].Connector.bConnectedViaProxy;
        }

        /// <summary>
        /// Returns true only when the slot has an instrument whose connector exists and is not
        /// marked occupied.
        /// </summary>
        public bool CheckDeviceAvailability(int ind)
        {
            if (instrumentList[ind] == null)
            {
                return false;
            }

            if (instrumentList[ind].Connector == null)
            {
                return false;
            }

            if (instrumentList[ind].Connector.bOccupied)
            {
                return false;
            }

            return true;
        }

        public bool Connect(int ind)
        {
            bool bSucceed = instrumentList[ind].Connector.Connect();
            // Stores the result on the connector, where IsConnectedToRGA reads it back.
            instrumentList[ind].Connector.bConnectedViaProxy = bSucceed;
            return bSucceed;
        }

        public bool Disconnect(int ind)
        {
            // Releasing first wakes any thread waiting for an RGA or UGA command to end, so none
            // stays blocked after the link is dropped.
            RemoteUGAObj.ReleaseAllCommands();
            instrumentList[ind].Connector.bConnectedViaProxy = false;
            logger.FlushBuffer();
            return true;
        }

        public static void WaitForAnyCommands()
        {
            WaitHandle.WaitAny(waitHandles, Timeout.Infinite, false);
        }

        public static void WaitForAllCommands()
        {
            WaitHandle.WaitAll(waitHandles, Timeout.Infinite, false);
        }

        /// <summary>
        /// Acts only if an RGA window is open right now. It resets Begin itself, blocks until
        /// EndRGACommand or a release sets End, then resets End again. If no window is open it
        /// returns at once.
        /// </summary>
        public static void WaitForRGACommandsToComplete()
        {
            if (RGACommandBegin.WaitOne(0, false))
            {
                RGACommandBegin.Reset();
                RGACommandEnd.WaitOne(-1, false);
                RGACommandEnd.Reset();
            }
        }

        public static void WaitForUGACommandsToComplete()
        {
            if (UGACommandBegin.WaitOne(0, false))
            {
                UGACommandBegin.Reset();
                UGACommandEnd.WaitOne(-1, false);
                UGACommandEnd.Reset();
            }
        }

        public static void BeginRGACommand()
        {
            // The counter lets RGA commands overlap: only the first Begin opens the window and
            // only the last End closes it. With 3 overlapping calls, the count goes 1, 2, 3, then
            // 2, 1, 0, and only the moves to 1 and to 0 touch the events.
            // The value Increment returns is tested, so of two threads racing here exactly one
            // sees 1 and opens the window.
            if (Interlocked.Increment(ref m_nRGALocks) == 1)
            {
                RGACommandEnd.Reset();
                RGACommandBegin.Set();
            }
        }

        public static void EndRGACommand()
        {
            // Only the call that brings the count to 0 closes the window and wakes
            // WaitForRGACommandsToComplete.
            if (Interlocked.Decrement(ref m_nRGALocks) == 0)
            {
                RGACommandBegin.Reset();
                RGACommandEnd.Set();
            }
        }

        /// <summary>
        /// UGA commands keep no count. A second Begin before an End changes nothing, and the first
        /// End closes the window.
        /// </summary>
        public static void BeginUGACommand()
        {
            UGACommandEnd.Reset();
            UGACommandBegin.Set();
        }

        public static void EndUGACommand()
        {
            UGACommandBegin.Reset();
            UGACommandEnd.Set();
        }

        public static void ReleaseAllCommands()
        {
            ReleaseRGACommands();
            ReleaseUGACommands();
        }

        /// <summary>
        /// Closes the RGA window whatever the count, and lets every waiter go.
        /// </summary>
        public static void ReleaseRGACommands()
        {
            // Zeroing the count means the next BeginRGACommand sees 1 and opens a fresh window.
            Interlocked.Exchange(ref m_nRGALocks, 0);
            RGACommandBegin.Reset();
            RGACommandEnd.Set();
        }

        public static void ReleaseUGACommands()
        {
            EndUGACommand();
        }


        public bool SendAsciiString(int ind, string str)
        {            
            // A carriage return is appended as the line terminator before sending.
            str += '\r';

            return instrumentList[ind].Connector.SendCommand(str);
        }

        public bool GetInBufferCount(int ind, out int n)
        {
            return instrumentList[ind].Connector.GetInBufferCount(out n);
        }

        public bool GetAsciiString(int ind, ref string str, int dwTimeOut)
        {
            return instrumentList[ind].Connector.Receive(ref str, dwTimeOut);
        }

        public int FlushInBuffer(int ind)
        {
            int nRecv = instrumentList[ind].Connector.FlushInBuffer();
            logger.FlushBuffer();
            return nRecv;
        }

        /// <summary>
        /// Sends the same query ten times and reads each reply with a 1000 ms timeout into a local
        /// string. The results are dropped and 0 is always returned.
        /// </summary>
        public int SendBunchTestCommands(int ind)
        {
            string str = "";
            for (int i = 0; i < 10; i++)
            {
                instrumentList[ind].Connector.SendCommand("FL?\r\n");
                instrumentList[ind].Connector.Receive(ref str, 1000);
            }
            return 0;
        }

        public bool WaitAndGetInBufferCount(int ind, int nn, ref int nc, int dwMaxWaitTime)
        {
            return instrumentList[ind].Connector.WaitAndGetInBufferCount(nn, ref nc, dwMaxWaitTime);
        }

        public bool GetDsr(int ind)
        {
            return instrumentList[ind].Connector.GetDsr();
        }

        public bool GetSinglePoint(int ind, ref int current, int dwMaxWaitTime)
        {
            bool bGetSinglePoint = false;
            // The point is read only if the buffer wait for 4 succeeds. A dwMaxWaitTime of 0 or
            // less skips the wait, so the method returns false without reading and current keeps
            // its value.
            int nc = 4;

            if (dwMaxWaitTime > 0)
            {
                bGetSinglePoint = instrumentList[ind].Connector.WaitAndGetInBufferCount(4, ref nc, dwMaxWaitTime);
            }

            if (bGetSinglePoint)
            {
                bGetSinglePoint = instrumentList[ind].Connector.GetSinglePoint(ref current);
            }

            return bGetSinglePoint;
        }

        public bool IsValid(int ind)
        {
            return instrumentList[ind].Connector.IsValid();
        }

        public void Lock()
        {
        }

        public void Unlock()
        {
        }

        public bool WaitLineDisconnection(int ind)
        {
            return instrumentList[ind].Connector.WaitLineDisconnection();
        }

        public void ShakeMonitor(int ind)
        {
            if (instrumentList[ind] != null)
            {
                instrumentList[ind].Connector.ShakeMonitor();
            }
        }

        public bool ReadBytes(int ind, int n, ref char[] arr)
        {
            // Rejects a null array or an n outside 0 to arr.Length, so the copy loop cannot write
            // past arr.
            if (arr == null || n < 0 || n > arr.Length)
            {
                return false;
            }

            byte[] tmp = new byte[n];
            bool bSucceed = instrumentList[ind].Connector.ReadBytes(n, tmp);
            if (bSucceed)
            {
                for (int i = 0; i < n; ++i)
                {
                    // Each byte becomes the char with the same code, 0 to 255. If the read fails,
                    // arr is left untouched.
                    arr[i] = (char)tmp[i];
                }
            }
            return bSucceed;
        }

        public bool GetErrorMessage(int ind, ref string str)
        {
            // Always returns true; the message is whatever the connector reports.
            str = instrumentList[ind].Connector.GetErrorMessage();
            return true;
        }
    }
}
