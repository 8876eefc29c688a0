/*
 * Add gives each image a time-based name, writes the base64 image to ImagePath as a .jpg on a
 * background task, and returns the name to the caller. It also stores an event record in a small
 * fixed-size queue and raises EventOccurred. After each save, and no more than about once a
 * minute, images older than the configured storage time are deleted, and each deletion raises
 * ImageDelated. Because file ages are read back from the file names, the naming format and the
 * expiry check must stay in step. UpdateSettings must run before the first save, because the
 * cleanup reads settings.
 */
using Seldelor.Utilities.Collections.Concurrent;
using Seldelor.Utilities.Date;
using Quasaren.Common.VssCommon.VideoEvents.Data;
using Quasaren.CalviMex.CommonInterfaces;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Quasaren.CalviMex.Modules
{
    public class EventImagesModule : IEventImagesModule
    {
        #region  Fields

        /// <summary>
        /// This format both names new files and parses old ones in DeleteExpiredImage; if it
        /// changes, older files no longer parse, get skipped by the catch and are never deleted.
        /// </summary>
        private static string formatStrings = "yy_MM_dd_HHmm_ssfff";
        /// <summary>
        /// Created with a capacity of 5; VideoDetectionEvent returns a snapshot of whatever it
        /// holds.
        /// </summary>
        private FixedSizedConcurrentQueue<VideoDetectionEventArgs> videoDetectionEventQueue =
            new FixedSizedConcurrentQueue<VideoDetectionEventArgs>(5);
        /// <summary>
        /// It starts at DateTime.MinValue, so the first save always runs the cleanup; later saves
        /// run it only once a minute has passed since the last run.
        /// </summary>
        private DateTime stamp;
        #endregion

        #region Properties

        private static readonly object identifierLock = new object();
        private static DateTime lastIdentifierTime;

        /// <summary>
        /// Millisecond resolution only; a call in an already used millisecond is moved to the next
        /// free millisecond so each name stays distinct.
        /// </summary>
        private static string GetUniqueImageIdentifier
        {
            get
            {
                lock (identifierLock)
                {
                    DateTime now = DateTime.Now;
                    // Ticks are cut down to whole milliseconds so the comparison works at the same
                    // resolution as the name; otherwise two calls in one millisecond would compare
                    // as different yet format to the same name.
                    now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, now.Kind);
                    // For example, if two calls fall in the same millisecond, the second one gets
                    // that time plus 1 ms.
                    if (now <= lastIdentifierTime)
                        now = lastIdentifierTime.AddMilliseconds(1);
                    lastIdentifierTime = now;
                    return now.ToString(formatStrings);
                }
            }
        }

        public string Name { get => "Image Event Module"; set => throw new NotSupportedException(); }

        private EventModuleSettings settings { get; set; }

        public void UpdateSettings(EventModuleSettings settings)
        {
            this.settings = settings;
        }
        public string ImagePath { get; set; }
        #endregion


        #region IEventImagesModule Members

        public event EventHandler<VideoDetectionEventArgs> EventOccurred;
        public event EventHandler<DelatedImageEventArgs> ImageDelated;

        public string Add(string data, string image, FaceTemperatureRanges ranges)
        {
            string id = GetUniqueImageIdentifier;
            // The id has no extension; SaveImage adds ".jpg" to the path.
            string fullPath = Path.Combine(this.ImagePath, id);
            // The write runs without being awaited, so Add returns and raises the event before the
            // file exists.
            Task.Run(() => SaveImage(fullPath, image));
            RaiseEventOccurred(data, image, ranges, DateTime.Now);
            return id;
        }

        private void SaveImage(string path, string image)
        {
            FileManager.ImageFileManger.Save(path + ".jpg", image);
            if(stamp.AddMinutes(1) < DateTime.Now)
            {
                stamp = DateTime.Now;
                DeleteExpiredImage();
            }
        }

        public bool DeleteExpiredImage()
        {
            // For example, with StorageTimeInDay = 7 the cutoff is seven days before now, trimmed
            // to the minute at the comparison below.
            DateTime expiredTime = DateTime.Now.AddDays( -settings.StorageTimeInDay);
            bool deleted = false;

            try
            {
                string[] files = Directory.GetFiles(this.ImagePath, "*.jpg");
                foreach (string path in files)
                {
                    try
                    {
                        string fileName = Path.GetFileNameWithoutExtension(path);
                        // A name that does not match the format throws here, and the inner catch
                        // skips only that file.
                        DateTime dateTime = DateTime.ParseExact(fileName, formatStrings, CultureInfo.InvariantCulture);
                        if (dateTime < expiredTime.TrimToMinute())
                        {
                            File.Delete(path);
                            deleted = true;
                            // Handlers receive the image's day and its name without the extension.
                            RaiseImageDelated(dateTime.TrimToDay(), fileName);
                        }
                        else
                            continue;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return deleted;
        }

        public VideoDetectionEventArgs[] VideoDetectionEvent
        {
            get
            {
                return videoDetectionEventQueue.ToArray();
            }
        }

        #endregion

        private void RaiseEventOccurred(string message, string image, FaceTemperatureRanges ranges, DateTime timeStamp)
        {
            var eventArg = new VideoDetectionEventArgs
            {
                Message = message,
                Image = image,
                Ranges = ranges,
                TimeStamp = timeStamp
            };
            // The record is queued before handlers run, so a handler that reads
            // VideoDetectionEvent already sees it.
            videoDetectionEventQueue.Enqueue(eventArg);
            EventOccurred?.Invoke(this, eventArg);
        }

        private void RaiseImageDelated(DateTime dBStamp, string name)
        {
            var eventArg = new DelatedImageEventArgs
            {
                DBStamp = dBStamp,
                Image = name
            };
            ImageDelated?.Invoke(this, eventArg);
        }
    }
}
