/*
 * Models a sensor point on a Bellarel device, keyed by SensorNumber, DeviceAddress and
 * ParentDeviceType, with lists of ranges and positions. Its alarm and supervision monitoring flags
 * are derived from the active states, and GetCalculatedStatus packs them into a two-bit value for
 * a given shunt order. DoCommand turns shunt and monitoring orders into a mask and a target state.
 * SetInputShuntState sends them through the client of the nearest BellarelCentral ancestor.
 * Copying and identity checks use the same key fields as BellarelOutput.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Bellarel.Comunication.TCPFrame;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Perimeter sensor point addressed by DeviceAddress and SensorNumber; shunt orders are sent
    /// through the BellarelCentral found among its ancestors.
    /// </summary>
    [Serializable]
    public class BellarelSensor : SystemElem
    {
        /// <summary>
        /// True when either full monitoring or alarm-only monitoring is active. Because it is
        /// computed from states, it is not serialized.
        /// </summary>
        [XmlIgnore]
        public bool IsAlarmMonitored => HasActive(State.monitored) || HasActive(State.monitOnlyAlarm);

        /// <summary>
        /// Supervision counterpart: true for full monitoring or violation-only monitoring.
        /// </summary>
        [XmlIgnore]
        public bool IsSupervisionMonitored => HasActive(State.monitored) || HasActive(State.monitOnlyViolation);

        public int SensorNumber { get; set; }
        public List<BellarelSensorRangeInfo> RangesInfo { get; set; }
        public List<BellarelSensorPositionInfo> Positions { get; set; }
        public int DeviceAddress { get; set; }
        public Bellarel.Enums.BellarelDeviceType ParentDeviceType { get; set; }
        

        /// <summary>
        /// The lists are created here so a new instance never exposes a null RangesInfo or
        /// Positions. The null checks always pass at this point because auto-properties start out
        /// null.
        /// </summary>
        public BellarelSensor()
        {
            var x = DeviceAddress;
            var d = ParentDeviceType;

            if (RangesInfo == null)
                RangesInfo = new List<BellarelSensorRangeInfo>();

            if (Positions == null)
                Positions = new List<BellarelSensorPositionInfo>();
        }

        public override string DisplayName => $"{Name} {SensorNumber.ToString()}";

        /// <summary>
        /// As with the parameterless constructor, ParentDeviceType keeps its default and must be
        /// assigned afterwards, and both lists start empty.
        /// </summary>
        public BellarelSensor(string name, Int64 parentId, int sensorPointNb, int devic) : base(name, parentId)
        {
            this.SensorNumber = sensorPointNb;
            this.DeviceAddress = devic;
            if (RangesInfo == null)
                RangesInfo = new List<BellarelSensorRangeInfo>();

            if (Positions == null)
                Positions = new List<BellarelSensorPositionInfo>();
        }

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Base log types are added before the sensor-specific ones; the list is not
                // deduplicated.
                var res = new List<LogType>();
                res.AddRange(base.PossibleLogTypes);
                res.Add(LogType.sensorAlarmed);
                res.Add(LogType.sensorRestored);
                res.Add(LogType.alarmsShunted);
                res.Add(LogType.alarmsUnshunted);
                res.Add(LogType.sensorDamaged);
                res.Add(LogType.sensorDamageRestored);
                res.Add(LogType.sensorViolated);
                res.Add(LogType.sensorViolationRestored);
                res.Add(LogType.tempIn);
                res.Add(LogType.tempOut);
                res.Add(LogType.sensorPreAlarmed);
                res.Add(LogType.sensorPreAlarmRestored);
                res.Add(LogType.info);
                res.Add(LogType.Test);
                res.Add(LogType.unTest);
                res.Add(LogType.lineShunted);
                res.Add(LogType.lineUnshunted);
                res.Add(LogType.OrderError);

                res.AddRange(base.PossibleLogTypes);
                return res;
            }
        }

        /// <summary>
        /// Packs element i into bit i, not byte i, because the shift grows by one per element. For
        /// {1,1} the result is 1 | (1 &lt;&lt; 1) = 3; for {0,1} it is 2. A null array yields 0.
        /// Elements larger than 1 would spill into neighbouring bits, so only 0 or 1 should be
        /// passed.
        /// </summary>
        private int GetFromLittleEndianToInt(byte[] array)
        {
            int multiplier = 0;
            int res = 0;
            if (array != null)
            {
                for (int i = 0; i <= array.Length - 1; i++)
                {
                    res |= array[i] << multiplier;
                    multiplier++;
                }
            }
            return res;
        }

        /// <summary>
        /// Bit 0 stands for alarm and bit 1 for violation, and a set bit means that source is left
        /// unmonitored by the order. When the order touches one source, the other bit comes from
        /// the current state. Example: disableAlarmMonit while supervision is monitored gives
        /// {1,0}, so 1. enableViolationMonit while alarm is unmonitored also gives {1,0}, so 1.
        /// </summary>
        public int GetCalculatedStatus(OrderKind shuntKind)
        {
            byte[] intArraySensors = new byte[2];
            // Shunting all inputs sets both bits, giving 3.
            if (shuntKind == OrderKind.shuntAllInputs)
            {
                intArraySensors[0] = 1;
                intArraySensors[1] = 1;
            }
            else if (shuntKind == OrderKind.disableAlarmMonit)
            {
                intArraySensors[0] = 1;
                intArraySensors[1] = (byte)Tools.BoolToInt(!IsSupervisionMonitored);
            }
            else if (shuntKind == OrderKind.enableAlarmMonit)
            {
                intArraySensors[0] = 0;
                intArraySensors[1] = (byte)Tools.BoolToInt(!IsSupervisionMonitored);
            }
            else if (shuntKind == OrderKind.disableViolationMonit)
            {
                intArraySensors[0] = (byte)Tools.BoolToInt(!IsAlarmMonitored);
                intArraySensors[1] = 1;
            }
            else if (shuntKind == OrderKind.enableViolationMonit)
            {
                intArraySensors[0] = (byte)Tools.BoolToInt(!IsAlarmMonitored);
                intArraySensors[1] = 0;
            }
            else
            {
                // Any other kind, including shuntinput and unshuntinput, returns 0.
                intArraySensors[0] = 0;
                intArraySensors[1] = 0;
            }

            var resFinal = GetFromLittleEndianToInt(intArraySensors);

            return resFinal;
        }

        /// <summary>
        /// Lists the four allowed combinations of alarm or violation with a matching monitoring
        /// state, each together with connected, ahead of the base combinations.
        /// </summary>
        public override IEnumerable<List<State>> GetPossiblePairState()
        {
            var res = new List<List<State>>();
            res.Add(new List<State>() { State.connected, State.alarm, State.monitored });
            res.Add(new List<State>() { State.connected, State.alarm, State.monitOnlyAlarm });
            res.Add(new List<State>() { State.connected, State.violation, State.monitored });
            res.Add(new List<State>() { State.connected, State.violation, State.monitOnlyViolation });
            foreach (var item in base.GetPossiblePairState())
            {
                res.Add(item);
            }
            return res;
        }

        /// <summary>
        /// Six orders are offered. shuntAllInputs is handled by GetCalculatedStatus but is not
        /// among them.
        /// </summary>
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>() { new Order(OrderKind.shuntinput),
                    new Order(OrderKind.unshuntinput),
                    new Order(OrderKind.enableAlarmMonit),
                    new Order(OrderKind.disableAlarmMonit),
                    new Order(OrderKind.enableViolationMonit),
                    new Order(OrderKind.disableViolationMonit)};
            }
        }

        internal override void DoCommand(Order order)
        {
            // A null order or an unlisted kind does nothing.
            if (order == null)
            {
                return;
            }
            switch (order.Kind)
            {
                case OrderKind.shuntinput:
                    // Both sources are in the mask and in the state, so the whole input is shunted
                    // in one call.
                    SetInputShuntState(ShuntMonitoringSource.ALARM | ShuntMonitoringSource.VIOLATION, ShuntMonitoringSource.ALARM | ShuntMonitoringSource.VIOLATION);
                    break;
                // Shunting passes both sources as the shunted state, while unshunting passes NONE.
                // That matches the disable/enable pairs below, so the meaning of the
                // state argument is the same in every case.
                case OrderKind.unshuntinput:
                    SetInputShuntState(ShuntMonitoringSource.ALARM | ShuntMonitoringSource.VIOLATION, ShuntMonitoringSource.NONE);
                    break;
                case OrderKind.disableAlarmMonit:
                    // Only ALARM is in the mask here, so the violation source is left out of this
                    // request.
                    SetInputShuntState(ShuntMonitoringSource.ALARM, ShuntMonitoringSource.ALARM);
                    break;
                case OrderKind.enableAlarmMonit:
                    SetInputShuntState(ShuntMonitoringSource.ALARM, ShuntMonitoringSource.NONE);
                    break;
                case OrderKind.disableViolationMonit:
                    // Mirror of the alarm pair, with VIOLATION alone in the mask.
                    SetInputShuntState(ShuntMonitoringSource.VIOLATION, ShuntMonitoringSource.VIOLATION);
                    break;
                case OrderKind.enableViolationMonit:
                    SetInputShuntState(ShuntMonitoringSource.VIOLATION, ShuntMonitoringSource.NONE);
                    break;
                default:
                    break;
            }
            return;
        }

        /// <summary>
        /// Walks up the parent chain until a BellarelCentral is reached. If the chain ends without
        /// one, no command is sent.
        /// </summary>
        private void SetInputShuntState(ShuntMonitoringSource mask, ShuntMonitoringSource state)
        {
            AppObject app = null;
            app = AppObjects.Instance.GetAppObjectById(this.ParentId);
            // Same parent walk as BellarelOutput: it ends at the first BellarelCentral, or yields
            // null at a missing or non-SystemElem ancestor.
            while(app != null && !(app is BellarelCentral))
            {
                app = app is SystemElem se ? AppObjects.Instance.GetAppObjectById(se.ParentId) : null;
            }
            if (app != null)
            {
                BellarelCentral p = app as BellarelCentral;
                if (p != null)
                {
                    // No result is inspected and nothing is logged here, unlike the output
                    // command.
                    p.bellarelClient.SetShunt(this.DeviceAddress, this.SensorNumber, mask, state);
                }
            }
        }

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Sensor-specific states come first, followed by the base states.
                var res = new List<State>() { State.alarm, State.monitored, State.violation, State.preAlarm, State.monitOnlyViolation, State.monitOnlyAlarm, State.damage, State.deviceDamage };
                res.AddRange(base.PossibleStates);
                return res;
            }
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            // RangesInfo and Positions are copied by reference, so both objects share the same
            // list instances afterwards, and changes made through one show in the other.
            if (anotherAppObject is BellarelSensor tmp)
            {
                this.DeviceElementInformation = tmp.DeviceElementInformation;
                this.DeviceAddress = tmp.DeviceAddress;
                this.ParentDeviceType = tmp.ParentDeviceType;
                this.SensorNumber = tmp.SensorNumber;
                this.RangesInfo = tmp.RangesInfo;
                this.Positions = tmp.Positions;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Name, ranges and positions are ignored; only SensorNumber, DeviceAddress and
            // ParentDeviceType decide whether two sensors match.
            if (objectToCompare is BellarelSensor)
            {
                var tmp = objectToCompare as BellarelSensor;
                return tmp.SensorNumber == SensorNumber && tmp.DeviceAddress == DeviceAddress && tmp.ParentDeviceType == ParentDeviceType;
            }
            return false;
        }
    }

}
