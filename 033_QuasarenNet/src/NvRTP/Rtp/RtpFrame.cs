using System;
using System.Collections.Generic;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// The packets of one media frame (one RTP timestamp), ordered by sequence number. A receiver
    /// adds packets and assembles the frame; a sender cuts a frame into packets and takes them out
    /// one by one with GetNextPacket.
    /// </summary>
    public class RtpFrame : IDisposable
    {
        protected SortedList<uint, RtpPacket> sl = new SortedList<uint, RtpPacket>();
        private uint timestamp;
        private byte[] customHeader;
        private readonly DateTime created = DateTime.Now;

        public RtpFrame()
        {
        }

        public uint Timestamp { get { return timestamp; } }

        /// <summary>
        /// Wall-clock time of the frame on the sending side.
        /// </summary>
        public DateTime TimestampNet { get; set; }

        public bool FrameComplete { get; set; }

        /// <summary>
        /// Milliseconds since the frame object was created.
        /// </summary>
        public double Age { get { return (DateTime.Now - created).TotalMilliseconds; } }

        public IList<RtpPacket> Packets { get { return sl.Values; } }

        public int PacketCount { get { return sl.Count; } }

        /// <summary>
        /// Sets the frame timestamp and stamps it on every packet it holds.
        /// </summary>
        public void SetTimestamp(uint value)
        {
            timestamp = value;
            foreach (RtpPacket p in sl.Values)
                p.Timestamp = value;
        }

        /// <summary>
        /// The first packet gives the frame its timestamp; a repeated sequence number replaces the
        /// packet held under it.
        /// </summary>
        protected void AddPacketToQueue(RtpPacket p)
        {
            if (sl.Count == 0)
                timestamp = p.Timestamp;
            sl[p.SequenceNumber] = p;
        }

        /// <summary>
        /// Removes and returns the packet with the lowest sequence number, or null.
        /// </summary>
        public RtpPacket GetNextPacket()
        {
            if (sl.Count == 0)
                return null;
            RtpPacket p = sl.Values[0];
            sl.RemoveAt(0);
            return p;
        }

        public virtual void AddPacket(RtpPacket p)
        {
            AddPacketToQueue(p);
            if (p.Marker)
                FrameComplete = true;
        }

        /// <summary>
        /// The payloads joined in sequence order, or null without packets.
        /// </summary>
        public virtual byte[] GetAssembledFrame()
        {
            int total = 0;
            foreach (RtpPacket p in sl.Values)
                total += (int)p.DataSize;
            if (sl.Count == 0)
                return null;
            byte[] result = new byte[total];
            int offset = 0;
            foreach (RtpPacket p in sl.Values)
            {
                if (p.DataPointer == null)
                    continue;
                Array.Copy(p.DataPointer, 0, result, offset, p.DataPointer.Length);
                offset += p.DataPointer.Length;
            }
            return result;
        }

        /// <summary>
        /// Cuts data into payloads that fit one packet, numbered from 1, the last one marked.
        /// </summary>
        public virtual void CreatePackets(byte[] data)
        {
            sl.Clear();
            if (data == null)
                return;
            int size = RtpPacket.MAX_PACKET_SIZE - RtpPacket.MIN_HEADER_SIZE;
            uint seq = 1;
            for (int idx = 0; idx < data.Length; idx += size)
            {
                RtpPacket p = new RtpPacket();
                p.SequenceNumber = seq++;
                p.DataPointer = new byte[Math.Min(size, data.Length - idx)];
                Array.Copy(data, idx, p.DataPointer, 0, p.DataPointer.Length);
                p.Marker = idx + size >= data.Length;
                AddPacketToQueue(p);
            }
        }

        public void SetCustomHeader(byte[] header)
        {
            customHeader = header;
        }

        /// <summary>
        /// Parameter sets (or other bytes) to put in front of the assembled frame.
        /// </summary>
        public virtual byte[] GetCustomHeader()
        {
            return customHeader;
        }

        public override string ToString()
        {
            return string.Format("RtpFrame ts={0} packets={1} complete={2}", timestamp, sl.Count, FrameComplete);
        }

        public void Dispose()
        {
            sl.Clear();
        }
    }
}
