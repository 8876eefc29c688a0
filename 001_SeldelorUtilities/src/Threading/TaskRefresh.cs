/*
 * Runs an action on a background task using the newest value while coalescing calls. During a run,
 * Refresh only records the latest value. When the run finishes, its callback starts another run if
 * the recorded value differs from the one just processed. Values that arrive between these two
 * points are skipped.
 */
using System;
using System.Threading.Tasks;

namespace Seldelor.Utilities.Threading
{
    public class TaskRefresh<T>
    {
        private Action<T> action;

        private Task taskRun;
        /// <summary>
        /// Most recent value passed to Refresh, read by the completion callback.
        /// </summary>
        private T destValue;

        public TaskRefresh(Action<T> action)
        {
            this.action = action;
        }

        public bool IsWorking
        {
            get
            {
                // Locks on this, shared with Refresh and the completion callback.
                lock (this)
                {
                    return taskRun != null;
                }
            }
        }

        public Task Refresh(T value)
        {
            lock (this)
            {
                destValue = value;

                if (taskRun == null || taskRun.IsCompleted)
                {
                    taskRun = TaskSafe.Run(()=> { action.Invoke(value); },()=> 
                    {
                        lock (this)
                        {
                            taskRun = null;
                            // Compares against the value this run processed. The nested Refresh
                            // re-enters the same lock, which Monitor allows on the same thread.
                            if (!object.Equals(destValue, value))
                            {
                                Refresh(destValue);
                            }
                        }
                    });
                }

                // Returns the task for this value, or the run already in flight if there is one.
                return taskRun;
            }
        }
    }
}
