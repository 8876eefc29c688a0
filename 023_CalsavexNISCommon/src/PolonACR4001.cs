/*
 * Defines a Polon fire-detector type that extends FireDetector's state and log-type lists with
 * test, bypass, technical alarm and damage entries and their matching log types. Construction only
 * forwards the name, number, parent id and loop number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Newtonsoft.Json;
using Torlaren.Integrations.Polon.Common;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonACR4001 : FireDetector
    {

        public PolonACR4001() { }
        public PolonACR4001(string name, int nb, long parentId, int loopNb) : base(name,nb,parentId,loopNb) { }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // These states come before the base states. Each read returns a new list, so
                // callers cannot alter the set seen by others.
                var possibleStates = new List<State>() { State.test, State.bypass, State.techAlarm, State.damage };
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {

                // Each condition has both an onset and a clearing log type, including the
                // radio-channel input-damage pair. The base log types are appended after them.
                var posLogTypes = new List<LogType>()
                    {
                        LogType.PolonAlarmOff,
                        LogType.PolonTestOff,
                        LogType.PolonBlock,
                        LogType.PolonUnblock,
                        LogType.PolonTechAlarm,
                        LogType.PolonTechAlarmOff,
                        LogType.PolonDamage,
                        LogType.PolonDamageOff,
                        LogType.LogInputDamageOn_RadioChannelOff,
                        LogType.LogInputDamageOff_RadioChannelOn
                    };
                posLogTypes.AddRange(base.PossibleLogTypes);
                return posLogTypes;
            }
        }
    }
}
