/*
 * Runs one fixed action over queued elements on the base class's single worker. Each Enqueue wraps
 * an element and that action into a queue item at the given priority, which defaults to Medium.
 */
namespace Utilities.WorkingQueue
{
    using System;

    using Utilities.WorkingQueue.QueueItems;

    public class ActionWorkingQueue<TInput> : Base.WorkingQueueBase<ActionQueueItem<TInput>>
    {
        private Action<TInput> Action { get; set; }

        public ActionWorkingQueue(Action<TInput> action)
        {
            Action = action;
        }

        public void Enqueue(TInput elementToProcess)
        {
            Enqueue(elementToProcess, PriorityQueue.Medium);
        }

        public void Enqueue(TInput elementToProcess, PriorityQueue priority)
        {
            var item = new ActionQueueItem<TInput>(Action, elementToProcess);

            AddItemToQueue(item, priority);
        }
    }
}
