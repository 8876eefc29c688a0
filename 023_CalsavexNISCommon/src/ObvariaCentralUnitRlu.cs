/*
 * Serializable ObvariaCentralUnit subtype that adds no members of its own; both constructors only
 * defer to the base class.
 */
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class ObvariaCentralUnitRlu : ObvariaCentralUnit
    {
        #region CTOR
        public ObvariaCentralUnitRlu()
        {
        }

        /// <summary>
        /// Hands name and jsonCentral straight to the base constructor, with no extra setup.
        /// </summary>
        public ObvariaCentralUnitRlu(string name, ObvariaJSONCentral jsonCentral)
            : base(name, jsonCentral)
        {
        }
        #endregion
    }
}
