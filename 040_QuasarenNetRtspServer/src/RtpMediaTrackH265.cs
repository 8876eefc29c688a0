/*
 * H.265 video track with the same payload, clock and fmtp layout as the H.264 track, packetized by
 * HevcFrame. SetConfigAttribute fills fmtp from the VPS, SPS and PPS that HevcFrame locates. SPS
 * and PPS are required and VPS is optional. Initialize empties the entries again, and any SDP
 * rebuild also discards them.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;
    using System;
    using System.Collections.Generic;

    public class RtpMediaTrackH265 : RtpMediaTrackVideo
    {
        public RtpMediaTrackH265()
        {
            this.payload = 0x63;
            this.clock = 0x15f90;
            this.mime = "H265";
        }

        private bool ClearConfig()
        {
            SdpAttribute attribute = base.MediaDescription.FindAttribute("fmtp");
            if (attribute == null)
            {
                return false;
            }
            AttributeKeyValue keyValue = attribute.FindKeyValue("profile-level-id");
            keyValue.Value = "";
            keyValue = attribute.FindKeyValue("sprop-parameter-sets");
            keyValue.Value = "";
            return true;
        }

        public bool SetConfigAttribute(byte[] config)
        {
            SdpAttribute attribute = base.MediaDescription.FindAttribute("fmtp");
            if (attribute == null)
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
            // profile-level-id is the hex of general_profile_idc, general_tier_flag and
            // general_level_idc, read from the SPS with its emulation prevention bytes (03 after
            // 00 00) skipped. Example: Main profile, Main tier, level 3.1 gives "01005D".
            List<byte> rbsp = new List<byte>();
            // The first two bytes are always kept. For example, 00 00 03 01 becomes 00 00 01. The
            // test reads the original sps, so in 00 00 03 03 the second 03 is kept.
            for (int i = 0; i < sps.Length; i++)
            {
                if (i < 2 || sps[i] != 3 || sps[i - 1] != 0 || sps[i - 2] != 0)
                {
                    rbsp.Add(sps[i]);
                }
            }
            // The unescaped bytes must number at least 15 for these indexes. The tier byte is
            // always 0 or 1.
            byte[] dst = new byte[] { (byte)(rbsp[3] & 0x1F), (byte)((rbsp[3] >> 5) & 1), rbsp[14] };
            AttributeKeyValue keyValue = attribute.FindKeyValue("profile-level-id");
            keyValue.Value = HexString.BytesToHexString(dst);
            keyValue = attribute.FindKeyValue("sprop-parameter-sets");
            // The order is SPS, PPS, then VPS when found, each as base64 and joined by commas.
            keyValue.Value = string.Format("{0},{1}", Convert.ToBase64String(sps), Convert.ToBase64String(pps));
            if (vps != null)
            {
                keyValue.Value = keyValue.Value + "," + Convert.ToBase64String(vps);
            }
            return true;
        }

        /// <summary>
        /// Empties the advertised parameter sets before the frame counter resets, so a restarted
        /// stream does not describe the previous configuration.
        /// </summary>
        public override bool Initialize()
        {
            this.ClearConfig();
            return base.Initialize();
        }

        protected override RtpFrame CreateFrame(byte[] data)
        {
            HevcFrame frame = new HevcFrame();
            frame.CreatePackets(data);
            return frame;
        }

        protected override SdpMedia CreateSdpMedia()
        {
            SdpMedia media = base.CreateSdpMedia();
            SdpAttribute attribute = new SdpAttribute {
                KeyValue = { Key = "rtpmap", Value = this.payload.ToString() }
            };
            attribute.KeyValueList.Add(new AttributeKeyValue(this.mime + "/" + this.clock.ToString(), null));
            media.SubFields.Add(attribute);
            attribute = new SdpAttribute();
            attribute.KeyValue.Key = "fmtp";
            attribute.KeyValue.Value = this.payload.ToString();
            attribute.KeyValueList.Add(new AttributeKeyValue("profile-level-id", ""));
            attribute.KeyValueList.Add(new AttributeKeyValue("packetization-mode", "1"));
            attribute.KeyValueList.Add(new AttributeKeyValue("sprop-parameter-sets", ""));
            media.SubFields.Add(attribute);
            attribute = new SdpAttribute();
            attribute.KeyValue.Key = "control";
            attribute.KeyValue.Value = this.Name;
            media.SubFields.Add(attribute);
            return media;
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
