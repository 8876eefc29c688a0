/*
 * Base for video tracks that stamps each created RTP frame with a timestamp in clock units derived
 * from its TimestampNet.
 */
using System;

namespace Quasaren.Net.RtspServer
{
    abstract public class RtpMediaTrackVideo : RtpMediaTrack
    {
        protected int clock = 90000;

        public RtpMediaTrackVideo()
        {
            streamType = "video";
        }


        override public bool IsVideo { get { return true; } }

        override protected void OnRtpFrameCreated(NvRTP.Rtp.RtpFrame frame)
        {
            UInt32 rtpTimestamp;

            base.OnRtpFrameCreated(frame);

            // Takes the milliseconds since DateTime.MinValue and scales them by clock/1000, so
            // 1500 ms at 90000 gives 135000. The unchecked cast keeps only the low 32 bits, so the
            // value wraps around.
            rtpTimestamp = unchecked((UInt32)(long)((frame.TimestampNet - DateTime.MinValue).TotalMilliseconds * clock / 1000.0));
            frame.SetTimestamp(rtpTimestamp);
        }
    }
}
