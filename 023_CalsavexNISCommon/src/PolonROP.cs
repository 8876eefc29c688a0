/*
 * Describes a FireDetector type that only widens the lists of states and log types reported by the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Logs.Enum;


namespace Calsavex.NIS.Common {
    /// <summary>
    /// ППК Polon-ROP6000
    /// </summary>
    [Serializable()]
    public class PolonROP : FireDetector {

        public PolonROP() {
        }

        /// <summary>
        /// Passes name, number, parent id and loop number straight to FireDetector.
        /// </summary>
        public PolonROP(string name, int nb, long parentId, int loopNb) : base(name, nb, parentId, loopNb) {
        }

        [XmlIgnore()]
        public override IEnumerable<State> PossibleStates {
            get {
                // Technical alarm, bypass, damage and test are placed ahead of the base states.
                // Duplicates with the base list are kept.
                var states = new List<State>() {
                    State.techAlarm,
                    State.bypass,
                    State.damage,
                    State.test
                };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore()]
        public override IEnumerable<LogType> PossibleLogTypes {
            get {
                // Adds the block/unblock, technical alarm and damage start/end pairs, plus end of
                // fire alarm, end of test and the two test fire alarm types. The base list follows
                // them.
                var logTypes = new List<LogType>() {
                    LogType.fireZoneAlarmEnd,
                    LogType.testEnd,
                    LogType.block,
                    LogType.unblock,
                    LogType.techAlarm,
                    LogType.techAlarmEnd,
                    LogType.zoneDamage,
                    LogType.zoneDamageEnd,
                    LogType.TestFireZoneAlarm,
                    LogType.TestEndFireZoneAlarm
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
    }
}
