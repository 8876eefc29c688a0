/*
 * Holds a partition's number and whether it is armed, both freely settable.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class DscNeoPartitionInfo
    {
        public DscNeoPartitionInfo()
        { }

        public int Number { get; set; }

        public bool isArmed { get; set; }
    }
}
