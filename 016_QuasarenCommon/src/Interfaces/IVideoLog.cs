using System;
using System.Collections.Generic;

using System.Windows.Forms;

using Quasaren.Common.Base;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Wrapper for the video window; check IsInitialized and IsWindowDisposed before use.
    /// </summary>
    public interface IVideoLog : IInit, ISelectedElement //chwilowo ma byæ opakowanie do formy VideoForm
    {
        /// <summary>Sets camera in playback mode
        /// <remarks>Need implementation</remarks>
        /// </summary>
        void SetPlaybackIcamera(Quasaren.Common.Interfaces.Devices.ICamera iCamera, DateTime stamp, bool localPlayback);
        /// <summary>
        /// Shows the given cameras; the second form picks live or playback.
        /// </summary>
        void SetICamera(List<Quasaren.Common.Interfaces.Devices.ICamera> iCamera);
        void SetICamera(List<Quasaren.Common.Interfaces.Devices.ICamera> iCamera, bool playback);
        bool IsWindowDisposed { get; }
        /// <summary>
        /// Places the window inside the given panel.
        /// </summary>
        void ShowWindow(Panel panel);
        bool IsInitialized { get; }        
    }
}
