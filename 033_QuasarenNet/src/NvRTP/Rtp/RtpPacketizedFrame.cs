using System.Collections.Generic;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// The numbered packets of one frame as a sending track stores them for its players.
    /// </summary>
    public class RtpPacketizedFrame
    {
        private readonly List<RtpPacket> packets = new List<RtpPacket>();

        public RtpPacketizedFrame(bool isKeyFrame, long id)
        {
            IsKeyFrame = isKeyFrame;
            Id = id;
        }

        public bool IsKeyFrame { get; private set; }
        public long Id { get; private set; }
        public List<RtpPacket> Packets { get { return packets; } }
    }
}
