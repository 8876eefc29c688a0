using System;
using VSS.Common.ServiceStatus;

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
        /// Array-typed property exposing detection events alongside the EventOccurred notification.
        /// </summary>
        VideoDetectionEventArgs[] VideoDetectionEvent { get; }
        event EventHandler<VideoDetectionEventArgs> EventOccurred;
        event EventHandler<DelatedImageEventArgs> ImageDelated;
    }
}
