/*
 * A concurrent queue that drops its oldest items once it holds more than Size: with Size 3, a
 * fourth Enqueue removes the first item.
 */
using System;
using System.Collections.Concurrent;

namespace Seldelor.Utilities.Collections.Concurrent
{
    public class FixedSizedConcurrentQueue<T> : ConcurrentQueue<T>
    {
        public Int32 Size { get; private set; }

        private readonly Object syncObject = new Object();
        public FixedSizedConcurrentQueue(Int32 size)
        {
            Size = size;
        }

        /// <summary>
        /// Hides rather than overrides, so calls made through a ConcurrentQueue&lt;T&gt; reference
        /// add items without trimming.
        /// </summary>
        new public void Enqueue(T obj)
        {
            base.Enqueue(obj);
            lock (syncObject)
            {
                while (base.Count > Size)
                {
                    T outObj;
                    base.TryDequeue(out outObj);
                }
            }
        }
    }
}
