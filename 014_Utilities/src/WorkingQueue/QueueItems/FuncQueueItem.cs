/*
 * A queue item that stores the function's return value in Result, then passes it to the callback
 * when one was given.
 */
namespace Utilities.WorkingQueue.QueueItems
{
    using System;
    using Utilities.WorkingQueue.Base;

    public class FuncQueueItem<TResult> : QueueItemBase
    {
        private Action<TResult> Callback { get; set; }
        private Func<TResult> Function { get; set; }
        
        /// <summary>
        /// Read by FuncWorkingQueue only after WaitForCompletion returns. The lock around the
        /// completion flag makes this write visible to the waiting thread.
        /// </summary>
        internal TResult Result { get; private set; }

        internal FuncQueueItem(Func<TResult> func, Action<TResult> callback)
        {
            Function = func;
            Callback = callback;
        }

        protected override void Execute()
        {
            Result = Function.Invoke();
        }

        protected override void CallbackAction()
        {
            if (Callback != null)
            {
                Callback.Invoke(Result);
            }
        }
    }
}
