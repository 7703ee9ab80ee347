/*
 * Runs a background worker thread that busy-waits while a volatile running flag is set, and lets
 * callers start and stop it. StartService stops any running worker first, resets the manual-reset
 * event, sets the flag and starts a thread that calls Go. StopService clears the flag and waits up
 * to six seconds for Go to signal the event. The Instrument property is guarded by a reader/writer
 * lock.
 */
using System.Threading;
using InstrumentLib;

namespace UGASingleControl
{
    public class CRGAService
    {
        private CBaseUGAInstrument   _instrument;

        private volatile bool        bRunning = false;

        private EventWaitHandle      waitHandle = null;
        private System.Threading.ReaderWriterLock rwLock = null;
        private CUGABaseControl mainFrame = null;
        
        
        
        public CRGAService(CUGABaseControl _mainFrame)
        {
            mainFrame=_mainFrame;
            // Manual reset, so every StopService waiting on the same run is released.
            waitHandle = new ManualResetEvent(false);
            rwLock = new System.Threading.ReaderWriterLock();
        }
        public CBaseUGAInstrument Instrument
        {
            get
            {
                try
                {
                    // A timeout of -1 waits without limit, so readers block while a writer holds
                    // the lock.
                    rwLock.AcquireReaderLock(-1);
                    return _instrument;
                }
                finally
                {
                    rwLock.ReleaseReaderLock();
                }
            }
            set
            {
                try
                {
                    rwLock.AcquireWriterLock(-1);
                    _instrument = value;
                }
                finally
                {
                    rwLock.ReleaseWriterLock();
                }
            }
        }

        public bool StartService()
        {
            lock (this)
            {
                // Monitor locks are reentrant, so StopService can take the same lock here, and a
                // failed stop aborts the restart.
                if (bRunning)
                {
                    if (!StopService())
                    {
                        return false;
                    }
                }

                // The event is reset before the flag is set, so a later StopService waits for this
                // run's signal.
                waitHandle.Reset();
                bRunning = true;
            }

            Thread workerThread = new Thread(new ParameterizedThreadStart(ServiceFunc));

            workerThread.Start(this);

            return true;
        }


        public bool StopService()
        {
            lock (this)
            {
                if (!bRunning)
                {
                    return true;
                }
            }
            bRunning = false;
            // This returns false if the worker has not signalled within 6000 ms, and StartService
            // passes that on.
            return waitHandle.WaitOne(6000, false);
        }

        private static void ServiceFunc(object data)
        {
            if (data is CRGAService)
            {
                CRGAService rgaService = (CRGAService)data;

                rgaService.Go();
            }
        }



        public void Go()
        {
            waitHandle.Reset();

            // The loop body is empty, so the thread spins until StopService clears the volatile
            // flag.
            while (bRunning)
            {
            }

            waitHandle.Set();
        }
    }
}
