using Quasaren.Common.Base.Fisheye;
using Quasaren.Common.Interfaces.Devices;


namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Steers the dewarped view of a fisheye stream; the move methods only work when IsFisheye is
    /// true.
    /// </summary>
    public interface IVideoParams
    {
        /// <summary>
        /// Move istream absolutely, used by CameraFisheye only.
        /// Input parameters are in [-180; 180] range, not degree.
        /// </summary>
        void FisheyeMoveAbsolute(double rotationAngle, double tiltAngle, double zoom);

        /// <summary>
        /// Move istream relatively, used by CameraFisheye only.
        /// Input parameters are in [-180; 180] range, not degree.
        /// </summary>
        void FisheyeMoveRelative(double rotationAngle, double tiltAngle, double zoom);

        /// <summary>
        /// Move istream joystick, used by CameraFisheye only.
        /// Input parameters are in [-1; 1] range.
        /// </summary>
        void FisheyeMoveJoy(double x, double y, double z);

        FisheyeParameters FisheyeParams { get; }
        
        /// <summary>
        /// Current dewarp view; setting it moves the view.
        /// </summary>
        FisheyePosition FisheyePosition { get; set; }

        ICamera Icamera { get; set; }

        bool IsFisheye { get; }        

        /// <summary>
        /// When true, frames skip the video buffer so the picture lags less.
        /// </summary>
        bool IgnoreVideoBuffering { get; set; }
    }
}
