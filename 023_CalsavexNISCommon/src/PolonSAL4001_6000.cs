/*
 * Produces Sirena-typed PolonOutputSAL4001_6000 objects for one Polon 6000 line element and
 * narrows what the element reports. The alarm state and two output log types are removed from the
 * inherited sets, and a fixed list of fault descriptions is supplied. The two GenerateIO overloads
 * differ in source. One reads outputs from an XML line element; the other pairs configured output
 * numbers with Modbus settings by index. No input objects are generated.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Translation;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonSAL4001_6000 : Polon6000LinearElement
    {
        /// <summary>
        /// Empty constructor for serlization
        /// </summary>
        public PolonSAL4001_6000()
        {
        }

        public PolonSAL4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus)
        {
        }

        public PolonSAL4001_6000(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        public AppObject[] GenerateIO(PolonSAL4001_6000 polonSAL4001_6000Object, XmlPolonLineElement element)
        {
            List<AppObject> listAO = new List<AppObject>();
            if (element.LineElementOutputs != null)
            {
                for (int k = 0; k < element.LineElementOutputs.Count; k++)
                {
                    // Unlike the EKS elements, a non-empty description replaces the generated name
                    // entirely. Output 2 described as Hall is named just Hall, while without a
                    // description it stays Name/Output 2.
                    string sName = polonSAL4001_6000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + ((XmlPolonOutput)element.LineElementOutputs[k]).LogicalOutputNumber.ToString();
                    if (!string.IsNullOrEmpty(((XmlPolonOutput)element.LineElementOutputs[k]).Description))
                    {
                        sName = ((XmlPolonOutput)element.LineElementOutputs[k]).Description;
                    }
                    listAO.Add(new PolonOutputSAL4001_6000(sName, polonSAL4001_6000Object.Nb, polonSAL4001_6000Object.Id, polonSAL4001_6000Object.LoopNb, PolonIOType.Sirena, (XmlPolonOutput)element.LineElementOutputs[k]));
                }
            }
            return listAO.ToArray();
        }

        public AppObject[] GenerateIO(PolonSAL4001_6000 polonSAL4001_6000Object, Config6000Elem config6000Elem, List<Config6000ElemModbus> listOutputs6000Modbus)
        {
            List<AppObject> listAO = new List<AppObject>();
            // Both lists must exist and match in count, or an empty array comes back. Configured
            // names are not consulted here, so each output gets the Name/Output n form.
            if (config6000Elem.ListOutputs != null && listOutputs6000Modbus != null && config6000Elem.ListOutputs.Count == listOutputs6000Modbus.Count)
            {
                for (int k = 0; k < listOutputs6000Modbus.Count; k++)
                {
                    listAO.Add(new PolonOutputSAL4001_6000(polonSAL4001_6000Object.Name + "/" + Translation.dictionary.Instance["Output"] + " " + config6000Elem.ListOutputs[k].ToString(),
                        polonSAL4001_6000Object.Nb, polonSAL4001_6000Object.Id, polonSAL4001_6000Object.LoopNb, config6000Elem.ListOutputs[k], PolonIOType.Sirena, listOutputs6000Modbus[k]));
                }
            }
            return listAO.ToArray();
        }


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
                // Alarm is taken out of a fresh copy of the inherited states. Remove does nothing
                // if alarm is absent.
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
                // Both output fault log types are dropped. Each call builds a new list, so callers
                // may change it without affecting the base set.
                possibleSubStates.AddRange(base.PossibleLogTypes);
                possibleSubStates.Remove(LogType.outputopen);
                possibleSubStates.Remove(LogType.outputshortcircuit);
                return possibleSubStates;
            }
        }

        /// <summary>
        /// Returns possible fault description
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Each get builds a new list of six entries, each pairing a text with a code, so
                // changes made by one caller are not seen by the next. The codes are not
                // consecutive: 1 and 2 are absent.
                return new List<DamageDescription>(new List<DamageDescription>()
                {
                  new DamageDescription("Device doesn't answer", 0)
                , new DamageDescription("Fault of power supply", 3)
                , new DamageDescription("Fault of battery", 4)
                , new DamageDescription("Fault of EEPROM", 5)
                , new DamageDescription("Fault of insulator", 6)
                , new DamageDescription("Fault of device", 7)
                });
            }
        }
    }
}
