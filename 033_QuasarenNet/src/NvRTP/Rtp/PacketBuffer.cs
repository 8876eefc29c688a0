using System;
using Quasaren.Net.NvRTP.Common;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// The recent packetized frames of one sending track. Every player keeps its own absolute
    /// position and reads the frames with GetFrame.
    /// </summary>
    public class PacketBuffer : Buffer<RtpPacketizedFrame>
    {
        private int lastKeyIndex = -1;

        public PacketBuffer(int capacity) : base(capacity)
        {
        }

        public DateTime TimestampLastAddFrame { get; private set; } = DateTime.MinValue;

        public RtpPacketizedFrame LastKeyFrame { get; private set; }

        public void AddFrame(RtpPacketizedFrame frame)
        {
            lock (this)
            {
                if (frame.IsKeyFrame)
                {
                    lastKeyIndex = LastAddFrame;
                    LastKeyFrame = frame;
                }
                Add(frame);
                TimestampLastAddFrame = DateTime.Now;
            }
        }

        /// <summary>
        /// Absolute index of the newest key frame still held, or -1.
        /// </summary>
        public int GetIndexLastKeyFrame()
        {
            lock (this)
                return (lastKeyIndex >= FirstIndex) ? lastKeyIndex : -1;
        }

        /// <summary>
        /// The frame at position, which then moves on; null when nothing newer was added. A
        /// position older than the buffer moves up to the oldest frame held.
        /// </summary>
        public RtpPacketizedFrame GetFrame(ref int position)
        {
            lock (this)
            {
                if (position < FirstIndex)
                    position = FirstIndex;
                if (position >= LastAddFrame)
                    return null;
                return Get(position++);
            }
        }

        /// <summary>
        /// Share of the buffer, in percent, not taken by frames still unread at position.
        /// </summary>
        public double IsFreeProcent(int position)
        {
            int unread = Math.Max(0, LastAddFrame - Math.Max(position, FirstIndex));
            return 100.0 * (Capacity - unread) / Capacity;
        }

        public override void Clear()
        {
            lock (this)
            {
                base.Clear();
                LastKeyFrame = null;
                lastKeyIndex = -1;
            }
        }
    }
}
