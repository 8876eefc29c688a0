/*
 * ADPCM audio track advertised as DVI4 with one channel. Its RTP payload number follows the sample
 * rate: 5 at 8000 Hz and 6 at 16000 Hz.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;

    public class RtpMediaTrackADPCM : RtpMediaTrackAudio
    {
        public RtpMediaTrackADPCM()
        {
            // Frequency still holds the audio default 0x3e80 (16000) here, so a new track starts
            // with payload 6.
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
            SdpMedia media = base.CreateSdpMedia();
            SdpAttribute attribute = new SdpAttribute {
                KeyValue = { Key = "rtpmap", Value = this.payload.ToString() }
            };
            // The rtpmap value is mime/rate/channels, e.g. "DVI4/16000/1".
            attribute.KeyValueList.Add(new AttributeKeyValue(this.mime + "/" + base.Frequency.ToString() + "/1", null));
            media.SubFields.Add(attribute);
            attribute = new SdpAttribute();
            attribute.KeyValue.Key = "control";
            attribute.KeyValue.Value = this.Name;
            media.SubFields.Add(attribute);
            return media;
        }

        /// <summary>
        /// UpdateSdp only sets a flag, so the payload set afterwards still reaches the rebuilt
        /// description. Rates other than 8000 and 16000 keep the previous payload.
        /// </summary>
        protected override void OnFrequencyChanged()
        {
            base.UpdateSdp();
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
