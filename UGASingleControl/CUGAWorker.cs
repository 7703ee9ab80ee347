using System.Collections.Generic;
using InstrumentLib;
using UtilLib;
using System.Threading;

namespace UGASingleControl
{
    public class CUGAWorker
    {
        bool bRunning = false;
        //EventWaitHandle used to notice that the worker thread has finished
        AutoResetEvent waitHandle = null;
        //EventWaitHandle used to block Worker thread
        AutoResetEvent newTaskEvent = null;
        AutoResetEvent noTaskEvent = null;
        ReaderWriterLock rwLock = null;
        //We need this object to show instruments in UI
        CUGABaseControl mainFrame = null;
        //Task queue
        Queue<CTask> taskQueue;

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
        private CBaseUGAInstrument _instrument=null;

        /// <summary>
        /// Constructor of worker class. Normally called in the constructor of main frame.
        /// </summary>
        /// <param name="_mainFrame">The main frame which is created from the ownder of this class instance.</param>
        public CUGAWorker(CUGABaseControl _mainFrame)
        {
            mainFrame = _mainFrame;
            waitHandle = new AutoResetEvent(false);
            rwLock = new ReaderWriterLock();
            newTaskEvent = new AutoResetEvent(false);
            // Starts signalled because the queue starts empty.
            noTaskEvent = new AutoResetEvent(true);
            // Made here, not on the worker thread, so AddTask right after StartWork finds it.
            taskQueue = new Queue<CTask>();
        }

        /// <summary>
        /// Start a new thread and do our work in it.
        /// </summary>
        public bool StartWork()
        {
            // A run that is still active is stopped first, outside the lock that the worker thread
            // takes to finish its last task; if it fails to end within the timeout, no second
            // thread is started.
            if (!StopWork())//Stop previous instance
                return false;
            lock (this)
            {
                bRunning = true;//Now we have to run new go
            }
            Thread thread = new Thread(new ParameterizedThreadStart(WorkFunc));
            thread.Start(this);
            return true;


        }
        /// <summary>
        /// Stop the current thread
        /// </summary>
        public bool StopWork()
        {
            lock (this)
            {
                if (!bRunning)
                {
                    return true;
                }

               
            }
            bRunning = false;//Indicate that we do not need this thread anymore.

            AddTask(new CTask());//Add a simple task to awaken our thread.
            // Waits up to 6000 ms for Go to set waitHandle; a false result means the thread had
            // not finished in that time.
            return waitHandle.WaitOne(6000,false);//wait the thread to return
        }
        /// <summary>
        /// This function is provided to ParameterizedThreadStart object.
        /// </summary>
        /// <param name="data">Owner of this thread. A CUGAWorker instance in our case.</param>
        private static void WorkFunc(object data)
        {
            if (data is CUGAWorker)
            {
                CUGAWorker worker = (CUGAWorker)data;
                worker.Go();
            }

        }
        /// <summary>
        /// Real function of our thread.
        /// </summary>
        public void Go()
        {
            // Cleared on each run so a signal left by an earlier run cannot release StopWork
            // before this loop has ended.
            waitHandle.Reset();//Set the handle to non-signaled state. The StopWork() function block at this EventWaitHandle variable.

            // bRunning is read here without the lock; StopWork clears it and then queues an empty
            // CTask so a thread blocked in the wait below wakes up and sees the change.
            while(bRunning)
            {
                // The task is only peeked, not removed, while it runs, so GetCount stays above
                // zero until Execute returns and ShutDown cannot finish early.
                CTask task=PeekTask();
                if (task == null)
                {
                    //No task, let's sleep
                    newTaskEvent.WaitOne(-1,false);
                    // The event is auto-reset, so one Set can stand for several queued tasks; the
                    // loop goes on peeking until the queue is empty before waiting again.
                    task = PeekTask();
                }

                 if (task != null)
                    {
                        task.Execute();//We DO NOT need lock here for Execute operation take LONG time.
                        // Must follow Execute and pair with the PeekTask above, since it dequeues
                        // whatever is at the head.
                        RemoveTask();
                    }
                     
                  
                

            }
            waitHandle.Set();//Set the handle. The StopWork() function will go on either by time-out (warning message must be shown in this case) or by Set() called properly.
        }
        /// <summary>
        /// Adding a task and manipulate it.
        /// </summary>
        /// <param name="task"></param>
        public void AddTask(CTask task)
        {
            lock (this)
            {
                taskQueue.Enqueue(task);
            }
            newTaskEvent.Set();
        }
       
        public void RemoveTask()
        {
            lock (this)
            {
                taskQueue.Dequeue();//This function must be complementary with PeekTask
            }
            // Count is read outside the lock; when it reaches zero this releases a ShutDown
            // waiting on noTaskEvent.
            if (taskQueue.Count == 0)
            {
                noTaskEvent.Set();
                
            }
        }
        public CTask PeekTask()
        {
            lock (this)
            {
                if (taskQueue.Count == 0)
                {
                    return null;
                }

                return taskQueue.Peek();
            }
        }
        public int GetCount()
        {
            int n;
            lock (this)
            {
              n=  taskQueue.Count;
            }
            return n;
        }
        /// <summary>
        /// Returns at once; the wait for the queue to drain runs on its own thread so the caller is
        /// not blocked.
        /// </summary>
        public bool SafeShutDown(CBaseUGAInstrument Instrument)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(ShutFunc));
            thread.Start(this);
            Instrument.bSafeShutDown = true;
            return true;
        }
        private static void ShutFunc(object data)
        {
            if (data is CUGAWorker)
            {
                CUGAWorker worker = (CUGAWorker)data;
                worker.ShutDown();
            }

        }
        public void ShutDown()
        {
            mainFrame.bSafeShutDown = true;//Show instrument message
            // Reset before the count check so a signal left over from an earlier empty queue
            // cannot end the wait early.
            noTaskEvent.Reset();//Block the calling thread until the task queue is empty
            if (GetCount() == 0)
            {
                mainFrame.bSafeShutDown = false;
                return;
            }
            // Blocks without timeout until RemoveTask empties the queue.
            noTaskEvent.WaitOne(-1, false);
            mainFrame.bSafeShutDown = false;

        }
        public void KillCurrentTask(CBaseUGAInstrument instrument)
        {
            // The flag is only set for CUGADummyInstrument; for any other instrument this does
            // nothing.
            if (instrument is CUGADummyInstrument)
            {
                instrument.bSafeShutDown = true;
            }

        }
    }
}
