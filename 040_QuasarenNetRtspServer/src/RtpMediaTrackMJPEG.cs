/*
 * Motion JPEG video track on payload 26 (0x1a), packetized by MjpegFrame. Its SDP holds only the
 * common media line plus a control attribute. Width and Height are plain stored values that start
 * at 0.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;

    public class RtpMediaTrackMJPEG : RtpMediaTrackVideo
    {
        private int width = 0;
        private int height = 0;

        public RtpMediaTrackMJPEG()
        {
            this.payload = 0x1a;
        }

        protected override RtpFrame CreateFrame(byte[] data)
        {
            MjpegFrame frame = new MjpegFrame();
            frame.CreatePackets(data);
            return frame;
        }

        /// <summary>
        /// No rtpmap or fmtp is added. The payload number in the common media line is the only
        /// codec information in this section.
        /// </summary>
        protected override SdpMedia CreateSdpMedia()
        {
            SdpMedia media = base.CreateSdpMedia();
            SdpAttribute attribute = new SdpAttribute {
                KeyValue = { 
                    Key = "control",
                    Value = this.Name 
                }
            };
            media.SubFields.Add(attribute);
            return media;
        }

        public override Codec Codec
        {
            get
            {
                return Codec.MJPEG;
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }
    }
}
