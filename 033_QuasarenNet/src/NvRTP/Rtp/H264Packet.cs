using System;
using System.Collections.Generic;
using Quasaren.Net.NvRTP.Common;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// An H.264 RTP packet (RFC 6184). Reconstruct turns the payload back into NAL unit bytes:
    /// DataHeadersSize bytes at its start are skipped, and IsNALreq asks for a start code in front.
    /// </summary>
    public class H264Packet : RtpPacket
    {
        private bool reconstructed;

        public H264Packet()
        {
        }

        public H264Packet(RtpPacket pkt, uint dataHeadersSize) : base(pkt)
        {
            DataHeadersSize = dataHeadersSize;
        }

        public byte NalType { get; set; }
        public bool IsNALreq { get; set; }
        public bool IsFirstPacket { get; set; }
        public bool IsLastPacket { get; set; }
        public uint DataHeadersSize { get; set; }

        public bool Reconstruct()
        {
            if (reconstructed || data == null || data.Length == 0)
                return reconstructed;

            byte nal = (byte)(data[0] & 0x1F);
            switch (nal)
            {
                case 24: // STAP-A
                    data = Unpack(data, 1, 0);
                    DataHeadersSize = 0;
                    IsNALreq = false;
                    break;
                case 25: // STAP-B: a decoding order number follows the header
                    data = Unpack(data, 3, 0);
                    DataHeadersSize = 0;
                    IsNALreq = false;
                    break;
                case 26: // MTAP16
                case 27: // MTAP24
                    data = Unpack(data, 3, nal == 26 ? 3 : 4);
                    DataHeadersSize = 0;
                    IsNALreq = false;
                    break;
                case 28: // FU-A
                case 29: // FU-B
                    int don = (nal == 29) ? 2 : 0;
                    if (data.Length < 2 + don)
                        return false;
                    if ((data[1] & 0x80) != 0)
                    {
                        // The NAL header is rebuilt in the byte just before the fragment data.
                        data[1 + don] = (byte)((data[0] & 0xE0) | (data[1] & 0x1F));
                        DataHeadersSize = (uint)(1 + don);
                        IsNALreq = true;
                    }
                    else
                    {
                        DataHeadersSize = (uint)(2 + don);
                        IsNALreq = false;
                    }
                    break;
                default:
                    DataHeadersSize = 0;
                    IsNALreq = !AvcParser.BeginsWithNalIndicator(data);
                    break;
            }
            reconstructed = true;
            return true;
        }

        /// <summary>
        /// Aggregation packets: 16-bit size, skip bytes, then the NAL unit, repeated. Each unit is
        /// written with a start code in front.
        /// </summary>
        private static byte[] Unpack(byte[] payload, int offset, int skip)
        {
            List<byte> result = new List<byte>();
            while (offset + 2 <= payload.Length)
            {
                int size = (payload[offset] << 8) | payload[offset + 1];
                offset += 2 + skip;
                size -= skip;
                if (size <= 0 || offset + size > payload.Length)
                    break;
                result.AddRange(AvcParser.NAL_INDICATOR);
                for (int i = 0; i < size; i++)
                    result.Add(payload[offset + i]);
                offset += size;
            }
            return result.ToArray();
        }
    }
}
