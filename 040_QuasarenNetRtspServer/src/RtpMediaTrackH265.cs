namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;
    using System;

    /// <summary>
    /// H.265 video on dynamic payload 99 with a 90000 Hz clock.
    /// </summary>
    public class RtpMediaTrackH265 : RtpMediaTrackVideo
    {
        public RtpMediaTrackH265()
        {
            this.payload = 0x63;
            this.clock = 0x15f90;
            this.mime = "H265";
        }

        /// <summary>
        /// Blanks the parameter values in the current description. It returns false when the
        /// description has no fmtp attribute.
        /// </summary>
        private bool ClearConfig()
        {
            SdpAttribute attribute1 = base.MediaDescription.FindAttribute("fmtp");
            if (attribute1 == null)
            {
                return false;
            }
            AttributeKeyValue value1 = attribute1.FindKeyValue("profile-level-id");
            value1.Value = "";
            value1 = attribute1.FindKeyValue("sprop-parameter-sets");
            value1.Value = "";
            return true;
        }

        /// <summary>
        /// SPS and PPS are required; VPS is optional. It returns false when fmtp, SPS or PPS is
        /// missing.
        /// </summary>
        public bool SetConfigAttribute(byte[] config)
        {
            SdpAttribute attribute1 = base.MediaDescription.FindAttribute("fmtp");
            if (attribute1 == null)
            {
                return false;
            }
            byte[] vps = HevcFrame.FindVPS(config);
            byte[] sps = HevcFrame.FindSPS(config);
            if (sps == null)
            {
                return false;
            }
            byte[] pps = HevcFrame.FindPPS(config);
            if (pps == null)
            {
                return false;
            }
            byte[] dst = new byte[3];
            AttributeKeyValue value1 = attribute1.FindKeyValue("profile-level-id");
            value1.Value = HexString.BytesToHexString(dst);
            value1 = attribute1.FindKeyValue("sprop-parameter-sets");
            // The order is SPS, then PPS, then VPS when present: "sps,pps[,vps]".
            value1.Value = string.Format("{0},{1}", Convert.ToBase64String(sps), Convert.ToBase64String(pps));
            if (vps != null)
            {
                value1.Value = value1.Value + "," + Convert.ToBase64String(vps);
            }
            return true;
        }

        /// <summary>
        /// The config is cleared before the frame counter is reset, so values from the earlier
        /// stream are not offered again.
        /// </summary>
        public override bool Initialize()
        {
            this.ClearConfig();
            return base.Initialize();
        }

        protected override RtpFrame CreateFrame(byte[] data)
        {
            HevcFrame frame1 = new HevcFrame();
            frame1.CreatePackets(data);
            return frame1;
        }

        protected override SdpMedia CreateSdpMedia()
        {
            SdpMedia local1 = base.CreateSdpMedia();
            SdpAttribute attribute1 = new SdpAttribute {
                KeyValue = { Key = "rtpmap", Value = this.payload.ToString() }
            };
            attribute1.KeyValueList.Add(new AttributeKeyValue(this.mime + "/" + this.clock.ToString(), null));
            local1.SubFields.Add(attribute1);
            attribute1 = new SdpAttribute();
            attribute1.KeyValue.Key = "fmtp";
            attribute1.KeyValue.Value = this.payload.ToString();
            // Empty placeholders filled by SetConfigAttribute; a rebuild of the description
            // empties them again.
            attribute1.KeyValueList.Add(new AttributeKeyValue("profile-level-id", ""));
            attribute1.KeyValueList.Add(new AttributeKeyValue("packetization-mode", "1"));
            attribute1.KeyValueList.Add(new AttributeKeyValue("sprop-parameter-sets", ""));
            local1.SubFields.Add(attribute1);
            attribute1 = new SdpAttribute();
            attribute1.KeyValue.Key = "control";
            attribute1.KeyValue.Value = this.Name;
            local1.SubFields.Add(attribute1);
            return local1;
        }

        public override Codec Codec
        {
            get
            {
                return Codec.H265;
            }
        }
    }
}
