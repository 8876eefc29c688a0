/*
 * Wraps a DeviceFound value for a device-search event; the constructor sets it, and the property
 * lets handlers read or replace it.
 */
namespace Quasaren.Common.Base.Devices
{
    public class DeviceSearchEventArgs
    {
        private DeviceFound deviceInfo;

        public DeviceFound DeviceInfo
        {
            get
            {
                return deviceInfo;
            }

            set
            {
                deviceInfo = value;
            }
        }

        public DeviceSearchEventArgs(DeviceFound deviceInfo)
        {
            this.deviceInfo = deviceInfo;
        }
    }
}
