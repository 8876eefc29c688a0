/*
 * Audio member of the FrameDecoder family. NDecoder sends frames whose header StreamType is AUDIO
 * to this class's DecodeFrame, and its InitDecoder calls this decoder first, before the event and
 * video decoders.
 */
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.Devices
{
    public class AudioDecoder : FrameDecoder
    {
        public override ReturnCode DecodeFrame(ref DataFrame data)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public override object GetDecodedData()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public override void InitDecoder()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
