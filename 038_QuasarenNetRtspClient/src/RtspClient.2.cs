using Quasaren.Net.TorreTo;
using Quasaren.Net.TorreTo.Rtsp;
using Quasaren.Net.TorreTo.Sdp;
using Quasaren.Net.TorreTo.Common;
using System.Net.Sockets;
using Quasaren.Net.TorreTo.Rtp;

namespace Quasaren.Net.RtspClient
{
    /// <summary>
    /// Type of media a track carries; Unknown is the default before a track is known.
    /// </summary>
    public enum TrackType { Unknown, Audio, Video, Event, Control }   
    public delegate void DelegateCompleteFrame(RtpFrame frame);
    public delegate void DelegateCompoundPacket(RtcpCompoundPacket packet);
}
