/*
 * Video member of the FrameDecoder family. DecodeImage decodes a frame and fetches the picture
 * through GetImage only when DecodeFrame returns OK. Here DecodeFrame returns CMD_NOT_IMPLEMENTED
 * and GetImage returns null, so DecodeImage yields null unless a subclass overrides both.
 */
using System.Drawing;

using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.Devices
{
    public class VideoDecoder : FrameDecoder
    {
        
        public override ReturnCode DecodeFrame(ref DataFrame data)
        {
            return ReturnCode.CMD_NOT_IMPLEMENTED;
        }

        public override object GetDecodedData()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public virtual Bitmap GetImage()
        {
            return null;
        }

        public Bitmap DecodeImage(ref DataFrame data)
        {
            if (DecodeFrame(ref data) == ReturnCode.OK)
                return GetImage();

            return null;
        }

        public override void InitDecoder()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
