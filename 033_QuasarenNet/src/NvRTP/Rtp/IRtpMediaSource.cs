using System;
using System.Collections.Generic;
using Quasaren.Net.NvRTP.Sdp;

namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// A stream that the RTSP server offers under Path: its tracks, its session description and
    /// what it lets clients see.
    /// </summary>
    public interface IRtpMediaSource
    {
        string Path { get; set; }
        string RtspDescription { get; set; }
        bool Enable { get; set; }
        bool RTSPVideoStreamEnable { get; set; }
        bool RTSPAudioStreamEnable { get; set; }
        bool RTSPOtherStreamEnable { get; set; }
        bool AllowUnauthorized { get; set; }
        uint TimeCreation { get; }
        DateTime LastConnectionStamp { get; set; }
        ICollection<IRtpMediaTrack> Tracks { get; set; }
        SdpMessage GetSdpMessage();
        void InitializeRtpStreams();
        void ActiveConnectionCountIncrease();
        void ActiveConnectionCountDecrease();
    }
}
