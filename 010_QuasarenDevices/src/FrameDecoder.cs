/*
 * Abstract IDecoder base; the audio, event and video decoders and the combined NDecoder override
 * its three members.
 */
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;

namespace Quasaren.Devices
{
    public abstract class FrameDecoder : IDecoder
    {
        public abstract ReturnCode DecodeFrame(ref DataFrame data);
        public abstract object GetDecodedData();
        public abstract void InitDecoder();
    }
}
