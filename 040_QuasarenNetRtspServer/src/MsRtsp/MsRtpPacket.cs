/*
 * Re-encodes an RTP packet for ASF-over-RTP output. The constructor builds on the source packet
 * through the base constructor, rescales the timestamp and wraps the payload in an AsfPacket.
 * ToByteArray writes the RTP header, then an RtpPayloadHeader with all flags false, then the ASF
 * bytes. DataSize counts those last two parts.
 */
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;
using System;

namespace Quasaren.Net.RtspServer.MsRtsp
{
    public class MsRtpPacket : RtpPacket
    {
        int streamId;
        RtpPayloadHeader rtpHeader;
        AsfPacket asfPacket;
        /// <param name="streamId">all tracks must have distinct id greate than 64</param>
        public MsRtpPacket(RtpPacket pkt, int streamId) :
            base(pkt)
        {
            this.streamId = streamId;//must be between 65 and 127
            // Multiplies before dividing: a timestamp of 9 becomes 10,000,000. The scaled value
            // goes into the RTP header and, cast to int, into the ASF send time.
            timestamp = timestamp * 10000000 / 9;
            rtpHeader = new RtpPayloadHeader();
            asfPacket = new AsfPacket();
            // The ASF packet references the inherited payload array rather than a copy, so changes
            // to data appear in its output.
            asfPacket.payloadData = data;
            asfPacket.streamId = streamId;
            asfPacket.sendTime = (int)timestamp;
            asfPacket.duration = 40;
        }

        public override uint HeaderSize
        {
            get
            {
                return base.HeaderSize;
            }
        }
        public override uint DataSize
        {
            get
            {
                // rtpHeader keeps every flag false, so it adds 4 bytes. Example: a 1000-byte
                // payload gives an ASF packet of 1013 bytes and a DataSize of 1017.
                return (uint)(rtpHeader.Length + asfPacket.Length);
            }
        }
        public override void ToByteArray(byte[] buffer, ref uint offset)
        {
            uint tmp;
            int CC = csrc.Count;
            // Version goes in the top two bits and the CSRC count in the low four; & binds tighter
            // than |, so only the count is masked. The multi-byte fields after this are written
            // big-endian.
            buffer[offset++] = (byte)((version << 6) | CC & 0x0F);
            buffer[offset++] = (byte)(((Convert.ToInt32(marker)) << 7) | payloadType & 0x7F);
            buffer[offset++] = (byte)(sequenceNumber >> 8);        // sequence number
            buffer[offset++] = (byte)(sequenceNumber & 0xFF);
            buffer[offset++] = (byte)((timestamp >> 24) & 0xFF);
            buffer[offset++] = (byte)((timestamp >> 16) & 0xFF);
            buffer[offset++] = (byte)((timestamp >> 8) & 0xFF);
            buffer[offset++] = (byte)(timestamp & 0xFF);
            buffer[offset++] = (byte)(ssrc >> 24);
            buffer[offset++] = (byte)(ssrc >> 16 & 0xFF);
            buffer[offset++] = (byte)(ssrc >> 8 & 0xFF);
            buffer[offset++] = (byte)(ssrc & 0xFF);
            if (csrc.Count > 0)
            {
                var ic = csrc.GetEnumerator();
                while (ic.MoveNext())
                {
                    tmp = ic.Current;
                    buffer[offset++] = (byte)((tmp >> 24) & 0xFF);
                    buffer[offset++] = (byte)((tmp >> 16) & 0xFF);
                    buffer[offset++] = (byte)((tmp >> 8) & 0xFF);
                    buffer[offset++] = (byte)(tmp & 0xFF);
                }
            }
            var tmpHeader = rtpHeader.ToBinary();
            Array.Copy(tmpHeader, 0, buffer, offset, tmpHeader.Length);
            offset += (uint)tmpHeader.Length;
            var asfBin = asfPacket.ToBinary();
            Array.Copy(asfBin, 0, buffer, offset, asfBin.Length);
            offset += (uint)asfBin.Length;
        }
    }
}
