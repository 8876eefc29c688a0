using System;
using VSS.Common.ServiceStatus;
using Quasaren.Common.VssCommon.VideoEvents.Data;

namespace Quasaren.CalviMex.CommonInterfaces
{
    /// <summary>
    /// UpdateSettings takes the EventModuleSettings subtype, so modules receive StorageTimeInDay
    /// with the base settings.
    /// </summary>
    public interface IEventImagesModule
    {
        string Name { get; set; }
        string ImagePath { get; set; }

        void UpdateSettings(EventModuleSettings settings);

        /// <summary>
        /// Stores an event's image and returns the name it is kept under.
        /// </summary>
        string Add(string data, string image, FaceTemperatureRanges ranges);

        /// <summary>
        /// Array-typed property exposing detection events alongside the EventOccurred notification.
        /// </summary>
        VideoDetectionEventArgs[] VideoDetectionEvent { get; }
        event EventHandler<VideoDetectionEventArgs> EventOccurred;
        event EventHandler<DelatedImageEventArgs> ImageDelated;
    }
}
