/*
 * A Log pairing a PersonId with a DeviceId for IPersonnel and IDevice.
 */
using Logs.Enum;

namespace Logs
{
    public class PersonnelDeviceLog : Log, IPersonnel, IDevice
    {
        public long DeviceId { get; set; }
        public long PersonId { get; set; }

        public PersonnelDeviceLog() { }
    }
}
