using System;
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Sdp;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// One outgoing media track: frames go in with AddFrame, the numbered packets wait in Packets
    /// for the players, and MediaDescription is its section of the session description.
    /// </summary>
    public interface IRtpMediaTrack
    {
        string Name { get; set; }
        Codec Codec { get; }
        PacketBuffer Packets { get; }
        bool IsAudio { get; }
        bool IsVideo { get; }
        bool IsClosed { get; set; }
        SdpMedia MediaDescription { get; }
        DateTime LastFrameTime { get; }
        long FrameCounter { get; }
        bool Initialize();
        bool AddFrame(byte[] data, DateTime timestamp, bool isKeyFrame);
    }
}
