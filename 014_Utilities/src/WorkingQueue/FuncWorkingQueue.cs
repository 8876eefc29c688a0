/*
 * Queues functions that return a value. Enqueue runs them in the background, with an optional
 * callback that receives the result. EnqueueAndWaitForResult blocks until the worker has run the
 * function and its callback, then returns the result.
 */
namespace Utilities.WorkingQueue
{
    using System;
    using Utilities.WorkingQueue.QueueItems;

    public class FuncWorkingQueue<TResult> : Base.WorkingQueueBase<FuncQueueItem<TResult>>
    {
        public void Enqueue(Func<TResult> func)
        {
            Enqueue(func, PriorityQueue.Medium);
        }

        public void Enqueue(Func<TResult> func, PriorityQueue priority)
        {
            Enqueue(func, priority, null);
        }

        public void Enqueue(Func<TResult> func, PriorityQueue priority, Action<TResult> callback)
        {
            EnqueueItem(func, priority, callback);
        }

        public TResult EnqueueAndWaitForResult(Func<TResult> func)
        {
            return EnqueueAndWaitForResult(func, PriorityQueue.Medium, null);
        }

        /// <summary>
        /// Must not be called from an item running on this queue: the only worker thread would then
        /// wait for an item that only it can run.
        /// </summary>
        public TResult EnqueueAndWaitForResult(Func<TResult> func, PriorityQueue priority, Action<TResult> callback)
        {
            var item = EnqueueItem(func, priority, callback);

            item.WaitForCompletion();

            return item.Result;
        }

        private FuncQueueItem<TResult> EnqueueItem(Func<TResult> func, PriorityQueue priority, Action<TResult> callback)
        {
            var item = new FuncQueueItem<TResult>(func, callback);

            AddItemToQueue(item, priority);

            return item;
        }
    }
}
