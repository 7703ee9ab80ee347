using System;
using System.Threading;
using InstrumentLib;

namespace UGASingleControl
{
    /// <summary>
    /// Instrument monitor: about once a second, while an instrument is set and connected and UGA
    /// commands are not locked, it has the main frame refresh what it shows.
    /// </summary>
    public class CUGAMonitor
    {
        private const int PassInterval = 1000;

        bool bRunning = false;
        //EventWaitHandle used to notice that the monitor thread has finished
        AutoResetEvent waitHandle = null;
        //EventWaitHandle used to wake the monitor thread before its next pass is due
        AutoResetEvent wakeEvent = null;
        //Held by a pass, so LockUGACommands waits for a pass in progress to end
        object commandLock = new object();
        bool bCommandsLocked = false;
        CUGABaseControl mainFrame = null;

        public CBaseUGAInstrument Instrument
        {
            get
            {
                return _instrument;
            }
            set
            {
                lock (this)
                {
                    _instrument = value;
                }
            }
        }
        private CBaseUGAInstrument _instrument = null;

        public CUGAMonitor(CUGABaseControl _mainFrame)
        {
            mainFrame = _mainFrame;
            waitHandle = new AutoResetEvent(false);
            wakeEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Start a new thread and monitor in it; a run still active is stopped first.
        /// </summary>
        public bool StartMonitor()
        {
            if (!StopMonitor())
                return false;
            lock (this)
            {
                bRunning = true;
            }
            Thread thread = new Thread(new ParameterizedThreadStart(MonitorFunc));
            thread.Start(this);
            return true;
        }

        /// <summary>
        /// Stop the current thread; false when it has not ended within 6000 ms.
        /// </summary>
        public bool StopMonitor()
        {
            lock (this)
            {
                if (!bRunning)
                {
                    return true;
                }
            }
            bRunning = false;
            wakeEvent.Set();
            return waitHandle.WaitOne(6000, false);
        }

        private static void MonitorFunc(object data)
        {
            if (data is CUGAMonitor)
            {
                CUGAMonitor monitor = (CUGAMonitor)data;
                monitor.Go();
            }
        }

        public void Go()
        {
            waitHandle.Reset();
            while (bRunning)
            {
                lock (commandLock)
                {
                    CBaseUGAInstrument instrument = Instrument;
                    if (!bCommandsLocked && instrument != null && instrument.Connected)
                    {
                        mainFrame.UpdateFields(this, EventArgs.Empty);
                        mainFrame.UpdateComponentStatus();
                        mainFrame.UpdateErrorStatus();
                    }
                }
                wakeEvent.WaitOne(PassInterval, false);
            }
            waitHandle.Set();
        }

        /// <summary>
        /// Holds the passes off until UnlockUGACommands; a pass in progress ends first.
        /// </summary>
        public void LockUGACommands()
        {
            lock (commandLock)
            {
                bCommandsLocked = true;
            }
        }

        public void UnlockUGACommands()
        {
            lock (commandLock)
            {
                bCommandsLocked = false;
            }
        }
    }
}
