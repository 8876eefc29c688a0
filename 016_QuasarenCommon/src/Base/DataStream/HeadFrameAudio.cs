using System;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.DataStream
{
    [Serializable]
    public class HeadFrameAudio : HeadFrame
    {

        public HeadFrameAudio()
            : base()
        {
            StreamType = StreamType.Audio;
        }
        public HeadFrameAudio(byte[] hdr, int offset)
            : base(hdr, offset)
        {
            StreamType = StreamType.Audio;
        }
        public HeadFrameAudio(HeadFrame hf)
            : this(hf.ToBinary(), 0)
        {
        }
        public UInt16 SamplingFrequency
        {
            get
            {
                UInt16 val = 0;
                val = (UInt16)(prm[1] << 8);
                val |= prm[0];
                return val;
            }
            set
            {
                prm[1] = (byte)(value >> 8);
                prm[0] = (byte)(value & 0xFF);
            }
        }
        public Byte BitsPerSample
        {
            get
            {
                return prm[2];
            }
            set
            {
                prm[2] = value;
            }
        }
        public Byte Channel
        {
            get
            {
                return prm[3];
            }
            set
            {
                prm[3] = value;
            }
        }
        public unsafe AUDIO_INFO AudioInfo
        {
            get
            {
                AUDIO_INFO ra;
                fixed (byte* pd = prm)
                    ra = *(AUDIO_INFO*)pd;
                return ra;
            }
        }
        public AudioCodecType Codec
        {
            get
            {
                return FrameTypeConst.GetAudioCodecType(FrameType);
            }
        }
        public override HeadFrame Clone()
        {
            return new HeadFrameAudio(base.Clone());
        }

        public override string ToString()
        {
            return string.Format("{0}, Sampling={1}Hz, Bits={2}, Channel={3}", base.ToString(), SamplingFrequency, BitsPerSample, Channel);
        }
    }
}
