/*
 * Provides the FLE08 expander as a thin subclass with two constructors and no fields, so inherited
 * members fulfill the listed interfaces.
 */
using System;
using Obvaria.Interfaces;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaExpanderFLE08 : VaryaExpander, IObvariaElement, INotifyStateAndElement, IObvariaDevice
    {
		/// <summary>
		/// Lets the type be created without arguments; only the base parameterless constructor then
		/// runs.
		/// </summary>
		public VaryaExpanderFLE08()
        {

        }
        public VaryaExpanderFLE08(string name, long parentId, VaryaJSONExpander jsonExpander)
            : base(name, parentId, jsonExpander)
        {
        }
    }
}
