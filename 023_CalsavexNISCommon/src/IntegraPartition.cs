/*
 * Models a partition of an Integra panel. It keeps the alarm and exit-delay flags reported per
 * command type and lists the states, log types and orders it offers. PIN-bearing orders are
 * forwarded to the parent IntegraEthn. The two Check methods each update one stored flag and
 * return the OR of their group. Because the flags persist between calls, updates can arrive one at
 * a time and still combine correctly. DoCommand resolves the parent, gets the prefixed code and
 * computes a time period before dispatching on the order kind.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class IntegraPartition : Partition
    {
        /// <summary>
        /// Each flag holds the last value reported for its command type and stays false until the
        /// first report; CheckIfInAlarm combines these four.
        /// </summary>
        private bool alarm = false;
        private bool fireAlarm = false;
        private bool alarmMemory = false;
        private bool fireAlarmMemory = false;
        /// <summary>
        /// Updated only by CheckIfInExitDeleay and combined there.
        /// </summary>
        private bool exitDelayBiggerThan10 = false;
        private bool exitDelaySmallerThan10 = false;

        public bool adminHasAccessToPartition { get; set; }

        public IntegraPartition() { }

        public IntegraPartition(string name, long parentId, int partitionNb) : base(name, parentId, partitionNb) { }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Bypass is listed first, then the base states are appended before notReady is
                // taken out.
                List<State> states = new List<State>() { State.bypass };
                states.AddRange(base.PossibleStates);
                states.Remove(State.notReady);/*Remove it because we can't ever know that the partition is not ready. It seems it is always ready. The Integra never return anything when clicking disarm on a not ready partition.*/
                return states;
            }
        }

        /// <summary>
        /// Stores val into the flag for cmdType 19, 20, 21 or 22 and reports whether any of the
        /// four is set. For example, (true, 20) then (false, 19) still returns true because
        /// fireAlarm stays set. Any other cmdType changes nothing but still returns the current
        /// combination.
        /// </summary>
        internal bool CheckIfInAlarm(bool val, byte cmdType)
        {
            switch (cmdType)
            {
                case 19:
                    this.alarm = val;
                    break;
                case 20:
                    this.fireAlarm = val;
                    break;
                case 21:
                    this.alarmMemory = val;
                    break;
                case 22:
                    this.fireAlarmMemory = val;
                    break;
            }
            return this.alarm || this.fireAlarm || this.alarmMemory || this.fireAlarmMemory;
        }

        /// <summary>
        /// Same pattern for cmdType 15 and 16: (true, 15) then (false, 16) returns true until 15 is
        /// reported false.
        /// </summary>
        internal bool CheckIfInExitDeleay(bool val, byte cmdType)
        {
            switch (cmdType)
            {
                case 15:
                    this.exitDelayBiggerThan10 = val;
                    break;
                case 16:
                    this.exitDelaySmallerThan10 = val;
                    break;
            }
            return this.exitDelayBiggerThan10 || this.exitDelaySmallerThan10;
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>()
                {
                    LogType.alarmAndFailures,
                    LogType.none,
                    LogType.integraStates,
                    LogType.autoArmDisarmCommands,
                    LogType.actionsUsingTerminalForKeysDetails,
                    LogType.actionsUsingTerminalForErrors,
                    LogType.armDisarmResult,
                    LogType.partitionAlarmStates,
                    LogType.troubles
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        /// <summary>
        /// A new list of new order objects is built on every read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders => new List<Order>()
        {
            new PinRequiredOrder(OrderKind.arm),
            new PinRequiredOrder(OrderKind.disarm),
            new PinRequiredOrder(OrderKind.clearAlarm),
            new PinRequiredWitTimePeriodOrder(OrderKind.enterFirstCodeToArm, 30, 0, 0),
            new PinRequiredWitTimePeriodOrder(OrderKind.enterFirstCodeToDisarm, 30, 0, 0),
            new PinRequiredOrder(OrderKind.cancelFirstCode),
        };

        internal override void DoCommand(Order order)
        {
            IntegraEthn paser = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId) as IntegraEthn;
            if (paser == null)
                return;
            // The code is fetched from the parent for every order kind before dispatch.
            string pin = paser.getCodeWithPrefix(order);
            // When the order carries no time period, 30 seconds is used. Otherwise the parts are
            // summed, e.g. Seconds 15, Minutes 2, Hours 1 gives 15 + 120 + 3600 = 3735.
            int timePeriodInSeconds = 30;
            if (order is PinRequiredWitTimePeriodOrder)
            {
                int seconds = ((PinRequiredWitTimePeriodOrder)order).Seconds;
                int minutes = ((PinRequiredWitTimePeriodOrder)order).Minutes;
                int hours = ((PinRequiredWitTimePeriodOrder)order).Hours;
                timePeriodInSeconds = seconds + minutes * 60 + hours * 3600;
            }
            // Order kinds not listed here reach no case and have no effect.
            switch (order.Kind)
            {
                case OrderKind.enterFirstCodeToArm:
                    // The arm variant is called only when the order is a PinRequiredOrder; the
                    // disarm variant below is called without that check.
                    if (order is PinRequiredOrder)
                        paser.EnterFirstCodeToArm(this.PartitionNb, pin, timePeriodInSeconds);
                    break;
                case OrderKind.enterFirstCodeToDisarm:
                    paser.EnterFirstCodeToDisarm(this.PartitionNb, pin, timePeriodInSeconds);
                    break;
                case OrderKind.cancelFirstCode:
                    paser.CancelFirstCode(this.PartitionNb, pin);
                    break;
                case OrderKind.arm:
                    paser.ArmPartition(this.PartitionNb, pin);
                    break;
                case OrderKind.disarm:
                    paser.DisarmPartition(this.PartitionNb, pin);
                    break;
                case OrderKind.clearAlarm:
                    paser.ClearAlarm(this.PartitionNb, pin);
                    break;
            }
        }
    }
}
