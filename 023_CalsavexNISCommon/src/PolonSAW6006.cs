/*
 * Models another output-only Polon 6000 loop element with the same narrowing of inherited states,
 * log types and fault texts. Each configured output becomes a PolonOutputSAW6006. The output comes
 * either from an XML line element or from a Config6000Elem whose output lists are paired with
 * Modbus entries by position. The overriding properties rebuild their lists on each read and are
 * excluded from XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logs;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonSAW6006 : Polon6000LinearElement
    {
        /// <summary>
        /// No-argument constructor, needed when XML serialization creates the object.
        /// </summary>
        public PolonSAW6006() : base() { }

        public PolonSAW6006(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param,
            Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public PolonSAW6006(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Produces outputs only, so no zone list is involved. A null output list gives an empty
        /// array. Each name is "Name/Output N" plus the description when it has text, for example
        /// "SAW-2/Output 4 Door".
        /// </summary>
        public AppObject[] GenerateIO(PolonSAW6006 polonSAW6006Object, XmlPolonLineElement element)
        {
            string name = "";

            List<AppObject> res = new List<AppObject>();
            if (element.LineElementOutputs != null)
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    name = polonSAW6006Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + ((XmlPolonOutput)element.LineElementOutputs[i]).LogicalOutputNumber.ToString();
                    if (!string.IsNullOrEmpty(((XmlPolonOutput)element.LineElementOutputs[i]).Description))
                        name += " " + ((XmlPolonOutput)element.LineElementOutputs[i]).Description;
                    res.Add(new PolonOutputSAW6006(name, polonSAW6006Object.Nb, polonSAW6006Object.Id, polonSAW6006Object.LoopNb,
                        PolonIOType.Polon6000Output, ((XmlPolonOutput)element.LineElementOutputs[i])));
                }
            return res.ToArray();
        }

        public AppObject[] GenerateIO(PolonSAW6006 polonSAW6006Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            string name = "";

            List<AppObject> res = new List<AppObject>();
            // Nothing is built unless ListOutputs and the Modbus list both exist and match in
            // length, since they are walked with one shared index. SNameOutputs is indexed the
            // same way. An empty custom name there falls back to the generated label, and any
            // other text is taken as the full name.
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int i = 0; i < listOutputs6000Modbus.Count; i++)
                {
                    if (config6000Elem.SNameOutputs[i] == "")
                        name = polonSAW6006Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[i];
                    else
                        name = config6000Elem.SNameOutputs[i];
                    res.Add(new PolonOutputSAW6006(name, polonSAW6006Object.Nb, polonSAW6006Object.Id, polonSAW6006Object.LoopNb,
                        config6000Elem.ListOutputs[i], PolonIOType.Polon6000Output, listOutputs6000Modbus[i]));
                }
            }
            return res.ToArray();
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            // Starts from a copy of the base states and removes alarm from that copy only. Remove
            // affects just the first matching entry and does nothing if none is present.
            get
            {
                List<State> result = new List<State>();
                result.AddRange(base.PossibleStates);
                result.Remove(State.alarm);
                return result;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            // The base log types without A_Menu and A_Reboot, in a list built for this read.
            get
            {
                var result = new List<Logs.Enum.LogType>();
                result.AddRange(base.PossibleLogTypes);
                result.Remove(Logs.Enum.LogType.A_Menu);
                result.Remove(Logs.Enum.LogType.A_Reboot);
                return result;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            // Returns a fresh list each time, so editing it affects no other caller. The table has
            // codes 0, 1 and 4 to 7; codes 2 and 3 have no entry.
            get
            {
                return new List<DamageDescription>(new List<DamageDescription>(new[]
                {
                    new DamageDescription ("Device doesn't answer", 0),
                    new DamageDescription ("Fault of battery", 1),
                    new DamageDescription ("Fault of power supply", 4),
                    new DamageDescription ("Fault of EEPROM", 5),
                    new DamageDescription ("Fault of insulator", 6),
                    new DamageDescription ("Fault of device", 7)
                }));
            }
        }
    }
}
