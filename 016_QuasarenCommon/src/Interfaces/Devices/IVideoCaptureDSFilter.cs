using System;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Interfejs udostępniający informacje o sterownikach urządzeń
    /// Służy do podłączania i konfigurowania urządzeń pod rejestratorem QUASAREN
    /// tylko dla QuasarenCapture DS
    /// </summary>
    public interface IVideoCaptureDSFilter
    {
        /// <summary>
        /// CLSID filtra DirectShow zwracającego dane do QuasarenCapture
        /// </summary>
        Guid CaptureFilterCLSID { get; }

        /// <summary>
        /// Nazwa urządzenia
        /// </summary>
        string FriendlyName { get; }
    }
}
