using System;
using System.Collections.Generic;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// One RTP packet (RFC 3550): the fixed header, the CSRC list and the payload. Padding and
    /// header extensions of a received packet are stripped from the payload.
    /// </summary>
    public class RtpPacket : IDisposable
    {
        public const int MAX_PACKET_SIZE = 1400;
        public const int MIN_HEADER_SIZE = 12;

        protected int version = 2;
        protected List<uint> csrc = new List<uint>();
        protected bool marker;
        protected int payloadType;
        protected uint sequenceNumber;
        protected uint timestamp;
        protected uint ssrc;
        protected byte[] data;

        public RtpPacket()
        {
        }

        /// <summary>
        /// Parses a whole packet as received from the network.
        /// </summary>
        public RtpPacket(byte[] packet)
        {
            if (packet == null || packet.Length < MIN_HEADER_SIZE)
                return;
            version = packet[0] >> 6;
            bool padding = (packet[0] & 0x20) != 0;
            bool extension = (packet[0] & 0x10) != 0;
            int cc = packet[0] & 0x0F;
            marker = (packet[1] & 0x80) != 0;
            payloadType = packet[1] & 0x7F;
            sequenceNumber = (uint)((packet[2] << 8) | packet[3]);
            timestamp = ReadUInt32(packet, 4);
            ssrc = ReadUInt32(packet, 8);
            int offset = MIN_HEADER_SIZE;
            for (int i = 0; i < cc && offset + 4 <= packet.Length; i++, offset += 4)
                csrc.Add(ReadUInt32(packet, offset));
            if (extension && offset + 4 <= packet.Length)
                offset += 4 + 4 * ((packet[offset + 2] << 8) | packet[offset + 3]);
            int end = packet.Length;
            if (padding && end > offset)
                end -= packet[end - 1];
            data = new byte[Math.Max(0, end - offset)];
            if (data.Length > 0)
                Array.Copy(packet, offset, data, 0, data.Length);
        }

        /// <summary>
        /// Copies the header fields; the payload array is shared.
        /// </summary>
        public RtpPacket(RtpPacket pkt)
        {
            version = pkt.version;
            csrc = new List<uint>(pkt.csrc);
            marker = pkt.marker;
            payloadType = pkt.payloadType;
            sequenceNumber = pkt.sequenceNumber;
            timestamp = pkt.timestamp;
            ssrc = pkt.ssrc;
            data = pkt.data;
        }

        public int Version { get { return version; } }
        public bool Marker { get { return marker; } set { marker = value; } }
        public int PayloadType { get { return payloadType; } set { payloadType = value; } }
        public uint SequenceNumber { get { return sequenceNumber; } set { sequenceNumber = value; } }
        public uint Timestamp { get { return timestamp; } set { timestamp = value; } }
        public uint SSRC { get { return ssrc; } set { ssrc = value; } }
        public byte[] DataPointer { get { return data; } set { data = value; } }

        public virtual uint HeaderSize { get { return (uint)(MIN_HEADER_SIZE + 4 * csrc.Count); } }
        public virtual uint DataSize { get { return data == null ? 0 : (uint)data.Length; } }

        /// <summary>
        /// Writes header and payload at offset; buffer must hold HeaderSize + DataSize bytes.
        /// </summary>
        public virtual void ToByteArray(byte[] buffer, ref uint offset)
        {
            buffer[offset++] = (byte)((version << 6) | (csrc.Count & 0x0F));
            buffer[offset++] = (byte)((marker ? 0x80 : 0) | (payloadType & 0x7F));
            buffer[offset++] = (byte)(sequenceNumber >> 8);
            buffer[offset++] = (byte)sequenceNumber;
            WriteUInt32(buffer, ref offset, timestamp);
            WriteUInt32(buffer, ref offset, ssrc);
            foreach (uint c in csrc)
                WriteUInt32(buffer, ref offset, c);
            if (data != null)
            {
                Array.Copy(data, 0, buffer, offset, data.Length);
                offset += (uint)data.Length;
            }
        }

        public byte[] ToBinary()
        {
            byte[] buffer = new byte[HeaderSize + DataSize];
            uint offset = 0;
            ToByteArray(buffer, ref offset);
            return buffer;
        }

        internal static uint ReadUInt32(byte[] b, int offset)
        {
            return (uint)((b[offset] << 24) | (b[offset + 1] << 16) | (b[offset + 2] << 8) | b[offset + 3]);
        }

        internal static void WriteUInt32(byte[] b, ref uint offset, uint value)
        {
            b[offset++] = (byte)(value >> 24);
            b[offset++] = (byte)(value >> 16);
            b[offset++] = (byte)(value >> 8);
            b[offset++] = (byte)value;
        }

        public void Dispose()
        {
            data = null;
        }
    }
}
