using System;
using System.Collections.Generic;
using Quasaren.Common.Enums;
using Quasaren.Common.Base.Events.Device;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Interface for ICamera-derived objects playing media file as a video source.
    /// </summary>
    public interface IFilePlayerChannel : ICamera, IChannel, IQuasarenObject, IInit, IPlayable
    {
        /// <summary>
        /// Returns true if seek playback operation is running.
        /// </summary>
        bool IsSeeking { get; }

        /// <summary>
        /// Source file (media container) path.
        /// </summary>
        string Filename { get; set; }

        /// <summary>
        /// [0;1] range (0= start, 1= end)
        /// </summary>
        long CurrentPosition { get; set; }

        /// <summary>
        /// Length in the same units as CurrentPosition.
        /// </summary>
        long Duration { get; set; }

        /// <summary>
        /// Length as a time span.
        /// </summary>
        TimeSpan TimeDuration { get; }

        /// <summary>
        /// TimeStart is the time of the file's start; TimePosition is the current position as a
        /// time.
        /// </summary>
        DateTime TimeStart { get; }
        DateTime TimePosition { get; set; }

        /// <summary>
        /// Lists all acceptable file extension.
        /// </summary>
        List<string> AcceptedFilesExtension { get;}

        /// <summary>
        /// Returns Device which is this channel belongs to.
        /// </summary>
        new IFilePlayerDevice Device { get; }

        /// <summary>
        /// Raised when the position moves, for example after a seek.
        /// </summary>
        event CameraEventHandler PositionChanged;

        /// <summary>
        /// Seeks by position; IsSeeking stays true while it runs.
        /// </summary>
        void ChangePosition(long position);

        /// <summary>
        /// Seeks to a moment in time.
        /// </summary>
        void ChangePosition(DateTime time);
    }

    /// <summary>
    /// Creates new <see cref="IFilePlayerChannel"/> objects.
    /// 
    /// </summary>
    public interface IFilePlayerDevice : IDevice, IQuasarenObject, IInit, IDIOControl, Quasaren.Common.Interfaces.WatchDog.IWatchDogElement, IDeviceVideo
    {
        /// <summary>
        /// Adds Channel object to Device
        /// </summary>
        /// <param name="chn"></param>
        /// <returns></returns>
        ReturnCode AddFileChannel(IFilePlayerChannel chn);

        /// <summary>
        /// Opens new channels e.g. Camera(s).
        /// Usually this list contains only one element, but e.g. if
        /// folder is specified it could contain more objects.
        /// </summary>
        /// <returns></returns>
        List<IFilePlayerChannel> OpenNewChannels();

        /// <summary>
        /// Removes Channel object from this Device
        /// </summary>
        /// <param name="chn"></param>
        /// <returns></returns>
        ReturnCode RemoveFileChannel(IFilePlayerChannel chn);


        /// <summary>
        /// Creates new video channel (Camera)
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        IFilePlayerChannel CreateNewChannel(string file);

        /// <summary>
        /// Checks that the file exists before a channel is made for it.
        /// </summary>
        bool CheckFileExist(string filename);
    }
}
