using System.Collections.Generic;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Służy do przechowywania (wskaźnika do) selekcji kamer/urządzeń w widoku drzewa
    /// </summary>
    public interface IDeviceList
    {
        /// <summary>
        /// Selection kept for the tree view; each call replaces the earlier selection.
        /// </summary>
        ReturnCode SelectCamera(ICamera cam);
        ReturnCode SelectCamera(List<ICamera> cam);
        ReturnCode SelectDevice(IDevice dev);
        ReturnCode SelectDevice(List<IDevice> dev);

        /// <summary>
        /// Returns what is selected now.
        /// </summary>
        List<ICamera> GetSelectedCameres();
        List<IDevice> GetSelectedDevices();
    }
}
