/*
 * Models a Polon 6000 loop element that yields inputs only. Both GenerateIOWithZones overloads
 * return just what the inherited GenerateIWithZones adds for the given zones, and never create
 * outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonEKS6400 : Polon6000LinearElement
    {
        public PolonEKS6400() : base() { }
        public PolonEKS6400(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param,
            Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }

        public PolonEKS6400(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Returns an empty array when the XML element lists no inputs.
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEKS6400 polonEKS6400Object, XmlPolonLineElement element)
        {
            List<AppObject> res = new List<AppObject>();
            if (element.LineElementInputs != null)
            {
                GenerateIWithZones(ref res, zones, polonEKS6400Object, false, element);
            }
            return res.ToArray();
        }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEKS6400 polonEKS6400Object,
            Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus)
        {
            List<AppObject> res = new List<AppObject>();
            // The config and Modbus input lists are paired by index. Inputs are built only when
            // both lists exist with equal counts; otherwise the array is empty.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
            {
                GenerateIWithZones(ref res, zones, polonEKS6400Object, false, config6000Elem, listInputs6000Modbus);
            }
            return res.ToArray();
        }
    }
}
