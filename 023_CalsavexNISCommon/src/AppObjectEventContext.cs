/*
 * Context for a device log event. Id holds the device id, Value holds the DeviceLog, and Device
 * holds the AppObject, which AppObjectEventCondition inspects for its Polon, BellarelDevice and
 * Galaxy rules.
 */
using Logs;

namespace Calsavex.NIS.Common
{
    public class AppObjectEventContext : TriggerContext<DeviceLog>
    {
        private readonly AppObject _device;

        public AppObjectEventContext(object source, long deviceId, DeviceLog log, AppObject device)
            : base(source, deviceId, log)
        {
            _device = device;
        }
        public long DeviceId
        {
            get { return Id; }
        }
        public DeviceLog Log
        {
            get { return Value; }
        }

        public AppObject Device
        {
            get { return _device; }
        }
    }
}
