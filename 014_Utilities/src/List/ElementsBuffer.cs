/*
 * Collects items from any thread and hands them to subscribers in batches on one background
 * thread. Enqueue adds to a BlockingCollection. The worker loop takes up to maxCount items per
 * pass, waiting at most itemTimeout for each, and raises ElementsReceived with whatever it got.
 * The constructor calls Start. Stop clears isWork so that new items are ignored, then joins the
 * worker, which drains what is left first.
 */
namespace Utilities.List
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;

    public class ElementsBuffer<T>
    {
        public string BufferName { get; set; }
        public event EventHandler<EventListArgs<T>> ElementsReceived;

        private readonly BlockingCollection<T> _collection;
        private Thread thread;
        private readonly int _maxCount;
        private readonly TimeSpan _itemTimeout;
        private bool isWork;

        public ElementsBuffer(int maxCount, TimeSpan itemTimeout, string name)
        {
            _maxCount = maxCount;
            _itemTimeout = itemTimeout;
            BufferName = name;
            _collection = new BlockingCollection<T>();
            Start();
        }

        public void Start()
        {
            try
            {
                if (!isWork)
                {
                    isWork = true;
                    thread = new Thread(Action);
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions($"{BufferName} {"start error"}", ex);
            }
        }

        public void Enqueue(T item)
        {
            try
            {
                if (isWork)
                {
                    // Items are ignored while isWork is false, that is, after Stop and before the
                    // next Start.
                    _collection.TryAdd(item);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions($"{BufferName} {"enqueue error"}", ex);
            }
        }

        public void Stop() 
        {
            try
            {
                isWork = false;
                // The worker leaves its loop only once the collection is empty, so Join returns
                // after the queued items have been delivered.
                if ((thread != null) && thread.IsAlive)
                {
                    thread.Join();
                    Thread.Sleep(10);
                    thread = null;        
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions($"{BufferName} {"stop error"}", ex);
            }
        }

        private void Action()
        {
            while (true)
            {
                try
                {
                    T item;
                    var l = new List<T>();
                    // A pass can last up to maxCount × itemTimeout. With 10 and 100 ms, three
                    // items followed by silence are raised after seven empty waits, about 700 ms.
                    for (int i = 0; i < _maxCount; i++)
                    {
                        if (_collection.TryTake(out item, _itemTimeout))
                        {
                            l.Add(item);
                        }
                    }
                    if (l.Count > 0)
                    {
                        // Handlers run on the worker thread and get a new list for each batch. An
                        // exception from a handler is logged, and the loop goes on.
                        ElementsReceived?.Invoke(this, new EventListArgs<T>(l));
                    }

                    if (!isWork && (_collection.Count == 0))
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions($"{BufferName} {"action error"}", ex);
                }
            }
        }
    }

    /// <summary>
    /// Carries one batch from ElementsBuffer to the ElementsReceived handlers.
    /// </summary>
    public class EventListArgs<T> : EventArgs
    {
        public List<T> Elements { get; set; }
        public EventListArgs(List<T> l)
        {
            Elements = l;
        }
    }
}
