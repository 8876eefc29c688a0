using System;
using System.Collections.Generic;
using System.IO;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// An RTP/JPEG packet (RFC 2435): the JPEG header, the restart marker header for types
    /// 64..127, and the quantization table header in the first packet when Q is 128 or more.
    /// </summary>
    public class MjpegPacket : RtpPacket
    {
        public MjpegPacket(RtpPacket pkt) : base(pkt)
        {
            if (data == null || data.Length < JpegHeader.JpegHeaderSize)
                return;
            JpegHeader = new JpegHeader(data, 0);
            int offset = JpegHeader.JpegHeaderSize;
            if (JpegHeader.Type >= 64 && JpegHeader.Type < 128 && offset + RestartMarkerHeader.RestartMarkerHeaderSize <= data.Length)
            {
                RestartHeader = new RestartMarkerHeader(data, offset);
                offset += RestartMarkerHeader.RestartMarkerHeaderSize;
            }
            if (JpegHeader.Q >= 128 && JpegHeader.FragmentOffset == 0 && offset + 4 <= data.Length)
            {
                QuantizationHeader = new QuantizationTableHeader(data, offset);
                offset += QuantizationHeader.TotalSize;
            }
            PayloadOffset = Math.Min(offset, data.Length);
        }

        public JpegHeader JpegHeader { get; private set; }
        public RestartMarkerHeader RestartHeader { get; private set; }
        public QuantizationTableHeader QuantizationHeader { get; private set; }

        /// <summary>
        /// Where the entropy-coded data starts in the payload.
        /// </summary>
        public int PayloadOffset { get; private set; }
    }

    /// <summary>
    /// A JPEG picture carried over RTP (RFC 2435). CreatePackets cuts a baseline JFIF picture into
    /// packets with its quantization tables in band (Q = 255); GetAssembledFrame rebuilds a JFIF
    /// picture from received packets with the standard Huffman tables (RFC 2435 appendix B).
    /// </summary>
    public class MjpegFrame : RtpFrame
    {
        /// <summary>
        /// The JPEG header of the first fragment, which gives the picture size.
        /// </summary>
        public JpegHeader JpegHeader { get; private set; }

        public override void AddPacket(RtpPacket p)
        {
            MjpegPacket mp = p as MjpegPacket ?? new MjpegPacket(p);
            if (mp.JpegHeader != null && mp.JpegHeader.FragmentOffset == 0)
                JpegHeader = mp.JpegHeader;
            base.AddPacket(mp);
        }

        public override byte[] GetAssembledFrame()
        {
            MjpegPacket first = null;
            List<MjpegPacket> parts = new List<MjpegPacket>();
            foreach (RtpPacket p in sl.Values)
            {
                MjpegPacket mp = p as MjpegPacket;
                if (mp == null || mp.JpegHeader == null)
                    continue;
                parts.Add(mp);
                if (mp.JpegHeader.FragmentOffset == 0)
                    first = mp;
            }
            if (first == null)
                return null;
            parts.Sort((a, b) => a.JpegHeader.FragmentOffset.CompareTo(b.JpegHeader.FragmentOffset));

            MemoryStream ms = new MemoryStream();
            byte[] tables = first.QuantizationHeader?.QuantizationDataTables ?? MakeTables(first.JpegHeader.Q);
            WriteHeaders(ms, first.JpegHeader, tables, first.RestartHeader != null ? first.RestartHeader.RestartInterval : 0);
            foreach (MjpegPacket mp in parts)
                ms.Write(mp.DataPointer, mp.PayloadOffset, mp.DataPointer.Length - mp.PayloadOffset);
            byte[] result = ms.ToArray();
            if (result.Length < 2 || result[result.Length - 2] != 0xFF || result[result.Length - 1] != 0xD9)
            {
                ms.WriteByte(0xFF);
                ms.WriteByte(0xD9);
                result = ms.ToArray();
            }
            return result;
        }

        public override void CreatePackets(byte[] data)
        {
            sl.Clear();
            if (data == null)
                return;
            int width = 0, height = 0, restartInterval = 0, scanStart = -1;
            byte type = 1;
            List<byte> tables = new List<byte>();
            int pos = 2;
            while (pos + 4 <= data.Length && data[pos] == 0xFF)
            {
                byte marker = data[pos + 1];
                int len = (data[pos + 2] << 8) | data[pos + 3];
                int seg = pos + 4;
                if (marker == 0xDB) // DQT, possibly several tables
                {
                    for (int i = seg; i + 65 <= pos + 2 + len; i += 65)
                        for (int j = 1; j <= 64; j++)
                            tables.Add(data[i + j]);
                }
                else if (marker == 0xC0) // SOF0
                {
                    height = (data[seg + 1] << 8) | data[seg + 2];
                    width = (data[seg + 3] << 8) | data[seg + 4];
                    type = (byte)(data[seg + 7] == 0x21 ? 0 : 1);
                }
                else if (marker == 0xDD) // DRI
                    restartInterval = (data[seg] << 8) | data[seg + 1];
                else if (marker == 0xDA) // SOS
                {
                    scanStart = pos + 2 + len;
                    break;
                }
                pos += 2 + len;
            }
            if (scanStart < 0 || width == 0 || height == 0 || tables.Count == 0)
                return;
            int scanEnd = data.Length;
            if (scanEnd - 2 >= scanStart && data[scanEnd - 2] == 0xFF && data[scanEnd - 1] == 0xD9)
                scanEnd -= 2;

            QuantizationTableHeader qth = new QuantizationTableHeader();
            qth.QuantizationDataTables = tables.ToArray();
            byte[] qtBin = qth.ToBinary();
            int size = RtpPacket.MAX_PACKET_SIZE - RtpPacket.MIN_HEADER_SIZE - JpegHeader.JpegHeaderSize - RestartMarkerHeader.RestartMarkerHeaderSize;
            uint seq = 1;
            for (int offset = scanStart; offset < scanEnd || seq == 1;)
            {
                JpegHeader jh = new JpegHeader();
                jh.Type = (byte)(type + (restartInterval > 0 ? 64 : 0));
                jh.Q = 255;
                jh.Width = width;
                jh.Height = height;
                jh.FragmentOffset = offset - scanStart;
                MemoryStream ms = new MemoryStream();
                ms.Write(jh.ToBinary(), 0, JpegHeader.JpegHeaderSize);
                if (restartInterval > 0)
                {
                    RestartMarkerHeader rh = new RestartMarkerHeader();
                    rh.RestartInterval = (ushort)restartInterval;
                    rh.RestartCount = 0x3FFF;
                    rh.F = true;
                    rh.L = true;
                    ms.Write(rh.ToBinary(), 0, RestartMarkerHeader.RestartMarkerHeaderSize);
                }
                int room = size;
                if (seq == 1)
                {
                    ms.Write(qtBin, 0, qtBin.Length);
                    room -= qtBin.Length;
                }
                int count = Math.Max(0, Math.Min(room, scanEnd - offset));
                ms.Write(data, offset, count);
                offset += count;
                RtpPacket p = new RtpPacket();
                p.SequenceNumber = seq++;
                p.DataPointer = ms.ToArray();
                p.Marker = offset >= scanEnd;
                AddPacket(p);
            }
        }

        private static void WriteHeaders(Stream s, JpegHeader jh, byte[] tables, int restartInterval)
        {
            s.WriteByte(0xFF); s.WriteByte(0xD8);
            int count = tables.Length / 64;
            if (count > 0)
            {
                WriteMarker(s, 0xDB, 65 * count);
                for (int i = 0; i < count; i++)
                {
                    s.WriteByte((byte)i);
                    s.Write(tables, i * 64, 64);
                }
            }
            if (restartInterval > 0)
            {
                WriteMarker(s, 0xDD, 2);
                s.WriteByte((byte)(restartInterval >> 8)); s.WriteByte((byte)restartInterval);
            }
            int width = jh.W == 0 ? 2048 : jh.W * 8;
            int height = jh.H == 0 ? 2048 : jh.H * 8;
            int chromaTable = count > 1 ? 1 : 0;
            WriteMarker(s, 0xC0, 15);
            s.Write(new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3,
                1, (byte)((jh.Type & 0x3F) == 0 ? 0x21 : 0x22), 0,
                2, 0x11, (byte)chromaTable,
                3, 0x11, (byte)chromaTable }, 0, 15);
            WriteHuffman(s, 0x00, LumDcBits, DcSymbols);
            WriteHuffman(s, 0x10, LumAcBits, LumAcSymbols);
            WriteHuffman(s, 0x01, ChmDcBits, DcSymbols);
            WriteHuffman(s, 0x11, ChmAcBits, ChmAcSymbols);
            WriteMarker(s, 0xDA, 10);
            s.Write(new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 }, 0, 10);
        }

        private static void WriteMarker(Stream s, byte marker, int length)
        {
            s.WriteByte(0xFF);
            s.WriteByte(marker);
            s.WriteByte((byte)((length + 2) >> 8));
            s.WriteByte((byte)(length + 2));
        }

        private static void WriteHuffman(Stream s, byte classAndId, byte[] bits, byte[] symbols)
        {
            WriteMarker(s, 0xC4, 1 + 16 + symbols.Length);
            s.WriteByte(classAndId);
            s.Write(bits, 0, 16);
            s.Write(symbols, 0, symbols.Length);
        }

        /// <summary>
        /// Luminance and chrominance tables for Q 1..99 (RFC 2435 appendix A), in zigzag order.
        /// </summary>
        private static byte[] MakeTables(int q)
        {
            int factor = Math.Max(1, Math.Min(99, q));
            int scale = factor < 50 ? 5000 / factor : 200 - factor * 2;
            byte[] result = new byte[128];
            for (int i = 0; i < 64; i++)
            {
                result[i] = (byte)Math.Max(1, Math.Min(255, (LumaQuantizer[ZigZag[i]] * scale + 50) / 100));
                result[64 + i] = (byte)Math.Max(1, Math.Min(255, (ChromaQuantizer[ZigZag[i]] * scale + 50) / 100));
            }
            return result;
        }

        private static readonly int[] ZigZag = {
            0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
            35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };

        private static readonly int[] LumaQuantizer = {
            16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };

        private static readonly int[] ChromaQuantizer = {
            17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

        private static readonly byte[] LumDcBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] ChmDcBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        private static readonly byte[] DcSymbols = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        private static readonly byte[] LumAcBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        private static readonly byte[] LumAcSymbols = {
            0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
            0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
            0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
            0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
            0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
            0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
            0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
            0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
            0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
            0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa };
        private static readonly byte[] ChmAcBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        private static readonly byte[] ChmAcSymbols = {
            0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
            0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
            0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
            0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
            0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
            0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
            0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
            0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
            0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
            0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa };
    }
}
