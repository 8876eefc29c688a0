/*
 * Serializes the RTP payload header that precedes each ASF packet. It writes a flag byte built
 * from s, l, r, d and i, then lengthOffset in 3 bytes, then a 4-byte relativeTimestamp, duration
 * or locationId for each of r, d or i that is set.
 */
using Quasaren.Net.NvRTP.Common;
using System;

namespace Quasaren.Net.RtspServer.MsRtsp
{
    /// <summary>
    /// 2.2 RTP Payload: Advanced Streaming Format (ASF) Stream
    /// The RTP Payload Header Data Structure
    /// </summary>
    public class RtpPayloadHeader
    {
        public int lengthOffset;
        public int relativeTimestamp;
        public int duration;
        public int locationId;
        public bool s, l, r, d, i;
        public int Length
        {
            get
            {
                // 4 fixed bytes plus 4 for each of r, d and i that is set, giving 4 to 16 bytes; s
                // and l only set bits.
                int len = 4;
                if (r) len += 4;
                if (d) len += 4;
                if (i) len += 4;
                return len;
            }
        }
        public byte[] ToBinary()
        {
            byte flags = 0;
            flags |= (byte)(Convert.ToByte(s) << 7);
            flags |= (byte)(Convert.ToByte(l) << 6);
            flags |= (byte)(Convert.ToByte(r) << 5);
            flags |= (byte)(Convert.ToByte(d) << 4);
            flags |= (byte)(Convert.ToByte(i) << 3);

            if (Length > 0x100000)
                return null;
            byte[] result = new byte[Length];
            result[0] = flags;
            BitStream.WriteValue(result, 1, lengthOffset, 3);
            // pos takes each WriteValue result, so present fields are packed in r, d, i order with
            // no gaps.
            int pos = 4;
            if (r)
                pos = BitStream.WriteValue(result, pos, relativeTimestamp, 4);
            if (d)
                pos = BitStream.WriteValue(result, pos, duration, 4);
            if (i)
                pos = BitStream.WriteValue(result, pos, locationId, 4);

            return result;
        }
    }
}
