using System;

namespace Quasaren.Net.NvRTP.Common
{
    /// <summary>
    /// Ring of the last Capacity items. Items are addressed by an absolute index that grows with
    /// every Add, so readers keep their own position and can tell when they fell behind.
    /// </summary>
    public class Buffer<T> where T : class
    {
        private readonly T[] items;
        private long added;
        private long first;

        public Buffer(int capacity)
        {
            items = new T[Math.Max(1, capacity)];
        }

        public int Capacity { get { return items.Length; } }

        /// <summary>
        /// Absolute index the next item gets; LastAddFrame - 1 is the newest item.
        /// </summary>
        public int LastAddFrame { get { lock (items) return (int)added; } }

        /// <summary>
        /// Absolute index of the oldest item still held.
        /// </summary>
        public int FirstIndex { get { lock (items) return (int)Math.Max(first, added - items.Length); } }

        public virtual void Add(T item)
        {
            lock (items)
            {
                items[added % items.Length] = item;
                added++;
            }
        }

        /// <summary>
        /// The item at an absolute index, or null when it is not (or no longer) held.
        /// </summary>
        public T Get(int index)
        {
            lock (items)
            {
                if (index < first || index >= added || index < added - items.Length)
                    return null;
                return items[index % items.Length];
            }
        }

        /// <summary>
        /// Drops every item; indexes keep growing, so readers simply find nothing older.
        /// </summary>
        public virtual void Clear()
        {
            lock (items)
            {
                Array.Clear(items, 0, items.Length);
                first = added;
            }
        }
    }
}
