/*
 * Buffers DataFrame objects in a synchronized first-in first-out queue for sequential playback.
 * Producers add frames either parsed from bytes or as objects, and consumers dequeue them with
 * GetFrame, which remembers the last frame taken so GetLastStamp can report its time. EndOfStream
 * makes GetFrame return null without touching the queue.
 */
using System;
using System.Collections;
using Quasaren.Common.Base.DataStream;

namespace Quasaren.NBuffer2
{
    public class NBuffer3 : IDisposable
    {
        private int index = 0;
        private Queue buffer = null;
        public bool useArchiveBuffer = false;
        public int bufferArchiveCapacity = 100;
        private int delayFrame = 100;
        private DataFrame lastFrame = null;
        private bool endOfStream = false;

        public NBuffer3()
        {
            // Queue.Synchronized serialises individual operations, but a Count check followed by
            // Dequeue is not atomic as a pair.
            buffer = Queue.Synchronized(new Queue());
        }

        public int BufferCount
        {
            get
            {
                return buffer.Count;
            }
        }

        public DateTime GetSharedItemStamp()
        {
            // Peeks at the oldest queued frame without removing it.
            if (buffer.Count > 0)
            {
                DataFrame df = (DataFrame)buffer.Peek();
                return df.DataTimeStamp;               
            }
            return DateTime.MinValue;            
        }

        public bool AddFrame(byte[] frame)
        {
            try
            {
                // Returns false when parsing yields null or throws; the exception is swallowed.
                DataFrame df = DataFrame.FromBinary(frame);
                if (df != null)
                {
                    buffer.Enqueue(df);
                    return true;
                }
            }
            catch
            { }
            return false;
        }

        public bool AddFrame(DataFrame df)
        {
            try
            {
                buffer.Enqueue(df);
                return true;
            }
            catch
            {               
                return false;
            }
        }

        public bool EndOfStream
        {
            get
            {
                return endOfStream;
            }
            set
            {
                endOfStream = value;
            }

        }

        public void ClearAll()
        {
            buffer.Clear();
            lastFrame = null;
        }


        public int DelayFrame
        {
            get
            {
                return delayFrame;
            }
            set
            {
                delayFrame = value;
            }
        }

        public DataFrame GetFrame()
        {
            try
            {
                if (endOfStream)
                {
                    return null;
                }
                DataFrame df = null;

                // An empty queue returns null and leaves lastFrame unchanged.
                if (buffer.Count > 0)
                {
                    df = (DataFrame)buffer.Dequeue();
                    lastFrame = df;
                }

                if (df == null)
                {
                    return null;
                }
                return df;
            }
            catch
            {
                return null;
            }
        }

        public DateTime GetLastStamp()
        {
            if (lastFrame != null)
            {
                return lastFrame.DataTimeStamp;
            }
            // Binary 0 decodes to tick 0, the same instant as DateTime.MinValue.
            return DateTime.FromBinary(0);
        }

        public DataFrame GetFullFrame()
        {
            try
            {
                DataFrame df;
                do
                {
                    // Every non-full frame dequeued here is discarded, and the loop keeps polling
                    // while the queue is empty or EndOfStream is set, returning only once a full
                    // frame is dequeued.
                    df = GetFrame();
                } while (df == null || !df.IsFullFrame);
                return df;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Implemented explicitly, so it is reachable only through an IDisposable reference; it
        /// just empties the queue.
        /// </summary>
        void IDisposable.Dispose()
        {
            buffer.Clear();
        }
    }
}
