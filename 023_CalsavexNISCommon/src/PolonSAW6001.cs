/*
 * Models a Polon 6000 loop element that has outputs only, and narrows the states, log types and
 * fault texts it inherits. GenerateIO turns each configured output into a PolonOutputSAW6001. Its
 * source is either an XML line element or a Config6000Elem paired by index with Modbus entries.
 * The three property overrides are computed on every read from the base values or a fixed table,
 * and they are left out of XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logs;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonSAW6001 : Polon6000LinearElement
    {
        /// <summary>
        /// Parameterless form, so XML serialization can create the object.
        /// </summary>
        public PolonSAW6001() : base() { }

        public PolonSAW6001(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param,
            Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public PolonSAW6001(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        /// <summary>
        /// Takes no zone list, since no inputs are produced. Each output is named "Name/Output N",
        /// with a non-empty description appended, for example "SAW-1/Output 1 Lamp".
        /// </summary>
        public AppObject[] GenerateIO(PolonSAW6001 polonSAW6001Object, XmlPolonLineElement element)
        {
            string name = "";

            List<AppObject> res = new List<AppObject>();
            if (element.LineElementOutputs != null)
                for (int i = 0; i < element.LineElementOutputs.Count; i++)
                {
                    name = polonSAW6001Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + ((XmlPolonOutput)element.LineElementOutputs[i]).LogicalOutputNumber.ToString();
                    if (!string.IsNullOrEmpty(((XmlPolonOutput)element.LineElementOutputs[i]).Description))
                        name += " " + ((XmlPolonOutput)element.LineElementOutputs[i]).Description;
                    res.Add(new PolonOutputSAW6001(name, polonSAW6001Object.Nb, polonSAW6001Object.Id, polonSAW6001Object.LoopNb,
                        PolonIOType.Polon6000Output, ((XmlPolonOutput)element.LineElementOutputs[i])));
                }
            return res.ToArray();
        }

        public AppObject[] GenerateIO(PolonSAW6001 polonSAW6001Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            string name = "";

            List<AppObject> res = new List<AppObject>();
            // Outputs are built only when both lists exist with equal counts, because index i of
            // one pairs with index i of the other. SNameOutputs is read at that same index. An
            // empty entry there means the generated "Name/Output N" label is used.
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int i = 0; i < listOutputs6000Modbus.Count; i++)
                {
                    if (config6000Elem.SNameOutputs[i] == "")
                        name = polonSAW6001Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[i];
                    else
                        name = config6000Elem.SNameOutputs[i];
                    res.Add(new PolonOutputSAW6001(name, polonSAW6001Object.Nb, polonSAW6001Object.Id, polonSAW6001Object.LoopNb,
                        config6000Elem.ListOutputs[i], PolonIOType.Polon6000Output, listOutputs6000Modbus[i]));
                }
            }
            return res.ToArray();
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            // Copies the base states into a new list before removing alarm, so the base sequence
            // is left unchanged. List.Remove drops only the first match and does nothing if alarm
            // is absent.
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
            // Same pattern as the states: the base log types minus A_Menu and A_Reboot, built
            // fresh on each read.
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
            // A new list is built on every read, so a caller that edits it changes nothing for
            // other callers. The codes are 0, 1 and 4 to 7; codes 2 and 3 have no text.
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
