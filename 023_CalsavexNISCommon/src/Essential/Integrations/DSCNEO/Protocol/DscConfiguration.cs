/*
 * Numeric identifier and display name, the shared base of zone, partition and user records.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class DscConfiguration
    {
        public int Number { get; set; }
        public string Name { get; set; }
    }
}
