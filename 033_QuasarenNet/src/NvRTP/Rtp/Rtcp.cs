using System;
using System.Collections.Generic;
using System.Text;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// RTCP packet types (RFC 3550).
    /// </summary>
    public enum RtcpPacketType : byte
    {
        SR = 200,
        RR = 201,
        SDES = 202,
        BYE = 203,
        APP = 204,
    }

    /// <summary>
    /// One RTCP packet. Unknown types keep their body as it came.
    /// </summary>
    public class RtcpPacket
    {
        protected byte[] body;

        public RtcpPacketType PacketType { get; protected set; }
        public uint SSRC { get; set; }

        /// <summary>
        /// The length field (32-bit words minus one) as read; writing computes its own.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// The 5-bit count field of the header.
        /// </summary>
        protected virtual int Count { get { return 0; } }

        /// <summary>
        /// Everything after the 4-byte common header.
        /// </summary>
        protected virtual byte[] GetBody()
        {
            return body ?? new byte[0];
        }

        protected virtual void ParseBody(byte[] b, int offset, int count, int end)
        {
            body = new byte[end - offset];
            Array.Copy(b, offset, body, 0, body.Length);
            if (body.Length >= 4)
                SSRC = RtpPacket.ReadUInt32(b, offset);
        }

        public byte[] ToByteArray()
        {
            byte[] b = GetBody();
            int padded = (b.Length + 3) & ~3;
            byte[] result = new byte[4 + padded];
            result[0] = (byte)(0x80 | (Count & 0x1F));
            result[1] = (byte)PacketType;
            result[2] = (byte)((padded / 4) >> 8);
            result[3] = (byte)(padded / 4);
            Array.Copy(b, 0, result, 4, b.Length);
            return result;
        }

        internal static RtcpPacket Create(byte type)
        {
            switch ((RtcpPacketType)type)
            {
                case RtcpPacketType.SR: return new RtcpSR();
                case RtcpPacketType.RR: return new RtcpRR();
                case RtcpPacketType.SDES: return new RtcpSDES();
                default: return new RtcpPacket { PacketType = (RtcpPacketType)type };
            }
        }

        internal void Parse(byte[] b, int offset, int count, int end)
        {
            ParseBody(b, offset, count, end);
        }

        protected static void Put(List<byte> list, uint value)
        {
            list.Add((byte)(value >> 24));
            list.Add((byte)(value >> 16));
            list.Add((byte)(value >> 8));
            list.Add((byte)value);
        }
    }

    /// <summary>
    /// Reception report about one source.
    /// </summary>
    public class RtcpReportBlock
    {
        public const int Size = 24;

        public uint SSRC { get; set; }
        public uint FractionLost { get; set; }
        public uint CumulativePacketLost { get; set; }
        public uint ExtendedHighestSequenceNumberReceived { get; set; }
        public uint Jitter { get; set; }
        public uint LastSRTimestamp { get; set; }
        public uint DelayLastSR { get; set; }

        internal void Write(List<byte> list)
        {
            uint v = SSRC;
            list.Add((byte)(v >> 24)); list.Add((byte)(v >> 16)); list.Add((byte)(v >> 8)); list.Add((byte)v);
            list.Add((byte)FractionLost);
            v = CumulativePacketLost;
            list.Add((byte)(v >> 16)); list.Add((byte)(v >> 8)); list.Add((byte)v);
            foreach (uint x in new[] { ExtendedHighestSequenceNumberReceived, Jitter, LastSRTimestamp, DelayLastSR })
            {
                list.Add((byte)(x >> 24)); list.Add((byte)(x >> 16)); list.Add((byte)(x >> 8)); list.Add((byte)x);
            }
        }

        internal static RtcpReportBlock Read(byte[] b, int offset)
        {
            return new RtcpReportBlock
            {
                SSRC = RtpPacket.ReadUInt32(b, offset),
                FractionLost = b[offset + 4],
                CumulativePacketLost = (uint)((b[offset + 5] << 16) | (b[offset + 6] << 8) | b[offset + 7]),
                ExtendedHighestSequenceNumberReceived = RtpPacket.ReadUInt32(b, offset + 8),
                Jitter = RtpPacket.ReadUInt32(b, offset + 12),
                LastSRTimestamp = RtpPacket.ReadUInt32(b, offset + 16),
                DelayLastSR = RtpPacket.ReadUInt32(b, offset + 20),
            };
        }
    }

    /// <summary>
    /// Receiver report.
    /// </summary>
    public class RtcpRR : RtcpPacket
    {
        protected readonly List<RtcpReportBlock> blocks = new List<RtcpReportBlock>();

        public RtcpRR()
        {
            PacketType = RtcpPacketType.RR;
        }

        public void AddReportBlock(RtcpReportBlock block)
        {
            blocks.Add(block);
        }

        protected override int Count { get { return blocks.Count; } }

        protected virtual void WriteSenderInfo(List<byte> list)
        {
        }

        protected override byte[] GetBody()
        {
            List<byte> list = new List<byte>();
            Put(list, SSRC);
            WriteSenderInfo(list);
            foreach (RtcpReportBlock block in blocks)
                block.Write(list);
            return list.ToArray();
        }

        protected virtual int ReadSenderInfo(byte[] b, int offset, int end)
        {
            return offset;
        }

        protected override void ParseBody(byte[] b, int offset, int count, int end)
        {
            if (offset + 4 > end)
                return;
            SSRC = RtpPacket.ReadUInt32(b, offset);
            offset = ReadSenderInfo(b, offset + 4, end);
            for (int i = 0; i < count && offset + RtcpReportBlock.Size <= end; i++, offset += RtcpReportBlock.Size)
                blocks.Add(RtcpReportBlock.Read(b, offset));
        }
    }

    /// <summary>
    /// Sender report: a receiver report with the sender's NTP and RTP times and counts.
    /// </summary>
    public class RtcpSR : RtcpRR
    {
        public RtcpSR()
        {
            PacketType = RtcpPacketType.SR;
        }

        public uint NtpTimestampIntegerPart { get; set; }
        public uint NtpTimestampFractionPart { get; set; }
        public uint RtpTimestamp { get; set; }
        public uint SenderPacketCount { get; set; }
        public uint SenderOctetCount { get; set; }

        protected override void WriteSenderInfo(List<byte> list)
        {
            Put(list, NtpTimestampIntegerPart);
            Put(list, NtpTimestampFractionPart);
            Put(list, RtpTimestamp);
            Put(list, SenderPacketCount);
            Put(list, SenderOctetCount);
        }

        protected override int ReadSenderInfo(byte[] b, int offset, int end)
        {
            if (offset + 20 > end)
                return end;
            NtpTimestampIntegerPart = RtpPacket.ReadUInt32(b, offset);
            NtpTimestampFractionPart = RtpPacket.ReadUInt32(b, offset + 4);
            RtpTimestamp = RtpPacket.ReadUInt32(b, offset + 8);
            SenderPacketCount = RtpPacket.ReadUInt32(b, offset + 12);
            SenderOctetCount = RtpPacket.ReadUInt32(b, offset + 16);
            return offset + 20;
        }
    }

    /// <summary>
    /// Source description items of one source; only the CNAME is kept.
    /// </summary>
    public class RtcpSDESChunk
    {
        public uint SSRC { get; set; }
        public string CNAME { get; set; }
    }

    public class RtcpSDES : RtcpPacket
    {
        private readonly List<RtcpSDESChunk> chunks = new List<RtcpSDESChunk>();

        public RtcpSDES()
        {
            PacketType = RtcpPacketType.SDES;
        }

        public void AddChunk(RtcpSDESChunk chunk)
        {
            chunks.Add(chunk);
        }

        protected override int Count { get { return chunks.Count; } }

        protected override byte[] GetBody()
        {
            List<byte> list = new List<byte>();
            foreach (RtcpSDESChunk chunk in chunks)
            {
                Put(list, chunk.SSRC);
                byte[] name = Encoding.UTF8.GetBytes(chunk.CNAME ?? "");
                list.Add(1); // CNAME
                list.Add((byte)Math.Min(255, name.Length));
                for (int i = 0; i < Math.Min(255, name.Length); i++)
                    list.Add(name[i]);
                // end of items, then padding to a 32-bit boundary
                do list.Add(0); while (list.Count % 4 != 0);
            }
            return list.ToArray();
        }

        protected override void ParseBody(byte[] b, int offset, int count, int end)
        {
            for (int i = 0; i < count && offset + 4 <= end; i++)
            {
                RtcpSDESChunk chunk = new RtcpSDESChunk { SSRC = RtpPacket.ReadUInt32(b, offset) };
                offset += 4;
                while (offset < end && b[offset] != 0)
                {
                    int len = offset + 1 < end ? b[offset + 1] : 0;
                    if (b[offset] == 1 && offset + 2 + len <= end)
                        chunk.CNAME = Encoding.UTF8.GetString(b, offset + 2, len);
                    offset += 2 + len;
                }
                offset = (offset + 4) & ~3;
                chunks.Add(chunk);
            }
        }
    }

    /// <summary>
    /// Several RTCP packets sent as one datagram.
    /// </summary>
    public class RtcpCompoundPacket
    {
        private readonly List<RtcpPacket> packets = new List<RtcpPacket>();

        public RtcpCompoundPacket()
        {
        }

        /// <summary>
        /// Reads every packet in the datagram; parsing stops at the first malformed header.
        /// </summary>
        public RtcpCompoundPacket(byte[] data)
        {
            int offset = 0;
            while (data != null && offset + 4 <= data.Length && (data[offset] >> 6) == 2)
            {
                int length = 4 * (((data[offset + 2] << 8) | data[offset + 3]) + 1);
                if (offset + length > data.Length)
                    break;
                RtcpPacket p = RtcpPacket.Create(data[offset + 1]);
                p.Length = length / 4 - 1;
                p.Parse(data, offset + 4, data[offset] & 0x1F, offset + length);
                packets.Add(p);
                offset += length;
            }
        }

        public List<RtcpPacket> Packets { get { return packets; } }

        public void AddPacket(RtcpPacket packet)
        {
            packets.Add(packet);
        }

        public byte[] ToByteArray()
        {
            List<byte> result = new List<byte>();
            foreach (RtcpPacket p in packets)
                result.AddRange(p.ToByteArray());
            return result.ToArray();
        }
    }
}
