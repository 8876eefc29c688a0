/*
 * Holds the settings of one published stream, addressed by its path, together with the ordered
 * list of media tracks that feed it. GetSdpMessage turns that list into a session description:
 * four fixed session-level fields first, then each track's media section in list order. The enable
 * flags, AllowUnauthorized and the description text are only stored here. The active connection
 * count comes back to its starting value only when every increase is matched by a decrease.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Common.Static;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class RtpMediaSource : IRtpMediaSource
    {
        private bool enable;
        private string path;
        private string rtspDescription;
        private bool rTSPVideoStreamEnable;
        private bool rTSPAudioStreamEnable;
        private bool rTSPOtherStreamEnable;
        private bool bAllowUnauthorized;
        /// <summary>
        /// Tracks appear in the SDP in this order. The list starts empty, so a new source describes
        /// a session with no media sections.
        /// </summary>
        private List<IRtpMediaTrack> tracks = new List<IRtpMediaTrack>();
        private uint creationTime = ((uint) (DateTime.Now - new DateTime(0x76c, 1, 1, 0, 0, 0)).Seconds);
        private DateTime lastConnectionStamp = DateTime.MinValue;
        private int activeConnectionCount = 0;
        private int totalConnectionCount = 0;

        public RtpMediaSource(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The base version has no frame to offer and returns null, so callers must handle null.
        /// </summary>
        public virtual Bitmap GetLastFullFrame()
        {
            return null;
        }

        public string GetPathWithoutGenerateDefaultName()
        {
            return this.path;
        }

        public ICollection<IRtpMediaTrack> Tracks
        {
            get
            {
                return this.tracks;
            }
            // The value is kept only when it is a List<IRtpMediaTrack>. Any other collection type
            // is stored as null, which GetSdpMessage treats as having no tracks.
            set
            {
                this.tracks = value as List<IRtpMediaTrack>;
            }
        }

        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }

        public string RtspDescription
        {
            get
            {
                return this.rtspDescription;
            }
            set
            {
                this.rtspDescription = value;
            }
        }

        public bool Enable
        {
            get
            {
                return this.enable;
            }
            set
            {
                this.enable = value;
            }
        }

        public bool RTSPVideoStreamEnable
        {
            get
            {
                return this.rTSPVideoStreamEnable;
            }
            set
            {
                this.rTSPVideoStreamEnable = value;
            }
        }

        public bool RTSPAudioStreamEnable
        {
            get
            {
                return this.rTSPAudioStreamEnable;
            }
            set
            {
                this.rTSPAudioStreamEnable = value;
            }
        }

        public bool RTSPOtherStreamEnable
        {
            get
            {
                return this.rTSPOtherStreamEnable;
            }
            set
            {
                this.rTSPOtherStreamEnable = value;
            }
        }

        public uint TimeCreation
        {
            get
            {
                return this.creationTime;
            }
            set
            {
            }
        }

        /// <summary>
        /// Builds a new SdpMessage on every call. Reading each track's MediaDescription can first
        /// rebuild that track's cached section if it was flagged stale, so the output matches each
        /// track's payload, rate and control name at the time of the call.
        /// </summary>
        public SdpMessage GetSdpMessage()
        {
            SdpMessage message = new SdpMessage();
            message.Fields.Add(new SdpVersion());
            SdpOrigin origin = new SdpOrigin {
                SessionID = "1",
                Version = "2"
            };
            message.Fields.Add(origin);
            SdpSession session = new SdpSession {
                Name = "Quasaren media presetation"
            };
            message.Fields.Add(session);
            SdpTime time = new SdpTime();
            message.Fields.Add(time);
            // A null track list yields a session with only the version, origin, session name and
            // time fields.
            if (this.Tracks != null)
            {
                foreach (IRtpMediaTrack track in this.Tracks)
                {
                    message.Fields.Add(track.MediaDescription);
                }
            }
            return message;
        }

        public DateTime LastConnectionStamp
        {
            get
            {
                return this.lastConnectionStamp;
            }
            set
            {
                this.lastConnectionStamp = value;
            }
        }

        public int ActiveConnectionCount
        {
            get
            {
                return this.activeConnectionCount;
            }
        }

        /// <summary>
        /// Neither method enforces a bound, so a decrease without an earlier increase takes the
        /// count below zero.
        /// </summary>
        public void ActiveConnectionCountIncrease()
        {
            this.activeConnectionCount++;
        }

        public void ActiveConnectionCountDecrease()
        {
            this.activeConnectionCount--;
        }

        public int TotalConnectionCount
        {
            get
            {
                return this.totalConnectionCount;
            }
        }

        public bool AllowUnauthorized
        {
            get
            {
                return this.bAllowUnauthorized;
            }
            set
            {
                this.bAllowUnauthorized = value;
            }
        }

        public void InitializeRtpStreams()
        {
        }
    }
}
