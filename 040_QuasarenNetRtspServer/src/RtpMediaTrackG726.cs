/*
 * Describes a G726 audio track with a fixed payload number and codec identity, turning each data
 * block into one RTP frame. Its SDP media section carries an rtpmap and a control attribute, and
 * it is rebuilt whenever the frequency changes.
 */
namespace Quasaren.Net.RtspServer
{
    public class RtpMediaTrackG726 : RtpMediaTrackAudio
    {
        public RtpMediaTrackG726()
        {
            payload = 97;
            mime = "G726";
        }

        public override NvRTP.Common.Codec Codec { get { return NvRTP.Common.Codec.G726; } }

        override protected NvRTP.Rtp.RtpFrame CreateFrame(byte[] data)
        {
            NvRTP.Rtp.RtpFrame frame;

            frame = new NvRTP.Rtp.RtpFrame();
            frame.CreatePackets(data);
            return frame;
        }

        override protected NvRTP.Sdp.SdpMedia CreateSdpMedia()
        {
            NvRTP.Sdp.SdpMedia media;
            NvRTP.Sdp.SdpAttribute attr;

            media = base.CreateSdpMedia();

            attr = new NvRTP.Sdp.SdpAttribute();
            attr.KeyValue.Key = "rtpmap";
            attr.KeyValue.Value = payload.ToString();
            // The encoding name joins mime and Bits times eight with a hyphen, so a Bits value of
            // 4 gives "G726-32".
            attr.KeyValueList.Add(new NvRTP.Sdp.AttributeKeyValue(mime + "-" + (Bits * 8).ToString()));
            media.SubFields.Add(attr);

            attr = new NvRTP.Sdp.SdpAttribute();
            attr.KeyValue.Key = "control";
            // The control value is the track Name, which an RTSP client uses to address this track
            // in later requests.
            attr.KeyValue.Value = Name;
            media.SubFields.Add(attr);

            return media;
        }

        override protected void OnFrequencyChanged()
        {
            UpdateSdp();
        }
    }
}
