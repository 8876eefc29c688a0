/*
 * Describes an MPEG-4 video elementary stream track on payload 96 with a 90 kHz clock. Its SDP
 * media section carries an fmtp attribute whose config entry starts empty. SetConfigAttribute
 * later writes the hex text of configuration bytes into that entry on the current
 * MediaDescription, and Initialize resets the entry before base initialization runs.
 */
namespace Quasaren.Net.RtspServer
{
    public class RtpMediaTrackMPEG4ES : RtpMediaTrackVideo
    {
        public RtpMediaTrackMPEG4ES()
        {
            payload = 96;
            clock = 90000;
            mime = "MP4V-ES";
        }

        public override NvRTP.Common.Codec Codec { get { return NvRTP.Common.Codec.MP4V_ES; } }

        /// <summary>
        /// Returns false and changes nothing when the current description has no fmtp attribute.
        /// Otherwise it overwrites the config value and returns true.
        /// </summary>
        public bool SetConfigAttribute(byte[] config)
        {
            NvRTP.Sdp.SdpAttribute attr = MediaDescription.FindAttribute("fmtp");
            if (attr == null)
                return false;

            NvRTP.Sdp.AttributeKeyValue kv = attr.FindKeyValue("config");
            kv.Value = NvRTP.Common.HexString.BytesToHexString(config);
            return true;
        }

        override public bool Initialize()
        {
            SetConfigAttribute(null);
            return base.Initialize();
        }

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
            // With the default payload and clock, this yields the rtpmap text "96" followed by
            // "MP4V-ES/90000".
            attr.KeyValueList.Add(new NvRTP.Sdp.AttributeKeyValue(mime + "/" + clock.ToString()));
            media.SubFields.Add(attr);

            attr = new NvRTP.Sdp.SdpAttribute();
            attr.KeyValue.Key = "fmtp";
            attr.KeyValue.Value = payload.ToString();
            attr.KeyValueList.Add(new NvRTP.Sdp.AttributeKeyValue("profile-level-id", "245"));
            // This placeholder is the entry that SetConfigAttribute finds by the key "config" and
            // fills in.
            attr.KeyValueList.Add(new NvRTP.Sdp.AttributeKeyValue("config", ""));
            media.SubFields.Add(attr);

            attr = new NvRTP.Sdp.SdpAttribute();
            attr.KeyValue.Key = "control";
            attr.KeyValue.Value = Name;
            media.SubFields.Add(attr);

            return media;
        }

    }
}
