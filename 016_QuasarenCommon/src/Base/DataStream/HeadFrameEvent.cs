using System;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.DataStream
{
    [Serializable]
    public class HeadFrameEvent : HeadFrame
    {
        public HeadFrameEvent()
            : base()
        {
        }

        public HeadFrameEvent(SByte channelId, FrameType frameType)
        {
            ChannelId = channelId;
            FrameType = frameType;
            TimeStamp = DateTime.Now;
        }
        public HeadFrameEvent(HeadFrame hf)
            : base(hf.ToBinary(), 0)
        {
        }
        public HeadFrameEvent(byte[] hdr, int offset)
            : base(hdr, offset)
        {
        }
        public SByte ChannelId
        {
            get { return (SByte)prm[0]; }
            set { prm[0] = (byte)value; }
        }
        public override HeadFrame Clone()
        {
            return new HeadFrameEvent(base.Clone());
        }
    }
}
