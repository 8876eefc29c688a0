/*
 * Holds recent data items in arrival order and trims the oldest, so the buffer starts at a full
 * frame and spans about SecondsCapacity seconds. AddFrame enqueues an item and, when IsOverload
 * reports too much, calls Clip and returns what was cut. Every queue access locks the queue, and
 * the nested locks inside Clip work because Monitor locks are re-entrant.
 */
using System.Collections.Generic;
using System.Linq;
using Quasaren.Common.Interfaces.NBuffer;

namespace Quasaren.Devices
{
    public class PreBuffer
    {
        Queue<IDataItem> queue = new Queue<IDataItem>();
        int secondsCapacity = 3;

        public int SecondsCapacity
        {
            get { return secondsCapacity; }
            set { secondsCapacity = value; }
        }
        public List<IDataItem> AddFrame(IDataItem item)
        {
            if (item == null) return null;
            lock(queue)
            {
                queue.Enqueue(item);
                if(IsOverload)
                {
                    return Clip();
                }
                return null;
            }
        }
        public IDataItem GetFrame()
        {
            lock(queue)
            {
                if (queue.Count > 0) return queue.Dequeue();
            }
            return null;
        }
        public List<IDataItem> Flush()
        {
            List<IDataItem> list = new List<IDataItem>();
            lock(queue)
            {
                while (queue.Count > 0) list.Add(queue.Dequeue());
            }
            return list;
        }

        /// <summary>
        /// Dequeues from the head while the buffer is overloaded, then keeps dequeuing partial
        /// items until a full frame leads. Example with capacity 3, full frames at 0, 2 and 4 s and
        /// the last item at 5.5 s: removing the 0 s frame leaves a span of 3.5 s measured from the
        /// 2 s frame, which is no longer overloaded, so only the partial items before the 2 s frame
        /// are also removed.
        /// </summary>
        public List<IDataItem> Clip()
        {
            List<IDataItem> list = new List<IDataItem>();
            lock(queue)
            {
                while (queue.Count > 0)
                {
                    if (!IsOverload && queue.Peek().IsFullFrame) break;
                    list.Add(queue.Dequeue());
                }
            }
            return list;
        }
        public double TotalSeconds
        {
            get
            {
                lock(queue)
                {
                    IDataItem first = queue.FirstOrDefault(item => item.IsFullFrame);
                    IDataItem last = queue.LastOrDefault();
                    return GetSecondsBetween(first, last);
                }
            }
        }

        private double GetSecondsBetween(IDataItem first, IDataItem last)
        {
            double seconds = 0;
            if (first != null && last != null)
            {
                seconds = (last.DataTimeStamp - first.DataTimeStamp).TotalSeconds;
            }
            return seconds;
        }

        /// <summary>
        /// Overloaded only if at least SecondsCapacity seconds would still remain after dropping
        /// everything before the second full frame; a single full frame never counts as overload.
        /// </summary>
        public bool IsOverload
        {
            get
            {
                if(secondsCapacity < TotalSeconds)
                {
                    lock (queue)
                    {
                        List<IDataItem> list = queue.Where(item => item.IsFullFrame).ToList();
                        if (list.Count > 1)
                        {
                            double t = GetSecondsBetween(list[1], queue.Last());
                            if (t >= secondsCapacity)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }
    }
}
