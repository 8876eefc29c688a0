/*
 * Holds one text description of a device damage, set through either constructor.
 */
namespace Calsavex.NIS.Common.Essential.Integrations
{
    public class DevicedDamages
    {
        public string Description { get; set; }
        public DevicedDamages() { }
        public DevicedDamages(string description)
        {
            Description = description;
        }
    }
}
