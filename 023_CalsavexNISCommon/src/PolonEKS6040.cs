/*
 * Produces only input application objects for one Polon 6000 line element, with no outputs and no
 * overridden state sets. Both GenerateIOWithZones overloads hand the zone list and a new list,
 * passed by ref, to the inherited GenerateIWithZones. They then return that list as an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonEKS6040 : Polon6000LinearElement
    {
        /// <summary>
        /// Empty constructor for serlization
        /// </summary>
        public PolonEKS6040()
        {
        }

        public PolonEKS6040(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param,config6000ElemModbus)
        {
        }

        public PolonEKS6040(long parentId, XmlPolonLineElement param): base(parentId, param) { }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEKS6040 polonEKS6040Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus)
        {
            List<AppObject> listAO = new List<AppObject>();
            // If either list is missing, or the configured inputs and Modbus entries differ in
            // count, the helper is not called and the array is empty.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
            {
                GenerateIWithZones(ref listAO, zones, polonEKS6040Object , false ,  config6000Elem, listInputs6000Modbus);
            }
            return listAO.ToArray();
        }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEKS6040 polonEKS6040Object, XmlPolonLineElement element)
        {
            List<AppObject> listAO = new List<AppObject>();
            // Without XML inputs nothing is generated, and an empty array is returned.
            if (element.LineElementInputs != null)
            {
                GenerateIWithZones(ref listAO, zones, polonEKS6040Object , false, element);
            }
            return listAO.ToArray();
        }
    }
}
