/*
 * A Log carrying both OperatorId and DeviceId, so it satisfies IOperator and IDevice.
 */
namespace Logs
{
    public class OperatorDeviceLog : Log, IOperator, IDevice
    {
        public long DeviceId { get; set; }
        public long OperatorId { get; set; }

        public OperatorDeviceLog() { }
    }
}
