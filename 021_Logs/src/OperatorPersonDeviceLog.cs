/*
 * A Log combining operator, person and device ids, so it satisfies IOperator, IDevice and
 * IPersonnel.
 */
namespace Logs
{
    public class OperatorPersonDeviceLog : Log, IOperator, IDevice, IPersonnel
    {
        public long DeviceId { get; set; }
        public long OperatorId { get; set; }
        public long PersonId { get; set; }
        public OperatorPersonDeviceLog() { }
    }
}
