/*
 * H.264 video track on payload 0x63 (99) with a 90000 clock, packetized by H264Frame. Its SDP
 * carries an fmtp attribute with packetization-mode 1 and empty profile-level-id and
 * sprop-parameter-sets entries. SetConfigAttribute fills those entries from the SPS and PPS found
 * in a configuration buffer, and Initialize empties them again. It should therefore run after
 * Initialize and after any SDP rebuild.
 */
namespace Quasaren.Net.RtspServer
{
    using Quasaren.Common.Base;
    using Quasaren.Common.Static;
    using Quasaren.Net.NvRTP.Common;
    using Quasaren.Net.NvRTP.Rtp;
    using Quasaren.Net.NvRTP.Sdp;
    using System;

    public class RtpMediaTrackH264 : RtpMediaTrackVideo
    {
        public RtpMediaTrackH264()
        {
            this.payload = 0x63;
            this.clock = 0x15f90;
            this.mime = "H264";
        }

        /// <summary>
        /// Relies on CreateSdpMedia having added both keys. Returns false only when the fmtp
        /// attribute is absent.
        /// </summary>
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

        /// <summary>
        /// Returns false, leaving fmtp unchanged, when fmtp, SPS or PPS cannot be found. Each
        /// parameter set is searched again with a second NAL pattern when the first finds nothing.
        /// </summary>
        public bool SetConfigAttribute(byte[] config)
        {
            SdpAttribute attribute = base.MediaDescription.FindAttribute("fmtp");
            if (attribute == null)
            {
                return false;
            }
            byte[] sps = this.GetNalValue(H264Frame.NAL_SPS, config);
            if (sps == null)
            {
                sps = this.GetNalValue(H264Frame.NAL_SPS1, config);
            }
            if (sps == null)
            {
                return false;
            }
            byte[] pps = this.GetNalValue(H264Frame.NAL_PPS, config);
            if (pps == null)
            {
                pps = this.GetNalValue(H264Frame.NAL_PPS1, config);
            }
            if (pps == null)
            {
                return false;
            }
            // profile-level-id is the three bytes after the first byte of sps, written as hex, so
            // sps must hold at least 4 bytes.
            byte[] dst = new byte[3];
            Array.Copy(sps, 1, dst, 0, 3);
            AttributeKeyValue keyValue = attribute.FindKeyValue("profile-level-id");
            keyValue.Value = HexString.BytesToHexString(dst);
            keyValue = attribute.FindKeyValue("sprop-parameter-sets");
            // The value is the base64 SPS, a comma, then the base64 PPS.
            keyValue.Value = string.Format("{0},{1}", Convert.ToBase64String(sps), Convert.ToBase64String(pps));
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

        /// <summary>
        /// Returns the bytes from the last byte of the matched nal_type pattern up to the position
        /// FindBytes reports for the next NAL_INDICATOR, with both searches given the 0x200 search
        /// size. Returns null when either search fails.
        /// </summary>
        private byte[] GetNalValue(byte[] nal_type, byte[] buffer)
        {
            int searchSize = 0x200;
            if (!BitStream.FindBytes(buffer, 0, searchSize, nal_type, out int start))
            {
                return null;
            }
            // Steps onto the pattern's last byte, so that byte becomes the first byte of the
            // result.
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
            H264Frame frame = new H264Frame();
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
                return Codec.H264;
            }
        }
    }
}
