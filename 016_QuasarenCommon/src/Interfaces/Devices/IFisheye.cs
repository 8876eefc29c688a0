using Quasaren.Common.Base.Fisheye;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Dewarp settings of a fisheye camera and the control that moves its view.
    /// </summary>
    public interface IFisheye
    {
        /// <summary>
        /// IStream parameters
        /// </summary>
        FisheyeParameters Params { get; set; }

        /// <summary>
        /// Extension to be able to move istream
        /// </summary>
        IVideoParams VideoControl { get; set; }

        /// <summary>
        /// Don’t call FisheyeInitDewarping() and FisheyeSetProjection() every refresh
        /// for FE projections, but only once.
        /// </summary>
        bool IsFisheyeConfigurationEnabled { get; set; }

        /// <summary>
        /// Sets the fisheye parameters back to their defaults.
        /// </summary>
        void SetDefaultFisheyeParams();
    }
}
