/*
 * A Log record extended with the DeviceId that IDevice requires.
 */
using Logs.Enum;

namespace Logs
{
    public class DeviceLog : Log, IDevice
    {
        public long DeviceId { get; set; }

        public DeviceLog() { }
    }
}
