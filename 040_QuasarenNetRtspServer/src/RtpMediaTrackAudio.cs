/*
 * Shared base of the audio tracks. It sets the media type to "audio" and holds the sample rate
 * (default 16000) and bit depth (default 16). The On...Changed hooks fire only when a setter
 * stores a different value. Each frame's stream time becomes an RTP timestamp counted in samples.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;
    using System;

    public abstract class RtpMediaTrackAudio : RtpMediaTrack
    {
        private int frequency = 0x3e80;
        private int bits = 0x10;
        private uint timeStream = 0;

        public RtpMediaTrackAudio()
        {
            base.streamType = "audio";
        }

        protected virtual void OnBitsChanged()
        {
        }

        protected virtual void OnFrequencyChanged()
        {
        }

        protected override void OnRtpFrameCreated(RtpFrame frame)
        {
            base.OnRtpFrameCreated(frame);
            // Multiplies milliseconds of stream time by samples per millisecond; 1500 ms at 8000
            // Hz gives 12000. The result is cut to its low 32 bits, so it wraps instead of
            // throwing.
            uint timestamp = unchecked((uint) (long) ((frame.TimestampNet - DateTime.MinValue).TotalMilliseconds * Frequency / 1000.0));
            frame.SetTimestamp(timestamp);
        }

        public int Bits
        {
            get
            {
                return this.bits;
            }
            set
            {
                bool changed = this.bits != value;
                this.bits = value;
                if (changed)
                {
                    this.OnBitsChanged();
                }
            }
        }

        public int Frequency
        {
            get
            {
                return this.frequency;
            }
            set
            {
                // The comparison is made before storing, so the hook sees the new value and is
                // skipped when the same value is assigned again.
                bool changed = this.frequency != value;
                this.frequency = value;
                if (changed)
                {
                    this.OnFrequencyChanged();
                }
            }
        }

        public override bool IsAudio
        {
            get
            {
                return true;
            }
        }
    }
}
