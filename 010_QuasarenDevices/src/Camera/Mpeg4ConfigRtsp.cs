using System;

namespace Quasaren.Devices
{
    /// <summary>
    /// The configuration of an MPEG-4 part 2 stream for the RTSP description (the "config"
    /// attribute): the headers from the visual object sequence (00 00 01 B0), visual object
    /// (B5) or video object (00..1F) start code through the video object layer (20..2F), up to
    /// the first group of VOPs (B3) or VOP (B6).
    /// </summary>
    public class Mpeg4ConfigRtsp
    {
        private byte[] config;

        /// <summary>
        /// True once a header with a video object layer has been found.
        /// </summary>
        public bool IsCompleted
        {
            get { return config != null; }
        }

        public void Parse(byte[] data)
        {
            if (data == null)
                return;
            int start = -1;
            int end = data.Length;
            bool hasVol = false;
            for (int i = 0; i + 3 < data.Length; i++)
            {
                if (data[i] != 0 || data[i + 1] != 0 || data[i + 2] != 1)
                    continue;
                byte code = data[i + 3];
                if (start < 0 && (code == 0xB0 || code == 0xB5 || code <= 0x2F))
                    start = i;
                if (code >= 0x20 && code <= 0x2F)
                    hasVol = true;
                if (start >= 0 && (code == 0xB3 || code == 0xB6))
                {
                    end = i;
                    break;
                }
            }
            if (start < 0 || !hasVol)
                return;
            config = new byte[end - start];
            Array.Copy(data, start, config, 0, config.Length);
        }

        public byte[] ToArray()
        {
            return config;
        }
    }
}
