using Quasaren.Common.Base.Devices;
using System;

namespace Quasaren.Common.Interfaces.Devices
{    
    /// <summary>
    /// Obsługa DllSearchDevice - ViewerLib, wyszukiwanie urządzeń w sieci LAN, dodać możliwość konfiguracji urządzenia
    /// </summary>
    public interface IDeviceSearch
    {
        /// <summary>
        /// Starts the search; found devices come through DeviceFound and changes through
        /// DeviceUpdateInfo.
        /// </summary>
        bool Start();
        /// <summary>
        /// Stops or restarts the scan.
        /// </summary>
        void Stop();
        void Refresh();
        /// <summary>
        /// Raised once for each new device found.
        /// </summary>
        event DeviceSearchEventHandler DeviceFound;
        event DeviceSearchEventHandler DeviceUpdateInfo;

        /// <summary>
        /// Ile znalezionych urządzeń
        /// </summary>
        int FoundCount { get; }

        /// <summary>
        /// Ile do przskanowania
        /// </summary>
        int ScanedCount { get; }

        /// <summary>
        /// Sprawdza czy skonczyło się wyszukiwanie
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Na razie tak, doklejone do GlobalVendor do bootstripa
        /// </summary>
        String DeviceSeriesInfo { get; }
    }
}
