/*
 * Turns one Polon 6000 line element into output application objects, one Sirena-typed
 * PolonOutputEKS_6000 per configured output, and narrows the state and log type sets it inherits.
 * The two GenerateIO overloads differ only in where outputs come from. One reads them from an XML
 * line element. The other pairs configured output numbers with Modbus settings by index. Neither
 * keeps state between calls, and each returns a new array, which is empty when no output
 * qualifies.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Translation;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonEKS6004 : Polon6000LinearElement
    {
        /// <summary>
        /// Empty constructor for serlization
        /// </summary>
        public PolonEKS6004()
        {
        }

        public PolonEKS6004(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus)
        {
        }

        public PolonEKS6004(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Returns possible States
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> possibleSubStates = new List<State>();
                // Starts from a copy of the inherited states so that only alarm is taken out.
                // List.Remove drops just the first alarm and leaves the list unchanged if none is
                // present.
                possibleSubStates.AddRange(base.PossibleStates);
                possibleSubStates.Remove(State.alarm);
                return possibleSubStates;
            }
        }

        /// <summary>
        /// Returns possible LogTypes
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> possibleSubStates = new List<LogType>();
                possibleSubStates.AddRange(base.PossibleLogTypes);
                // Output open and short circuit are removed from a copy of the inherited log
                // types, so the base collection itself is not altered.
                possibleSubStates.Remove(LogType.outputopen);
                possibleSubStates.Remove(LogType.outputshortcircuit);
                return possibleSubStates;
            }
        }

        public AppObject[] GenerateIO(PolonEKS6004 polonEKS6004Object, XmlPolonLineElement element)
        {
            string sName = "";
            List<AppObject> listAO = new List<AppObject>();
            if (element.LineElementOutputs != null)
            {
                for (int k = 0; k < element.LineElementOutputs.Count; k++)
                {
                    // The name joins the element name, the translated word for Output and the
                    // logical number. For element E1, output 2 and description Hall this gives
                    // E1/Output 2 Hall, with Output taken from the translation dictionary. No
                    // trailing text is added when the description is null or empty.
                    sName = polonEKS6004Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + ((XmlPolonOutput)element.LineElementOutputs[k]).LogicalOutputNumber.ToString();
                    if (!string.IsNullOrEmpty(((XmlPolonOutput)element.LineElementOutputs[k]).Description))
                    {
                        sName += " " + ((XmlPolonOutput)element.LineElementOutputs[k]).Description;
                    }
                    listAO.Add(new PolonOutputEKS_6000(sName, polonEKS6004Object.Nb, polonEKS6004Object.Id, polonEKS6004Object.LoopNb, PolonIOType.Sirena, (XmlPolonOutput)element.LineElementOutputs[k]));
                }
            }
            return listAO.ToArray();
        }

        public AppObject[] GenerateIO(PolonEKS6004 polonEKS6004Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            string sName = "";
            List<AppObject> listAO = new List<AppObject>();
            // Outputs are built only when both lists exist and have equal length, because the k-th
            // configured output number is paired with the k-th Modbus entry. Any mismatch yields
            // an empty array. SNameOutputs needs an entry for every index.
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int k = 0; k < listOutputs6000Modbus.Count; k++)
                {
                    // An empty configured name falls back to the generated Name/Output n form. Any
                    // other value replaces the whole name, with no element prefix.
                    if (config6000Elem.SNameOutputs[k] == "")
                    {
                        sName = polonEKS6004Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[k].ToString();
                    }
                    else
                    {
                        sName = config6000Elem.SNameOutputs[k];
                    }
                    listAO.Add(new PolonOutputEKS_6000(sName,
                        polonEKS6004Object.Nb, polonEKS6004Object.Id, polonEKS6004Object.LoopNb, config6000Elem.ListOutputs[k], PolonIOType.Sirena, listOutputs6000Modbus[k]));
                }
            }
            return listAO.ToArray();
        }
    }
}
