namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;

    /// <summary>
    /// DVI4 audio track; its payload type follows the sampling rate.
    /// </summary>
    public class RtpMediaTrackADPCM : RtpMediaTrackAudio
    {
        public RtpMediaTrackADPCM()
        {
            this.payload = (base.Frequency == 0x3e80) ? 6 : 5;
            this.mime = "DVI4";
        }

        protected override RtpFrame CreateFrame(byte[] data)
        {
            RtpFrame frame = new RtpFrame();
            frame.CreatePackets(data);
            return frame;
        }

        protected override SdpMedia CreateSdpMedia()
        {
            SdpMedia local1 = base.CreateSdpMedia();
            SdpAttribute attribute1 = new SdpAttribute {
                KeyValue = { Key = "rtpmap", Value = this.payload.ToString() }
            };
            // The rtpmap value is mime/rate/channels, for example "DVI4/8000/1".
            attribute1.KeyValueList.Add(new AttributeKeyValue(this.mime + "/" + base.Frequency.ToString() + "/1", null));
            local1.SubFields.Add(attribute1);
            attribute1 = new SdpAttribute();
            attribute1.KeyValue.Key = "control";
            attribute1.KeyValue.Value = this.Name;
            local1.SubFields.Add(attribute1);
            return local1;
        }

        /// <summary>
        /// The rebuild is lazy, so the payload chosen below is the one that ends up in the rebuilt
        /// description.
        /// </summary>
        protected override void OnFrequencyChanged()
        {
            base.UpdateSdp();
            // 8000 Hz uses payload 5 and 16000 Hz uses payload 6; any other rate keeps the current
            // payload.
            if (base.Frequency == 0x1f40)
            {
                this.payload = 5;
            }
            else if (base.Frequency == 0x3e80)
            {
                this.payload = 6;
            }
        }

        public override Codec Codec
        {
            get
            {
                return Codec.ADPCM;
            }
        }
    }
}
