using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Thread-safe queue that keeps only the newest items: once it holds Limit items, each new one
    /// pushes the oldest out.
    /// </summary>
    public class FixedSizedQueue<T>
    {
        private readonly ConcurrentQueue<T> queue = new ConcurrentQueue<T>();
        private readonly object syncRoot = new object();

        public FixedSizedQueue(int limit)
        {
            Limit = limit;
        }

        public int Limit { get; private set; }

        public void Enqueue(T item)
        {
            queue.Enqueue(item);
            lock (syncRoot)
            {
                T dropped;
                while (queue.Count > Limit && queue.TryDequeue(out dropped))
                {
                }
            }
        }

        /// <summary>
        /// A snapshot of the items, oldest first.
        /// </summary>
        public IEnumerable<T> AsEnumerable
        {
            get { return queue.ToArray(); }
        }
    }
}
