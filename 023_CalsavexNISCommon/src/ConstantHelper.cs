using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The log types the ValbeBex doors, inputs and outputs write under their own names.
    /// </summary>
    public static class ConstantHelper
    {
        public const LogType ACCESSDENYEDLOG = LogType.AccessDenied;
        public const LogType DEVICE_CONFIGURATIONCHANGED = LogType.DeviceConfigurationChanged;
    }
}
