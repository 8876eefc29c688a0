/*
 * Defines another expander type whose body only forwards construction; every property and method
 * it exposes is inherited from VaryaExpander.
 */
using System;
using Obvaria.Interfaces;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaExpanderFLE06 : VaryaExpander, IObvariaElement, INotifyStateAndElement, IObvariaDevice
    {
        /// <summary>
        /// The empty parameterless constructor implicitly runs the base parameterless constructor
        /// and nothing else.
        /// </summary>
        public VaryaExpanderFLE06()
        {

        }
        public VaryaExpanderFLE06(string name, long parentId, VaryaJSONExpander jsonExpander)
            : base(name, parentId, jsonExpander)
        {
        }
    }
}
