/*
 * Calls an action repeatedly on a dedicated background thread until stopped. Run creates the
 * thread and sets the flag that Work's loop checks. Stop clears the flag and waits for the current
 * call to return, aborting the thread after AbortTimeout milliseconds when that is positive. Run,
 * Stop and Restart all lock on the runner itself.
 */
using System;
using System.Threading;

namespace Seldelor.Utilities.Threading
{
    public class ThreadRunner
    {
        /// <summary>
        /// Checked by the worker only between calls, so Stop takes effect only after the action
        /// returns.
        /// </summary>
        private bool run = false;
        private Thread thWork = null;
        private Action action;
        private Logger.ILogger logger;

        public string Name { get; private set; }
        public bool IsRunning { get { return run; } private set { run = value; } }
        public int AbortTimeout { get; private set; }

        /// <summary>
        /// Applied only when Run creates the thread. Changing it later does not affect a running
        /// thread.
        /// </summary>
        public ThreadPriority Priority { get; set; } = ThreadPriority.Normal;

        /// <summary>
        /// An abortTimeout of 0 means Stop waits for as long as the action takes.
        /// </summary>
        public ThreadRunner(string name, Action actionOnWork, int abortTimeout = 0)
        {
            action = actionOnWork;
            Name = name;
            AbortTimeout = abortTimeout;
        }

        /// <summary>
        /// A runner whose work errors are written to logger.
        /// </summary>
        public ThreadRunner(string name, Action actionOnWork, Logger.ILogger logger)
            : this(name, actionOnWork)
        {
            // This overload keeps AbortTimeout at 0.
            this.logger = logger;
        }

        public bool Run()
        {
            lock (this)
            {
                // While a thread exists, Run does not start another one and just reports the
                // current flag.
                if (thWork == null)
                {
                    thWork = new Thread(Work);
                    thWork.IsBackground = true;
                    thWork.Name = Name;
                    thWork.Priority = Priority;
                    // The flag is set before Start so the loop does not exit on its first check.
                    run = true;
                    thWork.Start();
                }
                return IsRunning;
            }
        }

        public bool Stop()
        {
            lock (this)
            {
                run = false;
                if (thWork != null)
                {
                    if (AbortTimeout > 0)
                    {
                        if (!thWork.Join(AbortTimeout))
                        {
                            thWork.Abort();
                        }
                    }
                    else
                    {
                        // An action that never returns blocks Stop, and any caller holding this
                        // lock, indefinitely.
                        thWork.Join();
                    }
                }
                // Cleared on every path, so a later Run builds a fresh thread.
                thWork = null;
                return IsRunning;
            }
        }

        public bool Restart()
        {
            lock (this)
            {
                // The lock is reentrant, so the nested Stop and Run take it again on the same
                // thread.
                Stop();
                Run();
                return IsRunning;
            }
        }

        private void Work()
        {
            while (run)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    logger?.Error(Name, ex);
                    // Pauses for one second after a failure so a repeatedly failing action does
                    // not spin. Without a logger the exception is dropped.
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
