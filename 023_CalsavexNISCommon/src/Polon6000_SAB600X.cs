/*
 * Polon6000SAB6001_6000 and Polon6000SAB6006_6000 have the same shape. Each builds one output
 * object per output entry of an XML line element, and each narrows the states and log types
 * inherited from Polon6000LinearElement from alarm handling to device on and damage. The two
 * differ only in the output class they create and its IO type: KKS for the first, KKP for the
 * second. Neither class has inputs or a zone list, and output names use the instance's own Name,
 * Nb, Id and LoopNb.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{

    [Serializable]
    public class Polon6000SAB6001_6000 : Polon6000LinearElement
    {

        public Polon6000SAB6001_6000()
        {
        }
        public Polon6000SAB6001_6000(long parentId, XmlPolonLineElement el) : base(parentId, el)
        {
        }

        /// <summary>
        /// xmlElement must not be null, but a null output list yields an empty array. The values
        /// come from this instance, so the method has to be called on the already-built device.
        /// </summary>
        public AppObject[] GenerateOutputs(XmlPolonLineElement xmlElement)
        {
            List<AppObject> zonesList = new List<AppObject>();
            if (xmlElement.LineElementOutputs != null)
                foreach (XmlPolonLineElementOutput xElemOutput in xmlElement.LineElementOutputs)
                {
                    // Parts are joined with spaces, not slashes: with an English dictionary, Name
                    // "SAB 2", output 1 and description "Valve" give "SAB 2 Output 1 Valve".
                    string name = Name + " " + dictionary.Instance["Output"] + " " + xElemOutput.LogicalOutputNumber;
                    if (!string.IsNullOrEmpty(xElemOutput.Description))
                        name += " " + xElemOutput.Description;

                    Polon6000SAB6001_6000Output zone = new Polon6000SAB6001_6000Output(name, Nb, Id, LoopNb, xElemOutput.LogicalOutputNumber, PolonIOType.POLON_PHYSICAL_OUTPUT_KKS, xElemOutput);
                    if (zone != null) zonesList.Add(zone);
                }
            return zonesList.ToArray();
        }

        [System.Xml.Serialization.XmlIgnore, IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                // The base states are copied, alarm is removed and deviceOn and deviceDamage are
                // appended. List.Remove drops only the first alarm, and Add does not check for
                // existing entries, so a value the base already lists would appear twice.
                states.AddRange(base.PossibleStates);
                states.Remove(State.alarm);
                states.Add(State.deviceOn);
                states.Add(State.deviceDamage);
                return states;
            }
        }

        [System.Xml.Serialization.XmlIgnore, IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The three device log types lead the list and the base types follow. Then the
                // first DEVICE_RESTORE and the first DEVICE_ALARM are removed, wherever they
                // stand.
                List<LogType> types = new List<LogType>() { LogType.DEVICE_ENABLED, LogType.DEVICE_DISABLED, LogType.DEVICE_DAMAGE };
                types.AddRange(base.PossibleLogTypes);
                types.Remove(LogType.DEVICE_RESTORE);
                types.Remove(LogType.DEVICE_ALARM);
                return types;
            }
        }
    }


    /// <summary>
    /// Mirrors Polon6000SAB6001_6000 in every member except the output class and IO type its
    /// generator uses.
    /// </summary>
    [Serializable]
    public class Polon6000SAB6006_6000 : Polon6000LinearElement
    {

        public Polon6000SAB6006_6000()
        {
        }
        public Polon6000SAB6006_6000(long parentId, XmlPolonLineElement el) : base(parentId, el)
        {
        }

        public AppObject[] GenerateOutputs(XmlPolonLineElement xmlElement)
        {
            List<AppObject> zonesList = new List<AppObject>();
            if (xmlElement.LineElementOutputs != null)
                foreach (XmlPolonLineElementOutput xElemOutput in xmlElement.LineElementOutputs)
                {
                    string name = Name + " " + dictionary.Instance["Output"] + " " + xElemOutput.LogicalOutputNumber;
                    if (!string.IsNullOrEmpty(xElemOutput.Description))
                        name += " " + xElemOutput.Description;

                    // KKP here, against KKS in the sibling class, is the only difference between
                    // the two generators.
                    Polon6000SAB6006_6000Output zone = new Polon6000SAB6006_6000Output(name, Nb, Id, LoopNb, xElemOutput.LogicalOutputNumber, PolonIOType.POLON_PHYSICAL_OUTPUT_KKP, xElemOutput);
                    if (zone != null) zonesList.Add(zone);
                }
            return zonesList.ToArray();
        }

        [System.Xml.Serialization.XmlIgnore, IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                states.Remove(State.alarm);
                states.Add(State.deviceOn);
                states.Add(State.deviceDamage);
                return states;
            }
        }

        [System.Xml.Serialization.XmlIgnore, IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> types = new List<LogType>() { LogType.DEVICE_ENABLED, LogType.DEVICE_DISABLED, LogType.DEVICE_DAMAGE };
                types.AddRange(base.PossibleLogTypes);
                types.Remove(LogType.DEVICE_RESTORE);
                types.Remove(LogType.DEVICE_ALARM);
                return types;
            }
        }
    }

}
