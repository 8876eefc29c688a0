/*
 * Extends the device contract with a camera list, a lookup that returns an index for a camera, and
 * video-on-demand settings.
 */
using System.Collections.Generic;
using Quasaren.Common.Enums;
using Quasaren.Common.Structs;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Base.Events.Device;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Dodaje do IDevice video channels
    /// </summary>
    public interface IDeviceVideo : IDevice, IQuasarenObject, IInit, IDIOControl, Quasaren.Common.Interfaces.WatchDog.IWatchDogElement
    {
        List<ICamera> Cameras { get; }
        int GetCameraIndex(ICamera cam);

        // Video on demand
        bool VideoOnDemand { get; set; }
        /// <summary>
        /// A read-only support flag, kept separate from the settable VideoOnDemand switch.
        /// </summary>
        bool IsVODsupported { get; }
    }
}
