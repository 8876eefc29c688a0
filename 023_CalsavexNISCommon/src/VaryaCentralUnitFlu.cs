
/*
 * Serializable VaryaCentralUnit subclass that adds no members; its constructors only pass through
 * to the base.
 */
namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class VaryaCentralUnitFlu : VaryaCentralUnit
    {
        public VaryaCentralUnitFlu()
        { }
        public VaryaCentralUnitFlu(string name, VaryaJSONCentral jsonCentral) : base(name, jsonCentral)
        { }

    }
}
