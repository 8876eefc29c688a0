/*
 * Narrows what a fire detector element reports compared with its linear-element base. Both
 * properties copy the base list and then drop entries, so any value the base lists appears here
 * unless removed. Both are XmlIgnore and rebuilt on every read.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireDetector6000 : Polon6000BaseLinearElement
    {
        public FireDetector6000()
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // A fresh list on every read; List.Remove does nothing when the base does not list
                // a value, so each removal holds even if the base list changes.
                List<State> result = new List<State>();
                result.AddRange(base.PossibleStates);
                result.Remove(State.service);
                result.Remove(State.replace);
                return result;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> result = new List<LogType>();
                result.AddRange(base.PossibleLogTypes);
                result.Remove(LogType.StandardAlarmAttackEmergency);
                result.Remove(LogType.StandardAlarmStopEmergency);
                result.Remove(LogType.StandardAlarmEmergency);
                result.Remove(LogType.StandardAlarmEmergencyActivation);
                return result;
            }
        }

    }
}
