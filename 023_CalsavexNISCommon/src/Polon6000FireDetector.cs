/*
 * Forms the common base for Polon6000 fire detectors. It widens the state and log-type lists from
 * Polon6000SimpleLinearElement with pre-alarm, technical-alarm, masking and manual-alarm entries.
 * Both constructors pass straight through to that base, one from Modbus configuration data and one
 * from an XML line element. The DOP6001 and DUR4047 types shown build on it and add only their
 * fault tables.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Newtonsoft.Json;
using Calsavex.NIS.Common.DeviceTrouble;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon6000FireDetector : Polon6000SimpleLinearElement, IPolon6000Device, IPolon6000Element,
        IInPolon6000Zone, IPolonIdentificationNumber, IPolon6000ElementExtendSlave, IDeviceTrouble
    {

        public Polon6000FireDetector() { }
        /// <summary>
        /// Builds the element from its parent id, parameters and Modbus element configuration, with
        /// no extra work here.
        /// </summary>
        public Polon6000FireDetector(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus) { }
        public Polon6000FireDetector(long parentId, XmlPolonLineElement param)
            : base(parentId, param) { }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The resulting order is the two pre-alarm states, then the base states, then
                // techAlarm last. The list does not drop duplicates, so a state that the base also
                // reports would appear twice.
                var possibleStates = new List<State>() { State.preAlarmSmoke, State.preAlarmTemp };
                possibleStates.AddRange(base.PossibleStates);
                possibleStates.Add(State.techAlarm);
                return possibleStates;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The detector-specific log types lead and the base ones follow. Each read builds
                // a new list, so editing the result affects no one else.
                var posLogTypes = new List<LogType>()
                    {
                        LogType.prealarmSmoke,
                        LogType.Polon6000PreFireAlarmTemeprature,
                        LogType.Polon6000SensorMaskedOut,
                        LogType.Polon6000SensorMaskedIn,
                        LogType.Polon6000ManualAlarm
                    };
                posLogTypes.AddRange(base.PossibleLogTypes);
                return posLogTypes;
            }
        }
    }
}
