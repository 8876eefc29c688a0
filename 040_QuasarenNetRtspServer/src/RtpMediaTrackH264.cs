namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Common.Static;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;
    using System;

    /// <summary>
    /// H.264 video on dynamic payload 99 with a 90000 Hz clock, using packetization mode 1.
    /// </summary>
    public class RtpMediaTrackH264 : RtpMediaTrackVideo
    {
        public RtpMediaTrackH264()
        {
            this.payload = 0x63;
            this.clock = 0x15f90;
            this.mime = "H264";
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
        /// Fills fmtp from the SPS and PPS found in the config bytes. It returns false with no
        /// change when fmtp, SPS or PPS is missing.
        /// </summary>
        public bool SetConfigAttribute(byte[] config)
        {
            SdpAttribute attribute1 = base.MediaDescription.FindAttribute("fmtp");
            if (attribute1 == null)
            {
                return false;
            }
            // Each parameter set is tried with two marker variants, and the second is used only
            // when the first is not found.
            byte[] buffer = this.GetNalValue(H264Frame.NAL_SPS, config);
            if (buffer == null)
            {
                buffer = this.GetNalValue(H264Frame.NAL_SPS1, config);
            }
            if (buffer == null)
            {
                return false;
            }
            byte[] buffer2 = this.GetNalValue(H264Frame.NAL_PPS, config);
            if (buffer2 == null)
            {
                buffer2 = this.GetNalValue(H264Frame.NAL_PPS1, config);
            }
            if (buffer2 == null)
            {
                return false;
            }
            // profile-level-id is the hex of the three bytes after the first byte of the SPS
            // slice. Example: a slice 67 42 00 1E gives "42001E".
            byte[] dst = new byte[3];
            Array.Copy(buffer, 1, dst, 0, 3);
            AttributeKeyValue value1 = attribute1.FindKeyValue("profile-level-id");
            value1.Value = HexString.BytesToHexString(dst);
            value1 = attribute1.FindKeyValue("sprop-parameter-sets");
            // sprop-parameter-sets is "base64(SPS),base64(PPS)", in that order.
            value1.Value = string.Format("{0},{1}", Convert.ToBase64String(buffer), Convert.ToBase64String(buffer2));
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

        /// <summary>
        /// Searches within the first 512 bytes. It returns the bytes from the marker's last byte up
        /// to the next NAL indicator, or null if either is not found.
        /// </summary>
        private byte[] GetNalValue(byte[] nal_type, byte[] buffer)
        {
            int searchSize = 0x200;
            if (!BitStream.FindBytes(buffer, 0, searchSize, nal_type, out int start))
            {
                return null;
            }
            // The slice starts at the marker's last byte, which is why the profile bytes are read
            // from index 1.
            start += nal_type.Length - 1;
            if (!BitStream.FindBytes(buffer, start, searchSize, AvcParser.NAL_INDICATOR, out int end))
            {
                return null;
            }
            byte[] dst = new byte[end - start];
            Array.Copy(buffer, start, dst, 0, dst.Length);
            return dst;
        }

        protected override RtpFrame CreateFrame(byte[] data)
        {
            H264Frame frame1 = new H264Frame();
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
            // Empty placeholders that SetConfigAttribute fills later; a rebuild of the description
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
                return Codec.H264;
            }
        }
    }
}
