/*
 * Models one kind of Polon 6000 loop element and builds the input and output objects that belong
 * to it. Both GenerateIOWithZones overloads fill one list and return it as an array. Inputs come
 * first and are added by the inherited GenerateIWithZones, which is given the zone list. Each
 * configured output then becomes a PolonOutputEKS_6000. One overload reads an XML line element;
 * the other pairs a Config6000Elem with Modbus entries by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonEKS6222P : Polon6000LinearElement
    {
        /// <summary>
        /// Keeps the type creatable without arguments, which XML serialization needs.
        /// </summary>
        public PolonEKS6222P() : base() { }

        public PolonEKS6222P(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param,
            Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }

        public PolonEKS6222P(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Output names have the form "Name/Output N", with the description added when it has text.
        /// With Name "EKS-1", the dictionary text "Output", LogicalOutputNumber 2 and description
        /// "Siren", the name is "EKS-1/Output 2 Siren".
        /// </summary>
        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEKS6222P polonEKS6202Object, XmlPolonLineElement element)
        {
            string name = "";

            List<AppObject> res = new List<AppObject>();
            if (element.LineElementInputs != null)
            {
                GenerateIWithZones(ref res, zones, polonEKS6202Object, false, element);
            }
            if (element.LineElementOutputs != null)
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    name = polonEKS6202Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + ((XmlPolonOutput)element.LineElementOutputs[i]).LogicalOutputNumber.ToString();
                    if (!string.IsNullOrEmpty(((XmlPolonOutput)element.LineElementOutputs[i]).Description))
                        name += " " + ((XmlPolonOutput)element.LineElementOutputs[i]).Description;
                    res.Add(new PolonOutputEKS_6000(name, polonEKS6202Object.Nb, polonEKS6202Object.Id, polonEKS6202Object.LoopNb,
                        PolonIOType.Polon6000Output, ((XmlPolonOutput)element.LineElementOutputs[i])));
                }
            return res.ToArray();
        }

        public AppObject[] GenerateIOWithZones(List<AppObject> zones, PolonEKS6222P polonEKS6202Object,
            Config6000Elem config6000Elem, List<Config6000ElemModbus> listInputs6000Modbus, List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            string name = "";

            List<AppObject> res = new List<AppObject>();
            // Entry i of the config list is paired with entry i of the Modbus list. Inputs and
            // outputs are therefore each built only when both of their lists exist and have the
            // same length; otherwise that half is skipped without notice.
            if (config6000Elem.ListInputs != null && listInputs6000Modbus != null && config6000Elem.ListInputs.Count == listInputs6000Modbus.Count)
            {
                GenerateIWithZones(ref res, zones, polonEKS6202Object, false, config6000Elem, listInputs6000Modbus);
            }
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int i = 0; i < listOutputs6000Modbus.Count; i++)
                {
                    // SNameOutputs is read at the same index, so it needs an entry for every
                    // output. An empty entry falls back to the generated label; any other text
                    // becomes the whole name, without the element prefix.
                    if (config6000Elem.SNameOutputs[i] == "")
                        name = polonEKS6202Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[i];
                    else
                        name = config6000Elem.SNameOutputs[i];
                    res.Add(new PolonOutputEKS_6000(name, polonEKS6202Object.Nb, polonEKS6202Object.Id, polonEKS6202Object.LoopNb, config6000Elem.ListOutputs[i],
                        PolonIOType.Polon6000Output, listOutputs6000Modbus[i]));
                }
            }
            return res.ToArray();
        }
    }
}
