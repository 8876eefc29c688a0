/*
 * Partition record: number and name plus a flag marking it active.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class PartitionConfiguration : DscConfiguration
    {
        public bool IsActive { get; set; }
    }
}
