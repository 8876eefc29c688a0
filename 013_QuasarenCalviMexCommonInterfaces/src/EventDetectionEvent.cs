/*
 * Argument types for IEventImagesModule's events: EventOccurred sends time, message, image and
 * temperature ranges; ImageDelated sends a database stamp and image.
 */
namespace Quasaren.CalviMex.CommonInterfaces

{
    using System;
    using VSS.Common.ServiceStatus;
    using Quasaren.Common.VssCommon.VideoEvents.Data;

    public class VideoDetectionEventArgs : EventArgs 
    {
        public DateTime TimeStamp{get;set;}
        public String Message{get;set;}
        public String Image{get;set;}
        public FaceTemperatureRanges Ranges{get;set;}
    }

    public class DelatedImageEventArgs : EventArgs
    {
        public DateTime DBStamp { get; set; }
        /// <summary>
        /// Image is a plain string, like the image parameter of IEventImagesModule.Add.
        /// </summary>
        public String Image { get; set; }
    }
}
