using System.Collections.Generic;
using System.Windows.Forms;

using Quasaren.Common.Base;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Interfaces.Devices;


namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Interface for VideoForm functions
    /// </summary>
    public interface IVideoForm
    {
        /// <summary>
        /// Set all cameras in video form to playback mode
        /// </summary>
        void SetAllCamerasAsPlayback();

        /// <summary>
        /// Set all cameras in video form to live viewing mode
        /// </summary>
        void SetAllCamerasAsLive();

        /// <summary>
        /// Save configuration after change by the user
        /// </summary>
        bool SaveConfiguration();

        /// <summary>
        /// Return all cameras in the video form
        /// </summary>
        List<ICamera> GetICameras();

        /// <summary>
        /// Set cameras in the video form see
        /// </summary>
        void SetICamera(List<ICamera> iCamera);


        /// <summary>
        /// Windows Forms control that hosts the video grid.
        /// </summary>
        Control VideoControl { get; }

        /// <summary>
        /// Lays the given cameras out in a split view; the 2x2 variant sets up the button for four
        /// tiles.
        /// </summary>
        void Set2x2DivisionButton(List<ICamera> icameraList);
        void SetDivision(List<ICamera> icameraList);

        /// <summary>
        /// Checks whether camera is watched by user
        /// </summary>
        bool IsCameraWatched(ICamera cameraToCheck);
    }
}
