/*
 * A unit of work for WorkingQueueBase. The worker calls Process, which runs Execute and then
 * CallbackAction, and only then marks the item complete and wakes a thread blocked in
 * WaitForCompletion.
 */
namespace Utilities.WorkingQueue.Base
{
    ///<summary>DO NOT MODIFY.</summary>
    public abstract class QueueItemBase
    {
        protected abstract void Execute();

        protected abstract void CallbackAction();


        protected QueueItemBase()
        {
        }


        private readonly object waitLock = new object();

        private bool isCompleted;


        ///<summary>DO NOT CALL.</summary>
        internal void WaitForCompletion()
        {
            lock (waitLock)
            {
                // The flag is checked before waiting, so a caller arriving after Process has
                // finished returns at once. The flag is set only after both steps return.
                while (!isCompleted)
                {
                    System.Threading.Monitor.Wait(waitLock);
                }
            }
        }

        ///<summary>DO NOT CALL.</summary>
        internal void Process()
        {
            Execute();

            CallbackAction();

            //Pulses after callback in result tasks
            lock (waitLock)
            {
                isCompleted = true;
                System.Threading.Monitor.Pulse(waitLock);
            }
        }

    }
}
