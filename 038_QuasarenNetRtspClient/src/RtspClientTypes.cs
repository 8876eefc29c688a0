/*
 * Shared track-type enum plus frame and RTCP packet callbacks; Metadata aliases Event, so the two
 * values compare equal.
 */
using Quasaren.Net.NvRTP;
using Quasaren.Net.NvRTP.Rtsp;
using Quasaren.Net.NvRTP.Sdp;
using Quasaren.Net.NvRTP.Common;
using System.Net.Sockets;
using Quasaren.Net.NvRTP.Rtp;

namespace Quasaren.Net.RtspClient
{
    public enum TrackType { Unknown, Audio, Video, Event, Control, Metadata = Event }   
    public delegate void DelegateCompleteFrame(RtpFrame frame);
    public delegate void DelegateCompoundPacket(RtcpCompoundPacket packet);
}
