/*
 * Defines the general Polon fire-detector type on FireDetector. It adds test, bypass,
 * technical-alarm and damage states and their on/off log types, and its constructor forwards name,
 * number, parent id and loop number unchanged.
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
    public class PolonFireDetector : FireDetector
    {
        public PolonFireDetector() { }
        /// <summary>
        /// Same argument order as the base, so the values pass through without reordering.
        /// </summary>
        public PolonFireDetector(string name, int nb, long parentId, int loopNb) : base(name, nb, parentId, loopNb) { }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // These states precede the inherited ones. A fresh list is returned each time, so
                // the caller owns it.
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
                // Onset and clearing log types come for every added condition, including
                // radio-channel input damage. The base log types follow.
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
