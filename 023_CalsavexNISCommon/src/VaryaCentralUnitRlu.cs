
/*
 * Serializable VaryaCentralUnit subclass with no members of its own; both constructors defer
 * entirely to the base.
 */
namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class VaryaCentralUnitRlu : VaryaCentralUnit
    {
        public VaryaCentralUnitRlu()
        { }
        public VaryaCentralUnitRlu(string name, VaryaJSONCentral jsonCentral) : base(name, jsonCentral)
        { }
         
    }
}
