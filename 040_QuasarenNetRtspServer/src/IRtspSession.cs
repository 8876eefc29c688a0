/*
 * Contract for an RTSP session: video and server session behaviour, text diagnostics, a
 * sent-packet count, the IsAVPused flag and access to its RTP media source.
 */
using Quasaren.Common.Interfaces;
using Quasaren.Net.NvRTP.Rtp;

namespace Quasaren.Net.RtspServer
{
    public interface IRtspSession : IVideoSession, IServerSession
    {
        string BuffersInfo { get; }
        string FramesSentInfo { get; }
        bool IsAVPused { get; }
      
        long PacketSent { get; }

        IRtpMediaSource GetRtpMediaSource();
    }
}
