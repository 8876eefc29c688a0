using System;

namespace Quasaren.Net.NvRTP.Common
{
    /// <summary>
    /// MPEG-4 Part 2 (ISO/IEC 14496-2) header parsing: the video object layer, which carries the
    /// picture size of an MP4V-ES stream (for instance the fmtp "config" of its description).
    /// </summary>
    public static class MPEG4Headers
    {
        public class VOL
        {
            public bool random_accessible_vol;
            public int video_object_type_indication;
            public int video_object_layer_verid = 1;
            public int aspect_ratio_info;
            public int video_object_layer_shape;
            public int vop_time_increment_resolution;
            public bool fixed_vop_rate;
            public uint video_object_layer_width;
            public uint video_object_layer_height;
        }

        private static readonly byte[] START_CODE = new byte[] { 0x00, 0x00, 0x01 };

        /// <summary>
        /// Finds the first video_object_layer_start_code (00 00 01 20..2F) from offset and decodes
        /// the layer up to its size. Returns null when there is none, the shape is not
        /// rectangular, or the data ends early.
        /// </summary>
        public static VOL GetVideoObjectLayer(byte[] data, int offset)
        {
            if (data == null)
                return null;
            int pos = offset;
            while (BitStream.FindBytes(data, pos, data.Length - pos, START_CODE, out pos))
            {
                if (pos + 3 < data.Length && (data[pos + 3] & 0xF0) == 0x20)
                    return ParseLayer(new BitStream(data, (pos + 4) * 8));
                pos += 3;
            }
            return null;
        }

        private static VOL ParseLayer(BitStream bs)
        {
            try
            {
                VOL vol = new VOL();
                vol.random_accessible_vol = bs.ReadBit();
                vol.video_object_type_indication = bs.ReadValue(8);
                if (bs.ReadBit()) // is_object_layer_identifier
                {
                    vol.video_object_layer_verid = bs.ReadValue(4);
                    bs.ReadValue(3); // video_object_layer_priority
                }
                vol.aspect_ratio_info = bs.ReadValue(4);
                if (vol.aspect_ratio_info == 15) // extended PAR
                    bs.ReadValue(16);
                if (bs.ReadBit()) // vol_control_parameters
                {
                    bs.ReadValue(2); // chroma_format
                    bs.ReadBit();    // low_delay
                    if (bs.ReadBit()) // vbv_parameters
                    {
                        bs.ReadValue(16); bs.ReadValue(16); // bit rate halves with markers
                        bs.ReadValue(16); bs.ReadValue(3);  // vbv buffer size
                        bs.ReadValue(12); bs.ReadValue(16); // vbv occupancy with markers
                    }
                }
                vol.video_object_layer_shape = bs.ReadValue(2);
                if (vol.video_object_layer_shape == 3 && vol.video_object_layer_verid != 1)
                    bs.ReadValue(4);
                bs.ReadBit(); // marker
                vol.vop_time_increment_resolution = bs.ReadValue(16);
                bs.ReadBit(); // marker
                vol.fixed_vop_rate = bs.ReadBit();
                if (vol.fixed_vop_rate)
                {
                    int bits = 1;
                    while ((1 << bits) < vol.vop_time_increment_resolution)
                        bits++;
                    bs.ReadValue(bits);
                }
                if (vol.video_object_layer_shape != 0)
                    return null;
                bs.ReadBit();
                vol.video_object_layer_width = (uint)bs.ReadValue(13);
                bs.ReadBit();
                vol.video_object_layer_height = (uint)bs.ReadValue(13);
                return vol;
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
        }
    }
}
