using System;
using System.Drawing;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.DataStream
{
    [Serializable]
    public class HeadFrameVideo : HeadFrame
    {
        public HeadFrameVideo()
            : base()
        {
            StreamType = StreamType.Video;
        }
        public HeadFrameVideo(byte[] hdr, int offset)
            : base(hdr, offset)
        {
            StreamType = StreamType.Video;
        }
        public HeadFrameVideo(HeadFrame hf)
            : this(hf.ToBinary(), 0)
        {
        }
        public Size Resolution
        {
            get
            {
                return new Size()
                {
                    Width = prm[0] << 8 | prm[1],
                    Height = prm[2] << 8 | prm[3]
                };
            }
            set
            {
                prm[0] = (byte)(value.Width >> 8);
                prm[1] = (byte)(value.Width);
                prm[2] = (byte)(value.Height >> 8);
                prm[3] = (byte)(value.Height);
            }
        }
        public Boolean IsFisheye
        {
            get
            {
                return GetBit(prm[4], 0);
            }
            set
            {
                SetBit(ref prm[4], 0, value);
            }
        }
        /// <summary>
        /// Frames per second the source sends (0: not known), in parameter byte 5.
        /// </summary>
        public byte FPS
        {
            get { return prm[5]; }
            set { prm[5] = value; }
        }
        public VideoCodecType Codec
        {
            get
            {
                return FrameTypeConst.GetVideoCodecType(FrameType);
            }
        }
        public override HeadFrame Clone()
        {
            return new HeadFrameVideo(base.Clone());
        }

        public override string ToString()
        {
            var sz = Resolution;
            return string.Format("{0}, Resolution={1}x{2}", base.ToString(), sz.Width, sz.Height);
        }

    }
}
