// Plain stand-in for the video decoder of Quasaren.NvCodecs, the managed wrapper of the native
// DsNvDecoder library, which is not to be had. There is no codec engine behind it: a motion-JPEG
// frame is a picture of its own and is decoded with System.Drawing; every other codec gives no
// picture (null), as the real decoder does for a frame it cannot decode. Written from the callers
// only (the snapshot cache of the cameras).
using System;
using System.Drawing;
using System.IO;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.NvCodecs
{
    public class NvDecoder : IDisposable
    {
        private bool disposed;

        /// <summary>
        /// The picture of a video frame, or null. The second argument chooses the decoder path of
        /// the native library and changes nothing here.
        /// </summary>
        public Bitmap DecodeVideo(DataFrame frame, bool hardware)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(NvDecoder));
            if (frame?.head == null || frame.data == null || frame.head.FrameType != FrameType.vMJPEG)
                return null;
            try
            {
                using (MemoryStream ms = new MemoryStream(frame.data))
                using (Image image = Image.FromStream(ms))
                    return new Bitmap(image);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
