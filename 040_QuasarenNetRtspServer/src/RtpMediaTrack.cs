/*
 * Base of every codec track: turns encoded frames into numbered RTP packets held in a
 * PacketBuffer, and builds the track's SDP media section on demand. Raw data enters through
 * AddFrame(byte[], ...). There the subclass's CreateFrame splits it into packets and the method
 * assigns a smoothed stream time. OnRtpFrameCreated then lets subclasses derive the RTP timestamp,
 * and AddFrame(RtpFrame, ...) stamps sequence numbers and the payload type before buffering. The
 * SDP is cached in sdpMedia and rebuilt through the virtual CreateSdpMedia only when missing or
 * flagged by UpdateSdp, so payload or mime values set by subclass constructors still reach it.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common;
    using Quasaren.Common.Base;
    using Quasaren.Common.Static;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;
    using System;
    using System.IO;

    public abstract class RtpMediaTrack : IRtpMediaTrack
    {
        protected string name;
        protected bool isClosed;
        protected SdpMedia sdpMedia;
        protected PacketBuffer packets;
        protected uint seqNum;
        protected DateTime creationTime;
        protected int payload;
        protected string streamType;
        protected string mime;
        private bool needUpdateSdp;
        protected long frameId;
        protected DateTime timeCreate;
        private DateTime timeStream;
        private Average fpsAverage;
        private FPS fps;
        private DateTime timeStart;
        private DateTime timeLast;

        public RtpMediaTrack() : this("")
        {
        }

        /// <summary>
        /// Payload 0x62 and stream type "unknown" hold until a subclass constructor overwrites
        /// them. Because no SDP is built here, those later values are the ones the first
        /// MediaDescription read uses.
        /// </summary>
        public RtpMediaTrack(string name)
        {
            this.isClosed = false;
            this.seqNum = 0;
            this.creationTime = DateTime.Now;
            this.payload = 0x62;
            this.streamType = "unknown";
            this.needUpdateSdp = true;
            this.timeCreate = DateTime.Now;
            this.fpsAverage = new Average(5);
            this.fps = new FPS();
            this.timeLast = DateTime.MinValue;
            this.name = name;
            // The buffer length is 60 unless the global server object is an RtspServer, in which
            // case its configured RtpBufferLength is used.
            int rtpBufferLength = 60;
            if (Root.QuasarenRtspServer is RtspServer)
            {
                rtpBufferLength = (Root.QuasarenRtspServer as RtspServer).Configure.RtpBufferLength;
            }
            this.packets = new PacketBuffer(rtpBufferLength);
        }

        /// <summary>
        /// Maps a codec to its concrete track. JPEG and any codec not listed return null, so
        /// callers must check the result.
        /// </summary>
        public static RtpMediaTrack CreateMediaTrack(Codec codec)
        {
            switch (codec)
            {
                case Codec.MPEG4ES:
                    return new RtpMediaTrackMPEG4ES();

                case Codec.MJPEG:
                    return new RtpMediaTrackMJPEG();

                case Codec.H264:
                    return new RtpMediaTrackH264();

                case Codec.H265:
                    return new RtpMediaTrackH265();

                case Codec.PCM:
                    return new RtpMediaTrackPCM();

                case Codec.G711A:
                    return new RtpMediaTrackG711A();

                case Codec.G711U:
                    return new RtpMediaTrackG711U();

                case Codec.ADPCM:
                    return new RtpMediaTrackADPCM();

                case Codec.G726:
                    return new RtpMediaTrackG726();

                case Codec.EVENT:
                    return new RtpMediaTrackEvent();
                case Codec.JPEG:
                    break;            
            }
            return null;
        }

        /// <summary>
        /// Common part of every media section: the stream type as media, port "0", RTP/AVP
        /// transport and the payload number as the only format (e.g. "99" for 0x63), plus an empty
        /// connection sub-field. Subclasses append rtpmap, fmtp or control attributes after calling
        /// this.
        /// </summary>
        protected virtual SdpMedia CreateSdpMedia()
        {
            SdpMedia media = new SdpMedia {
                Media = this.streamType,
                Port = "0",
                Transport = "RTP/AVP",
            };
            media.MediaFormats.Add(this.payload.ToString());
            SdpConnection connection = new SdpConnection();
            media.SubFields.Add(connection);
            return media;
        }

        protected abstract RtpFrame CreateFrame(byte[] data);
        public long FrameCounter
        {
            get
            {
                return this.frameId;
            }
        }

        public DateTime LastFrameTime
        {
            get
            {
                return this.timeLast;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.UpdateSdpControlName();
            }
        }

        public abstract Codec Codec { get; }

        public PacketBuffer Packets
        {
            get
            {
                return this.packets;
            }
        }

        public virtual bool Initialize()
        {
            this.frameId = 0L;
            return true;
        }

        /// <summary>
        /// Packetizes an already built frame and returns true in every case.
        /// </summary>
        public bool AddFrame(RtpFrame frame, bool isKeyFrame)
        {
            RtpPacket p = null;
            // frameId is below 1 only before the first frame since construction or Initialize, so
            // timeCreate records when this run of frames began.
            if(this.frameId < 1)
                this.timeCreate = DateTime.Now;
            // Post-increment: the first frame gets id 0, and FrameCounter afterwards equals the
            // number of frames added.
            RtpPacketizedFrame packetizedFrame = new RtpPacketizedFrame(isKeyFrame,frameId++);
            while((p = frame.GetNextPacket()) != null)
            {
                // Sequence numbers run on across frame boundaries. For example, a 3-packet frame
                // that follows 5 earlier packets gets 5, 6 and 7.
                p.SequenceNumber = this.UpdateSquenceNumber();
                p.PayloadType = this.payload;
                packetizedFrame.Packets.Add(p);
            }
                // If Time.IsTimeout reports the buffer's last add as older than its limit of 2,
                // the old frames are dropped before the new one goes in, so a resumed stream
                // starts from fresh data.
                if (Time.IsTimeout(2, this.Packets.TimestampLastAddFrame))
                {
                    this.Packets.Clear();
                }
                this.Packets.AddFrame(packetizedFrame);
            
            return true;
        }

        /// <summary>
        /// Returns false only when CreateFrame yields null. Stream time is kept as an offset from
        /// DateTime.MinValue, and TimestampNet carries that offset to the subclasses.
        /// </summary>
        public bool AddFrame(byte[] data, DateTime timestamp, bool isKeyFrame)
        {
            RtpFrame frame = this.CreateFrame(data);
            if (frame != null)
            {
                // timeStart is the wall-clock origin of stream time. MinValue means either that no
                // frame has arrived yet or that the drift reset below has cleared it.
                if (this.timeStart == DateTime.MinValue)
                {
                    this.timeStart = DateTime.Now;
                }
                // The measured rate is fed through an Average built with 5, so a single irregular
                // gap moves the frame spacing less.
                this.fpsAverage.AddValue(this.fps.Update());
                double frameInterval = 1000.0;
                double totalMilliseconds = (DateTime.Now - this.timeStart).TotalMilliseconds;
                // With a positive average, stream time advances one frame interval; 25 fps gives
                // 40 ms. With no rate yet, stream time stays where it is and frameInterval keeps
                // 1000 ms for the drift test.
                if (this.fpsAverage.Result > 0.0)
                {
                    frameInterval = 1000.0 / this.fpsAverage.Result;
                    this.timeStream = this.timeStream.AddMilliseconds(frameInterval);
                }
                // drift is wall time since timeStart minus stream time. A positive value means
                // stream time is behind real time.
                double drift = totalMilliseconds - (this.timeStream - DateTime.MinValue).TotalMilliseconds;
                // Drift within two intervals is left alone. At 25 fps, a drift of 100 ms exceeds
                // 80 ms, so stream time moves 10 ms toward wall time on this frame and on each
                // following frame until it is back in range.
                if (Math.Abs(drift) > (2.0 * frameInterval))
                {
                    // Beyond 5 s, both clocks are cleared instead of nudged. This frame is stamped
                    // at stream time zero, and the next frame sets a new timeStart.
                    if (Math.Abs(drift) > 5000.0)
                    {
                        this.timeStream = DateTime.MinValue;
                        this.timeStart = DateTime.MinValue;
                    }
                    else if (drift > 0.0)
                    {
                        this.timeStream = this.timeStream.AddMilliseconds(frameInterval / 4.0);
                    }
                    else
                    {
                        this.timeStream = this.timeStream.AddMilliseconds(-frameInterval / 4.0);
                    }
                }
                // This check guarantees that consecutive frames never carry the same stream time.
                // That happens, for example, while no frame rate is known yet and the clock did
                // not advance.
                if (this.timeLast == this.timeStream)
                {
                    this.timeStream = this.timeStream.AddMilliseconds(1.0);
                }
                // TimestampNet must be set before OnRtpFrameCreated, because subclasses compute
                // the RTP timestamp from it.
                frame.TimestampNet = this.timeStream;
                this.timeLast = this.timeStream;
                this.OnRtpFrameCreated(frame);
                return this.AddFrame(frame, isKeyFrame);
            }
            return false;
        }

        private bool WriteFrame(string path, byte[] frame)
        {
            if (frame == null)
            {
                return false;
            }
            FileStream stream = File.Create(path);
            stream.Write(frame, 0, frame.Length);
            stream.Close();
            return true;
        }

        /// <summary>
        /// Returns the current value, then advances it. It starts at 0 and, being a uint, wraps to
        /// 0 after its maximum.
        /// </summary>
        protected uint UpdateSquenceNumber()
        {
            return this.seqNum++;
        }

        /// <summary>
        /// Keeps the control attribute equal to Name. If this read of MediaDescription has to build
        /// the SDP, CreateSdpMedia already copies the new Name, so the result is the same either
        /// way.
        /// </summary>
        protected virtual void UpdateSdpControlName()
        {
            if (this.MediaDescription != null)
            {
                SdpAttribute attribute = this.MediaDescription.FindAttribute("control");
                if (attribute != null)
                {
                    attribute.KeyValue.Value = this.Name;
                }
            }
        }

        /// <summary>
        /// A rebuild returns a new object and discards edits made to the previous one, such as fmtp
        /// values written by SetConfigAttribute in the video tracks.
        /// </summary>
        public virtual SdpMedia MediaDescription
        {
            get
            {
                if ((this.sdpMedia == null) || this.needUpdateSdp)
                {
                    this.RecreateSdpMedia();
                }
                return this.sdpMedia;
            }
        }

        protected virtual void OnRtpFrameCreated(RtpFrame frame)
        {
        }

        /// <summary>
        /// Clearing the flag makes later reads return this same object until UpdateSdp is called
        /// again.
        /// </summary>
        protected void RecreateSdpMedia()
        {
            this.sdpMedia = this.CreateSdpMedia();
            this.needUpdateSdp = false;
        }

        protected void UpdateSdp()
        {
            this.needUpdateSdp = true;
        }

        public virtual bool IsAudio
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsVideo
        {
            get
            {
                return false;
            }
        }

        public bool IsClosed
        {
            get
            {
                return this.isClosed;
            }
            set
            {
                this.isClosed = value;
            }
        }
    }
}
