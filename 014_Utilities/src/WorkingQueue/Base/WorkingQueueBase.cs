/*
 * A priority work queue served by one long-running task. AddItemToQueue puts an item into the
 * High, Medium or Low queue and pulses queueLock. The worker runs one item per pass, trying High
 * first, then Medium, then Low, and waits on queueLock when all three are empty. Stop cancels the
 * token, wakes the worker, waits for it and replaces the queues.
 */
namespace Utilities.WorkingQueue.Base
{
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;

    public abstract class WorkingQueueBase<T> where T : QueueItemBase
    {
        #region Queue

        private readonly object queueLock = new object();

        #endregion Queue

        #region Thread

        /// <summary>
        /// Lets Stop tell whether it is running on the worker thread.
        /// </summary>
        private long workerThreadId;

        private Task workerTask;
        private CancellationTokenSource cancellationSource;
        private CancellationToken cancelToken;

        #endregion Thread

        public WorkingQueueBase()
        {
            InitQueues();

            StartWorkerTask();
        }

        #region Priority queues

        private ConcurrentQueue<T> HighQueue, MediumQueue, LowQueue;

        private void InitQueues()
        {
            HighQueue = new ConcurrentQueue<T>();
            MediumQueue = new ConcurrentQueue<T>();
            LowQueue = new ConcurrentQueue<T>();
        }

        #endregion Priority queues

        #region Queue Worker

        private bool IsWorking => !cancelToken.IsCancellationRequested;

        private void StartWorkerTask()
        {
            cancellationSource = new CancellationTokenSource();
            cancelToken = cancellationSource.Token;

            workerTask = new Task(QueueWorker, cancelToken, TaskCreationOptions.LongRunning);
            workerTask.Start();
        }

        private void QueueWorker()
        {
            workerThreadId = Thread.CurrentThread.ManagedThreadId;

            while (IsWorking)
            {
                // At most one item runs per pass, so a High item added in the meantime runs next,
                // ahead of waiting Medium and Low items.
                if (!ItemHasBeenProccessed(HighQueue) && !ItemHasBeenProccessed(MediumQueue) && !ItemHasBeenProccessed(LowQueue))
                {
                    lock (queueLock)
                    {
                        // Emptiness is rechecked under the same lock the producer pulses under. An
                        // item added after the failed dequeues is seen here, or its pulse arrives
                        // once Wait has released the lock, so no wake-up is lost.
                        if (IsWorking && HighQueue.IsEmpty && MediumQueue.IsEmpty && LowQueue.IsEmpty)
                        {
                            Monitor.Wait(queueLock);
                        }
                    }
                }
            }
        }

        private bool ItemHasBeenProccessed(ConcurrentQueue<T> queue)
        {
            if (queue.Count > 0)
            {
                T item = default(T);
                if (queue.TryDequeue(out item))
                {
                    // An exception from an item is caught here so that the worker task keeps
                    // running and later items are still processed.
                    try
                    {
                        // An item that throws still counts as processed, and it is dropped.
                        item.Process();
                    }
                    catch (System.Exception)
                    {
                    }

                    return true;
                }
            }

            return false;
        }

        #endregion Queue Worker

        #region Public methods (Called by Queue itself)

        protected void AddItemToQueue(T item, PriorityQueue priority)
        {
            // A priority that matches none of the three cases is not queued, though the worker is
            // still pulsed.
            switch (priority)
            {
                case PriorityQueue.High: HighQueue.Enqueue(item); break;
                case PriorityQueue.Medium: MediumQueue.Enqueue(item); break;
                case PriorityQueue.Low: LowQueue.Enqueue(item); break;
            }

            ResumeWorker();
        }

        public void Stop()
        {
            if (IsWorking)
            {
                cancellationSource.Cancel(false);

                // Wakes a worker blocked in Monitor.Wait so that it sees the cancellation and
                // leaves its loop.
                ResumeWorker();

                //Wait to finish worker thread
                if (workerThreadId != Thread.CurrentThread.ManagedThreadId)
                {
                    // Skipped when Stop runs inside an item on the worker thread, since the task
                    // would otherwise wait for itself.
                    workerTask.Wait();
                }

                // Replacing the queues discards pending items. Nothing restarts the worker, so
                // items added after Stop are not processed.
                InitQueues();
            }
        }

        private void ResumeWorker()
        {
            lock (queueLock)
            {
                Monitor.Pulse(queueLock);
            }
        }

        #endregion Public methods (Called by Queue itself)
    }
}
