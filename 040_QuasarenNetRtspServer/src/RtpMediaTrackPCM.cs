/*
 * Describes a linear PCM audio track whose encoding name follows the sample width: L8 for 8 bits
 * and L16 for 16 bits. Each data block becomes one RTP frame, and for 16-bit samples the bytes of
 * every packet are swapped pairwise in place. The SDP rtpmap pairs that name with Frequency and is
 * rebuilt when either the frequency or the bit width changes.
 */
namespace Quasaren.Net.RtspServer
{
    public class RtpMediaTrackPCM : RtpMediaTrackAudio
    {
        /// <summary>
        /// Swaps each adjacent byte pair in place and leaves an odd trailing byte alone, so {1,2,3}
        /// becomes {2,1,3}.
        /// </summary>
        public static void SwapBigLittleEndian(byte[] data)
        {
            int idx;

            for (idx = 0; idx < (data.Length - 1); idx += 2)
            {
                byte tmp;

                tmp = data[idx];
                data[idx] = data[idx + 1];
                data[idx + 1] = tmp;
            }
        }

        public RtpMediaTrackPCM()
        {
            payload = 97;
            // Sets mime from the current Bits. For widths other than 8 or 16, mime keeps whatever
            // value it had before.
            OnBitsChanged();
        }

        public override NvRTP.Common.Codec Codec { get { return NvRTP.Common.Codec.L8; } }

        override protected NvRTP.Rtp.RtpFrame CreateFrame(byte[] data)
        {
            NvRTP.Rtp.RtpFrame frame;

            frame = new NvRTP.Rtp.RtpFrame();
            frame.CreatePackets(data);

            if (Bits == 16)
            {
                foreach (NvRTP.Rtp.RtpPacket packet in frame.Packets)
                    SwapBigLittleEndian(packet.DataPointer);
            }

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
            attr.KeyValueList.Add(new NvRTP.Sdp.AttributeKeyValue(mime + "/" + Frequency.ToString()));
            media.SubFields.Add(attr);

            attr = new NvRTP.Sdp.SdpAttribute();
            attr.KeyValue.Key = "control";
            attr.KeyValue.Value = Name;
            media.SubFields.Add(attr);

            return media;
        }

        override protected void OnFrequencyChanged()
        {
            UpdateSdp();
        }

        override protected void OnBitsChanged()
        {
            if (Bits == 8)
                mime = "L8";
            else if (Bits == 16)
                mime = "L16";
            UpdateSdp();
        }
    }
}
