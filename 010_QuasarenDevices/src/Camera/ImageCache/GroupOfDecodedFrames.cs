/*
 * Caches one decoded video frame as JPEG bytes, with one slot per ImageSize. GetImageInfo decodes
 * a new frame using a decoder from the static cache, which holds one decoder per codec and
 * resolution. It stores the result in the ImageSizeOriginal slot and re-encodes a scaled copy for
 * the requested slot from that JPEG. GetImage turns the bytes into a new Bitmap, and GetImageBytes
 * returns them directly. Clear empties every slot but leaves the static decoders, which remain
 * until ReleaseDecoders runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.NvCodecs;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Quasaren.Devices.Camera.ImageCache
{
    /// <summary>
    /// Последовательность декодированных кадров.
    /// </summary> 
    public class GroupOfDecodedFrames : IDisposable
    {
        #region cache for decoders
        /// <summary>
        /// Every instance shares this dictionary. Keys look like "&lt;codec&gt;_704x576", so each
        /// codec and resolution pair gets one decoder that all groups reuse. Access is guarded by
        /// locking the dictionary.
        /// </summary>
        static Dictionary<string, NvDecoder> decoders = new Dictionary<string, NvDecoder>();
        #endregion

        /// <summary>
        /// Slots are indexed by casting ImageSize to int, so every value used here,
        /// ImageSizeOriginal included, must lie below ImageSizeMax.
        /// </summary>
        private ImageInfo[] images = new ImageInfo[(int)ImageSize.ImageSizeMax];

        #region private class
        private class ImageInfo
        {
            /// <summary>
            /// Compared by reference to tell whether jpeg already belongs to a given frame.
            /// </summary>
            public DataFrame source;
            public byte[] jpeg;

            public Image Image
            {
                get
                {
                    if (jpeg != null)
                    {
                        using (var ms = new MemoryStream(jpeg))
                        using (Image loaded = Image.FromStream(ms))
                        {
                            // The loaded image is copied into a new Bitmap so the result does not
                            // depend on the stream that the using blocks close. A new image is
                            // built on every read, and the caller owns it.
                            Image img = new Bitmap(loaded);
                            if (img != null)
                            {
                                return img;
                            }
                        }
                    }
                    return null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        public GroupOfDecodedFrames()
        {
            // Every slot is filled here, so GetImageInfo and Clear can use any index without null
            // checks.
            for (int i = 0; i < (int)ImageSize.ImageSizeMax; i++)
            {
                  images[i] = new ImageInfo();
            }
        }

        /// <summary>
        /// Get a decoder for the codec and resolution required
        /// </summary>
        /// <param name="codec"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public static NvDecoder GetDecoder(StreamType codec, Size res)
        {
            lock (decoders)
            {
                string key = codec.ToString() + "_" + res.Width.ToString() + "x" + res.Height.ToString();
                if (!decoders.ContainsKey(key))
                {
                    decoders[key] = new NvDecoder();
                }

                // After ReleaseDecoders has run, the next request for a key creates a new
                // NvDecoder; the instances handed out earlier are the ones it disposed.
                return decoders[key];
            }
        }

        /// <summary>
        /// Released a decoders
        /// </summary>
        public static void ReleaseDecoders()
        {
            lock (decoders)
            {
                //dispose the current decoder instances
                foreach (var dec in decoders.Values)
                    dec.Dispose();
                decoders.Clear();
            }
        }
        /// <summary>
        /// Convertor imagesize to size
        /// </summary>
        /// <param name="Img"></param>
        /// <returns></returns>
        public static Size ConvertImageSizeToSize(ImageSize Img)
        {
            switch (Img)
            {
                case ImageSize.ImageSize4CIF625PAL: return new Size(352,288);
                case ImageSize.ImageSize2CIF625PAL: return new Size(720, 288);
                case ImageSize.ImageSize2CIFx625PAL: return new Size(704,576);
                case ImageSize.ImageSizeD1_625PAL: return new Size(720, 576);
                case ImageSize.ImageSizeQCIF625PAL: return new Size(176, 144);
                case ImageSize.ImageSizeCIF625PAL: return new Size(320, 240);
                case ImageSize.ImageSize16x16: return new Size(100, 100);
                case ImageSize.ImageSizeVGA: return new Size(640, 480);
                // Sizes not listed here, ImageSizeOriginal among them, fall back to 100x100.
                default: return new Size(100, 100);
            }//switch
        }
        /// <summary>
        /// функция для масштабирования изображения к заданному размеру
        /// </summary>
        /// <param name="img">исходное изображение</param>
        /// <param name="size">требуемый размер изображения</param>
        /// <returns>вернет изображение требуемого размера</returns>
        private Image Resize(Image img, Size size)
        {
            int w = size.Width;
            int h = size.Height;

            // Stretches the image to exactly w by h without keeping the aspect ratio; the caller
            // must dispose the returned Bitmap.
            Bitmap resImg = new Bitmap(w, h);
            using (Graphics src = Graphics.FromImage(resImg))
            {

                src.InterpolationMode = InterpolationMode.HighQualityBicubic;
                src.DrawImage(img, 0, 0, w, h);

            }//using

            return resImg;
        }
        private Image Resize(Image img, ImageSize size)
        {
            var sizeWH = ConvertImageSizeToSize(size);
            float ratio = (float)img.Height / (float)img.Width;
            float ratio1 = (float)sizeWH.Height / (float)sizeWH.Width;
            if (ratio1 != ratio)
            {
                // Keeps the target width and derives the height from the source ratio. Example: a
                // 1280x720 source (ratio 0.5625) requested as ImageSizeVGA (640x480, ratio 0.75)
                // becomes 640x360.
                sizeWH = new Size(sizeWH.Width, (int)(sizeWH.Width * ratio));
            }
            return Resize(img, sizeWH);
        }

        /// <summary>
        /// засовываем кадр с хвостом в буфер и декодируем его
        /// </summary>
        /// <param name="source">кадр с хвостом А4</param>
        /// <returns>вернет декодированный кадр для отображения</returns>
        private ImageInfo GetImageInfo(DataFrame frame, ImageSize imageSize)
        {
            if (frame == null)
                return null;
            lock (this)
            {
                //check for source frame in cache
                ImageInfo  imageInfoFullSize = images[(int)ImageSize.ImageSizeOriginal];
                // A repeat call with the same frame object skips decoding and reuses the cached
                // original JPEG.
                if (imageInfoFullSize.source != frame)
                {
                    // The frame's head must be a HeadFrameVideo, or the cast throws.
                    var dec = GetDecoder(frame.head.StreamType, ((HeadFrameVideo)frame.head).Resolution);
                    // The static cache shares this decoder across instances, so the lock
                    // serialises decoding for all groups that use the same codec and resolution.
                    lock (dec)
                    {
                        Bitmap img = dec.DecodeVideo(frame, true);
                        if (img == null)
                            img = dec.DecodeVideo(frame, false);

                        // When both attempts fail, the original slot keeps its previous frame and
                        // bytes, so the result falls back to the last frame that decoded.
                        if (img != null)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                img.Save(ms, ImageFormat.Jpeg);
                                imageInfoFullSize.jpeg = ms.ToArray();
                                imageInfoFullSize.source = frame;
                            }
                            img.Dispose();
                        }
                    }
                }

                ImageInfo imageInfo = images[(int)imageSize];
                // Before anything has decoded, both sources are null, so no conversion runs and
                // the slot's jpeg stays null. For ImageSizeOriginal this is the same object as the
                // original slot, so it never converts.
                if (imageInfo.source != imageInfoFullSize.source)
                {//need conversion
                    // Scaled images are built from the stored JPEG rather than from the decoded
                    // bitmap, so they are JPEG-encoded twice.
                    using (MemoryStream ms = new MemoryStream(imageInfoFullSize.jpeg))
                    {
                        using (MemoryStream resizedMs = new MemoryStream())
                        {
                            using (Image full = Image.FromStream(ms))
                            using (Image img = Resize(full, imageSize))
                            {
                                img.Save(resizedMs, ImageFormat.Jpeg);
                            }
                            imageInfo.jpeg = resizedMs.ToArray();
                        }
                    }
                }

                return imageInfo;
            }
        }

        /// <summary>
        /// Возвращает изображение 
        /// </summary>
        /// <param name="frame">кадр видео</param>
        /// <param name="imageSize">требуемый размер</param>
        /// <returns>картинка</returns>
        public Image GetImage(DataFrame frame, ImageSize imageSize)
        {
            lock (this)
            {
                ImageInfo imageInfo = GetImageInfo(frame, imageSize);
                if (imageInfo != null)
                    return imageInfo.Image;
            }
            return null;
        }

        /// <summary>
        /// Возвращает изображения в формате jpeg
        /// </summary>
        /// <param name="frame">кадр видео</param>
        /// <param name="imageSize">требуемый размер</param>
        /// <returns>массив байт</returns>
        public byte[] GetImageBytes(DataFrame frame, ImageSize imageSize)
        {
            // Returns the cached array itself, so every caller for the same slot gets the same
            // byte array.
            lock (this)
            {
                ImageInfo imageInfo = GetImageInfo(frame, imageSize);
                if (imageInfo != null)
                    return imageInfo.jpeg;
            }
            return null;
        }

        public void Clear()
        {
            lock (this)
            {
                // Only per-instance data is dropped; the static decoders are untouched.
                for (int i = 0; i < (int)ImageSize.ImageSizeMax; i++)
                {
                    images[i].source = null;
                    images[i].jpeg = null;
                }
            }
        }
        public void Dispose()
        {
            // Dispose does nothing beyond Clear.
            Clear();
        }
    }
}  
