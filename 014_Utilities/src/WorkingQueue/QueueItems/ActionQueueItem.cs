/*
 * A queue item that calls the stored action with its element. It has no callback step, and
 * ElementDescription returns the element's ToString text.
 */
namespace Utilities.WorkingQueue.QueueItems
{
    using System;
    using Utilities.WorkingQueue.Base;

    public class ActionQueueItem<T> : QueueItemBase
    {
        public string ElementDescription => Element.ToString();

        private Action<T> Action { get; set; }
        private T Element { get; set; }

        internal ActionQueueItem(Action<T> action, T element)
        {
            Action = action;
            Element = element;
        }

        protected override void Execute()
        {
            Action.Invoke(Element);
        }

        protected override void CallbackAction()
        {
        }
    }
}
