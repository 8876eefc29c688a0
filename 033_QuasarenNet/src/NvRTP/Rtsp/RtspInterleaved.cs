using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// An RTP or RTCP packet inside the RTSP connection: '$', channel, 16-bit length, data
    /// (RFC 2326, 10.12).
    /// </summary>
    public class RtspInterleaved : BaseMessage
    {
        public RtspInterleaved(int channel, byte[] data)
        {
            Channel = channel;
            Data = data ?? new byte[0];
        }

        public int Channel { get; private set; }
        public byte[] Data { get; private set; }
        public int Length { get { return Data.Length; } }

        public override MessageTypes MessageType { get { return MessageTypes.Interleaved; } }

        public override byte[] ToBinary()
        {
            byte[] result = new byte[4 + Data.Length];
            result[0] = (byte)'$';
            result[1] = (byte)Channel;
            result[2] = (byte)(Data.Length >> 8);
            result[3] = (byte)Data.Length;
            Array.Copy(Data, 0, result, 4, Data.Length);
            return result;
        }

        public override string ToString()
        {
            return string.Format("$ channel {0}, {1} bytes", Channel, Length);
        }
    }
}
