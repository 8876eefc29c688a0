/*
 * Track for event data, using "eventRtp" as both media type and mime, a 0x15f90 (90000) tick clock
 * and the base payload 0x62. Data is packetized as a plain RtpFrame. The SDP adds an rtpmap with
 * the bare mime and a control attribute naming the track.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;
    using System;

    public class RtpMediaTrackEvent : RtpMediaTrack
    {
        protected int clock = 0x15f90;

        public RtpMediaTrackEvent()
        {
            base.streamType = "eventRtp";
            base.mime = "eventRtp";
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
            // Unlike the audio tracks, no rate follows the mime in the rtpmap.
            attribute.KeyValueList.Add(new AttributeKeyValue(this.mime, null));
            media.SubFields.Add(attribute);
            attribute = new SdpAttribute();
            attribute.KeyValue.Key = "control";
            attribute.KeyValue.Value = this.Name;
            media.SubFields.Add(attribute);
            return media;
        }

        protected override void OnRtpFrameCreated(RtpFrame frame)
        {
            base.OnRtpFrameCreated(frame);
            // Uses 100 ns ticks for finer resolution: ticks × 90000 / 10^7. For example, one
            // second is 10,000,000 ticks and gives 90000. The result is truncated to the low 32
            // bits.
            long ticks = (frame.TimestampNet - DateTime.MinValue).Ticks;
            uint timestamp = unchecked((uint) (long) ((ticks * (double) this.clock) / 10000000.0));
            frame.SetTimestamp(timestamp);
        }

        public override Codec Codec
        {
            get
            {
                return Codec.EVENT;
            }
        }
    }
}
