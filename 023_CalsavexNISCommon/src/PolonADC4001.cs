/*
 * Defines a Polon fire-detector type with the same added test, bypass, technical-alarm and damage
 * states and log types as the other FireDetector subclasses here. Its constructor takes its
 * arguments in a different order.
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
    public class PolonADC4001 : FireDetector
    {
        public PolonADC4001() { }

        /// <summary>
        /// The parent id comes first here, while the base expects name, number, parent id and loop
        /// number. The arguments are reordered on the way, so callers must follow this signature
        /// and not the base's.
        /// </summary>
        public PolonADC4001(long parentId, string name, int nb, int loopNb) 
            : 
            base(name, nb, parentId, loopNb) { }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // These states precede the inherited ones, and a new list is built on every read.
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
                // Onset and clearing log types for each condition come first, then the
                // radio-channel damage pair, then the base log types.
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
