/*
 * Serializable ObvariaCentralUnit subtype that adds no members of its own; its constructors only
 * defer to the base class.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class ObvariaCentralUnitFlu : ObvariaCentralUnit
    {
        #region CTOR
        public ObvariaCentralUnitFlu()
        {
        }

        /// <summary>
        /// Passes name and jsonCentral unchanged to the base constructor.
        /// </summary>
        public ObvariaCentralUnitFlu(string name, ObvariaJSONCentral jsonCentral)
            : base(name, jsonCentral)
        {
        }
        #endregion
    }
}
