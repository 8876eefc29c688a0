/*
 * Pairs a text description with a bit number, and both constructors only set these two properties.
 */
namespace Calsavex.NIS.Common
{ 
    public class DamageDescription
    {
        public string Description { get; set; }
        public int Bit { get; set; }

        public DamageDescription()
        { }

        public DamageDescription(string description, int bit)
        {
            Description = description;
            Bit = bit;
        }
    }
}
