/*
 * User record: raw access code, code attribute and partition assignment bytes, plus code and
 * proximity-tag flags.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class UserConfiguration : DscConfiguration
    {
        public byte[] AccessCode { get; set; }
        public byte[] AccessCodeAttributes { get; set; }
        public byte[] PartitionAssignments { get; set; }
        public bool IsCodeAssigned { get; set; }
        public bool IsProximityTag { get; set; }
    }
}
