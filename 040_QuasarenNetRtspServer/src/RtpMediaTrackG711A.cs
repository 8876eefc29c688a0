/*
 * G.711 A-law audio track with payload 8, mime "PCMA" and 8000 Hz. Frames go through a plain
 * RtpFrame, and the SDP gains the rtpmap "PCMA/8000" and a control attribute.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;

    public class RtpMediaTrackG711A : RtpMediaTrackAudio
    {
        public RtpMediaTrackG711A()
        {
            this.payload = 8;
            this.mime = "PCMA";
            // Moving away from the audio default of 16000 fires OnFrequencyChanged, which flags
            // the SDP for rebuild.
            base.Frequency = 0x1f40;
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
            attribute.KeyValueList.Add(new AttributeKeyValue(this.mime + "/" + base.Frequency.ToString(), null));
            media.SubFields.Add(attribute);
            attribute = new SdpAttribute();
            attribute.KeyValue.Key = "control";
            attribute.KeyValue.Value = this.Name;
            media.SubFields.Add(attribute);
            return media;
        }

        /// <summary>
        /// Only the rtpmap rate depends on Frequency, so a rebuild is all that is needed. The
        /// payload stays 8 at any rate.
        /// </summary>
        protected override void OnFrequencyChanged()
        {
            base.UpdateSdp();
        }

        public override Codec Codec
        {
            get
            {
                return Codec.G711A;
            }
        }
    }
}
