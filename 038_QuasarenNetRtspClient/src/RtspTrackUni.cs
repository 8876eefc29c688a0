/*
 * Specializes RtspTrack for each media kind, with each constructor setting the stream type. The
 * audio track stamps G.726 frames with its configured sample bits as they are read. The video
 * track learns its width and height from the first MJPEG frame that carries a JPEG header. The
 * event and metadata tracks report a fixed codec and pass frames through unchanged.
 */
using Quasaren.Net.NvRTP.Common;
using Quasaren.Net.NvRTP.Rtp;

namespace Quasaren.Net.RtspClient
{
    public class RtspTrackAudio : RtspTrack
    {
        private AudioInfo audioInfo = new AudioInfo();

        public RtspTrackAudio(RtspClient owner)
            : base(owner)
        {
            streamType = TrackType.Audio;
        }

        public AudioInfo AudioInfo
        {
            get { return audioInfo; }
            set { audioInfo = value; }
        }
        /// <summary>
        /// True unless AudioInfo has talkback enabled.
        /// </summary>
        public virtual bool ReceiveOnly { get
            {
                return !AudioInfo.Talkback; }
        }

        public override MediaFrame GetNextFrame()
        {
            MediaFrame mf = base.GetNextFrame();
            // The byte cast keeps only the low eight bits of audioInfo.Bits.
            if ( mf!=null && mf.Frame is G726Frame)
            {
                ((G726Frame)mf.Frame).SampleBits = (byte)audioInfo.Bits;
            }
            return mf;
        }

        protected override void OnNewFrame(RtpFrame frame)
        {

            base.OnNewFrame(frame);
        }
    }
       
    public class RtspTrackVideo : RtspTrack
    {
        
        VideoInfo videoInfo = new VideoInfo(0,0);
        public RtspTrackVideo(RtspClient owner)
            : base(owner)
        {
            streamType = TrackType.Video;
        }
        public VideoInfo VideoInfo
        {
            get { return videoInfo; }
        }

        protected override void OnNewFrame(RtpFrame frame)
        {
            // Sizing runs only while either dimension is still 0; once both are set, frames pass
            // straight to the base.
            if ((videoInfo.Height==0 || videoInfo.Width==0) )
            {
                switch (Codec)
                {
                    case Codec.MjpegRtp:
                        // While the size is unknown, an MJPEG frame without a JPEG header returns
                        // before base.OnNewFrame and is not passed on.
                        if (((MjpegFrame)frame).JpegHeader == null)
                            return;
                        videoInfo.Height = ((MjpegFrame)frame).JpegHeader.Height;
                        videoInfo.Width = ((MjpegFrame)frame).JpegHeader.Width;
                        break;
                }
            }
            base.OnNewFrame(frame);
        }
    }

    public class RtspTrackEvent : RtspTrack
    {
        public RtspTrackEvent(RtspClient owner)
            : base(owner)
        {
            streamType = TrackType.Event;
        }

        /// <summary>
        /// The getter always reports DigitalEvent; a value that is set is stored in the base but
        /// does not change what this returns.
        /// </summary>
        public override Codec Codec
        {
            get { return Codec.DigitalEvent; }
            set { base.Codec = value; }
        }

        public override MediaFrame GetNextFrame()
        {
            return base.GetNextFrame();
        }

        protected override void OnNewFrame(RtpFrame frame)
        {
            base.OnNewFrame(frame);
        }
    }
    public class RtspTrackMetadata : RtspTrack
    {
        public RtspTrackMetadata(RtspClient owner)
            : base(owner)
        {
            // Uses Event as the stream type, which equals TrackType.Metadata because the enum
            // aliases the two.
            streamType = TrackType.Event;
        }

        public override Codec Codec
        {
            get { return Codec.GeneralMetadata; }
            set { base.Codec = value; }
        }

        public override MediaFrame GetNextFrame()
        {
            return base.GetNextFrame();
        }

        protected override void OnNewFrame(RtpFrame frame)
        {
            base.OnNewFrame(frame);
        }
    }
}
