/*
 * Caches frozen WPF BitmapImage objects so that repeated requests for the same image return one
 * shared instance. CachedBitmapImages is the public entry point. Embedded resources are keyed by
 * pack URI and loaded once. Disk files are keyed by path and then by requested decode size, with
 * one FileBitmapImgContainer per path. Every load goes through BitmapImg.LoadImage, which begins
 * initialisation and hands off to the subclass's FinishLoading to set the source and end it.
 * Before each file lookup, the file's UTC last-write time is compared with the one stored for that
 * path, and every cached size is reloaded when they differ.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace DorsaTor.CachedBitmapImages
{
    /// <summary>
    /// Base for one cached image. Each load replaces the Image property with a new object instead
    /// of changing it, so anyone still holding an earlier BitmapImage keeps the old pixels.
    /// </summary>
    abstract class BitmapImg
    {
        protected string path;
        internal BitmapImage Image { get; private set; }

        protected BitmapImg(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Subclasses must set a source and call EndInit inside FinishLoading; the empty base
        /// version leaves the image begun but never ended.
        /// </summary>
        protected void LoadImage()
        {
            Image = new BitmapImage();
            Image.BeginInit();
            Image.CacheOption = BitmapCacheOption.OnLoad;
            FinishLoading();
        }

        protected virtual void FinishLoading()
        { }

        /// <summary>
        /// Freezing after EndInit makes the image read-only and usable from threads other than the
        /// one that created it, which matters because the static cache hands the same instance to
        /// every caller.
        /// </summary>
        protected void EndInit()
        {
            Image.EndInit();
            Image.Freeze();
        }

        /// <summary>
        /// Construction already opens the file to read its dimensions, so a missing or unreadable
        /// file throws before any image is created.
        /// </summary>
        internal static BitmapImgFromFile FromFile(string filePath, DecodeSize decodeSize)
        {
            BitmapImgFromFile result = new BitmapImgFromFile(filePath, decodeSize);
            result.LoadImage();
            return result;
        }

        internal static BitmapImgFromUri FromUri(string uriString)
        {
            BitmapImgFromUri result = new BitmapImgFromUri(uriString);
            result.LoadImage();
            return result;
        }
    } 
    class BitmapImgFromUri: BitmapImg
    {
        internal BitmapImgFromUri(string uriString): base (uriString)
        {
            
        }

        /// <summary>
        /// Here the path field holds the full pack URI built by CachedBitmapImages.FromUri.
        /// </summary>
        protected override void FinishLoading()
        {
            Image.UriSource = new Uri(path);
            EndInit();
        }
    }
    class BitmapImgFromFile: BitmapImg
    {
        private int decodePixelWidth;
        private int decodePixelHeight;
        

        internal BitmapImgFromFile(string filePath, DecodeSize desiredSize): base(filePath)
        {
            SetDecodeSize(desiredSize);
        }

        /// <summary>
        /// Clamps each requested dimension to the file's real size, then fills a zero dimension
        /// from the other to keep the aspect ratio. Example: an 800x600 file asked for (400,0)
        /// gives width 400 and height 400*600/800=300; asked for (1000,0), the width is clamped to
        /// 800 and the height becomes 600. With (0,0) both stay 0, which WPF treats as native size;
        /// two non-zero values are used as clamped.
        /// </summary>
        private void SetDecodeSize(DecodeSize desiredSize)
        {
            Size originalSize = PixelSize(path);
            decodePixelWidth = desiredSize.Width > originalSize.Width ? originalSize.Width : desiredSize.Width;
            decodePixelHeight = desiredSize.Height > originalSize.Height ? originalSize.Height : desiredSize.Height;
            if (decodePixelWidth > 0 && decodePixelHeight==0)
            {
                double scale = (double)originalSize.Height / (double)originalSize.Width;
                // The cast truncates, so 333*0.75=249.75 becomes 249.
                decodePixelHeight = (int)(decodePixelWidth * scale);
            }
            else if(decodePixelHeight > 0 && decodePixelWidth == 0)
            {
                double scale = (double)originalSize.Width / (double)originalSize.Height;
                decodePixelWidth = (int)(decodePixelHeight * scale);
            }
        }

        /// <summary>
        /// Any load error is passed on to the caller.
        /// </summary>
        protected override void FinishLoading()
        {
            try
            {
                Image.DecodePixelWidth = decodePixelWidth;
                Image.DecodePixelHeight = decodePixelHeight;
                // The stream is disposed as soon as this block ends; that works because the OnLoad
                // cache option set in LoadImage makes EndInit read all pixels first.
                using (var fileStream = File.OpenRead(path))
                {
                    Image.StreamSource = fileStream;
                    EndInit();
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Measures the first frame only, so multi-frame files are sized by that frame.
        /// </summary>
        internal static Size PixelSize(string filePath)
        {
            using (var fileStream = File.OpenRead(filePath))
            {
                var decoder = BitmapDecoder.Create(fileStream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.Default);
                int x = decoder.Frames[0].PixelWidth;
                int y = decoder.Frames[0].PixelHeight;
                return new Size(x, y);
            }
        }
        /// <summary>
        /// Reloads with the decode width and height computed when this object was built; they are
        /// not recalculated from the changed file.
        /// </summary>
        internal void Refresh()
        {
            LoadImage();
        }
    }
    /// <summary>
    /// Holds every decoded size of one file together with the file's last-write time, so one change
    /// to the file reloads all sizes at once.
    /// </summary>
    class FileBitmapImgContainer
    {
        private DateTime lastWriteDateTime;
        private string path;
        private ConcurrentDictionary<DecodeSize, BitmapImgFromFile> collection;
        internal FileBitmapImgContainer(string filePath, DateTime lastWriteTime)
        {
            lastWriteDateTime = lastWriteTime;
            path = filePath;
            collection = new ConcurrentDictionary<DecodeSize, BitmapImgFromFile>();
        }

        internal void RefreshIfFileHasChanged(DateTime lastWriteTime)
        {
            // Any difference counts, including an older timestamp such as after a file is restored
            // from a backup.
            if (lastWriteDateTime != lastWriteTime)
            {
                foreach (var item in collection.Values)
                {
                    item.Refresh();
                }
                lastWriteDateTime = lastWriteTime;
            }
        }

        /// <summary>
        /// Each distinct DecodeSize key gets its own decoded image, which is loaded on first
        /// request and reused afterwards.
        /// </summary>
        internal BitmapImage ObtainImage(DecodeSize decodeSize)
        {
            if (!collection.ContainsKey(decodeSize))
            {
                BitmapImgFromFile bitmapImg = BitmapImg.FromFile(path,decodeSize);
                collection.TryAdd(decodeSize, bitmapImg);
            }
            return collection[decodeSize].Image;
        }
    }
    public static class CachedBitmapImages
    {
        private static ConcurrentDictionary<string, FileBitmapImgContainer> fileCollection;
        private static ConcurrentDictionary<string, BitmapImgFromUri> uriCollection;
        static CachedBitmapImages()
        {
            fileCollection = new ConcurrentDictionary<string, FileBitmapImgContainer>();
            uriCollection = new ConcurrentDictionary<string, BitmapImgFromUri>();
        }

        public static BitmapImage FromUri(string projectName, string pngFileName)
        {
            string uriString = string.Format("pack://application:,,,/{0};component/Images/{1}.png",projectName, pngFileName);
            if (!uriCollection.ContainsKey(uriString))
            {
                BitmapImgFromUri bitmapImg = BitmapImg.FromUri(uriString);
                uriCollection.TryAdd(uriString, bitmapImg);
            }
            return uriCollection[uriString].Image;
        }

        /// <summary>
        /// A (0,0) decode size keeps the image's native dimensions, as SetDecodeSize shows.
        /// </summary>
        public static BitmapImage FromFile(string filePath)
        {
            return FromFile(filePath, new DecodeSize(0,0));
        }

        public static BitmapImage FromFile(string filePath, DecodeSize decodeSize)
        {
            // Read on every call so that an edited file is noticed on the next request. Keys are
            // the path strings exactly as given, so two spellings of one file are cached
            // separately.
            DateTime lastWriteTime = File.GetLastWriteTimeUtc(filePath);
            if (!fileCollection.ContainsKey(filePath))
            {
                FileBitmapImgContainer fileBitmapImgContainer = new FileBitmapImgContainer(filePath, lastWriteTime);
                fileCollection.TryAdd(filePath, fileBitmapImgContainer);
            }
            FileBitmapImgContainer fileImgContainer = fileCollection[filePath];
            fileImgContainer.RefreshIfFileHasChanged(lastWriteTime);
            return fileImgContainer.ObtainImage(decodeSize);
        }
    }
}
