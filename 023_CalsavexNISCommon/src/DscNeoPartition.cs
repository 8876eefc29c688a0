/*
 * Models one partition of a DSC Neo panel and keeps its kernel states in step with the detailed
 * status the panel reports. Each status message may carry only some keys, so the armed sub-modes
 * and alarm kinds are cached in private flags; a missing key leaves the earlier value in place.
 * From those flags the partition derives its armed and alarm states. Each time it sets the armed
 * state, it also reports the same value to the DSCNEO through SetPartitionArmState.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DscNeoPartition : Partition
    {
        #region Bool        

        /// <summary>
        /// Armed sub-modes from the status messages so far; the partition counts as armed while any
        /// of these four is true.
        /// </summary>
        private bool isStayArmed;
        private bool isAwayArmed;
        private bool isNightArmed;
        private bool isArmedWithNoEntryDelay;

        /// <summary>
        /// Alarm kinds as last reported by the panel, kept between messages.
        /// </summary>
        private bool isInAlarm;
        private bool isAlarmsInMemory;
        private bool isAudibleBuzzerAlarm;
        private bool isFireAlarm;
        private bool isCOAlarm;

        #endregion      

        public DscNeoPartition()
        {
        }

        public DscNeoPartition(string name, long parentId, int partitionNb) : base(name, parentId, partitionNb)
        {
            this.PartitionNb = partitionNb;            
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return new List<State>() { State.connected, State.alarmProgram, State.noLicense, State.armed, State.exitDelay, State.entryDelay, State.quickExit, State.alarm, State.notReady, State.test };
            }
        }

        internal override void DoCommand(Order order)
        {
            // Orders get no DSC Neo specific handling and go straight to the base Partition.
            base.DoCommand(order);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                // Partition-specific log types come first, followed by the inherited ones.
                List<Logs.Enum.LogType> logList = new List<Logs.Enum.LogType>() { Logs.Enum.LogType.armingAttempt, Logs.Enum.LogType.armingComplete, Logs.Enum.LogType.keyStroke, Logs.Enum.LogType.turned_on, Logs.Enum.LogType.forgottenCall, Logs.Enum.LogType.turned_off, Logs.Enum.LogType.defectiveOn, Logs.Enum.LogType.reparation, Logs.Enum.LogType.test, Logs.Enum.LogType.error };
                logList.AddRange(base.PossibleLogTypes);
                return logList;
            }
        }

        /// <summary>
        /// Applies one detailed partition status to this partition. The arm part runs only when
        /// needUpdateArmedState is set, while the alarm part runs on every call.
        /// </summary>
        internal void chachangeState(DSCNEO dSCNEO, DetailPartitionStatus detailStatus)
        {
            if (detailStatus.needUpdateArmedState)
            {
                if (detailStatus.isPartitionArmed)
                {
                    // Only keys present in the message overwrite a flag. For example, a message
                    // carrying stayArmed true and no other keys, after an earlier message with
                    // awayArmed true, leaves both flags true.
                    if (detailStatus.detailArmedDictionary.ContainsKey(DetailArmed.stayArmed))
                    {
                        isStayArmed = detailStatus.detailArmedDictionary[DetailArmed.stayArmed];
                    }
                    if (detailStatus.detailArmedDictionary.ContainsKey(DetailArmed.awayArmed))
                    {
                        isAwayArmed = detailStatus.detailArmedDictionary[DetailArmed.awayArmed];
                    }
                    if (detailStatus.detailArmedDictionary.ContainsKey(DetailArmed.nightArmed))
                    {
                        isNightArmed = detailStatus.detailArmedDictionary[DetailArmed.nightArmed];
                    }
                    if (detailStatus.detailArmedDictionary.ContainsKey(DetailArmed.armedwithnoentryDelay))
                    {
                        isArmedWithNoEntryDelay = detailStatus.detailArmedDictionary[DetailArmed.armedwithnoentryDelay];
                    }

                    // Armed follows the OR of the four sub-modes, and the same value is reported
                    // to the parent panel through SetPartitionArmState.
                    if (isStayArmed || isAwayArmed || isNightArmed || isArmedWithNoEntryDelay)
                    {
                        Kernel.Instance.SetState(this, State.armed, true);
                        dSCNEO.SetPartitionArmState(this, true);
                    }
                    else
                    {
                        Kernel.Instance.SetState(this, State.armed, false);
                        dSCNEO.SetPartitionArmState(this, false);
                    }

                    // The exit delay, entry delay and quick-exit states change only when their key
                    // is present; otherwise they keep their current kernel value.
                    if (detailStatus.detailArmedDictionary.ContainsKey(DetailArmed.exitDelayInProgress))
                    {
                        Kernel.Instance.SetState(this, State.exitDelay, detailStatus.detailArmedDictionary[DetailArmed.exitDelayInProgress]);
                    }
                    if (detailStatus.detailArmedDictionary.ContainsKey(DetailArmed.EntryDelayInProgress))
                    {
                        Kernel.Instance.SetState(this, State.entryDelay, detailStatus.detailArmedDictionary[DetailArmed.EntryDelayInProgress]);
                    }
                    if (detailStatus.detailArmedDictionary.ContainsKey(DetailArmed.QuickExitIsInProgress))
                    {
                        Kernel.Instance.SetState(this, State.quickExit, detailStatus.detailArmedDictionary[DetailArmed.QuickExitIsInProgress]);
                    }

                    // An armed partition is not shown as not ready or in walk test, so both states
                    // are cleared here.
                    Kernel.Instance.SetState(this, State.notReady, false);
                    Kernel.Instance.SetState(this, State.test, false);
                }
                else
                {
                    // A disarmed partition clears armed, both delays and quick exit, and reports
                    // disarmed to the DSCNEO; the cached sub-mode flags are not changed in this
                    // branch.
                    Kernel.Instance.SetState(this, State.armed, false);
                    Kernel.Instance.SetState(this, State.exitDelay, false);
                    Kernel.Instance.SetState(this, State.entryDelay, false);
                    Kernel.Instance.SetState(this, State.quickExit, false);
                    dSCNEO.SetPartitionArmState(this, false);

                    // Walk test and not-ready are read only while disarmed, and each changes only
                    // when its key is present.
                    if (detailStatus.detailDisarmedDictionary.ContainsKey(DetailDisarmed.WalkTestMode))
                    {
                        Kernel.Instance.SetState(this, State.test, detailStatus.detailDisarmedDictionary[DetailDisarmed.WalkTestMode]);
                    }

                    if (detailStatus.detailDisarmedDictionary.ContainsKey(DetailDisarmed.NotReady))
                    {
                        Kernel.Instance.SetState(this, State.notReady, detailStatus.detailDisarmedDictionary[DetailDisarmed.NotReady]);
                    }
                }                
            }

            // The alarm flags follow the same rule, where an absent key keeps the earlier value.
            if (detailStatus.generalStatusPartitionDictionary.ContainsKey(GeneralStatusPartition.InAlarm))
            {
                isInAlarm = detailStatus.generalStatusPartitionDictionary[GeneralStatusPartition.InAlarm];
            }

            if (detailStatus.generalStatusPartitionDictionary.ContainsKey(GeneralStatusPartition.AlarmsInMemory))
            {
                isAlarmsInMemory = detailStatus.generalStatusPartitionDictionary[GeneralStatusPartition.AlarmsInMemory];
            }
            if (detailStatus.generalStatusPartitionDictionary.ContainsKey(GeneralStatusPartition.AudibleBuzzerAlarm))
            {
                isAudibleBuzzerAlarm = detailStatus.generalStatusPartitionDictionary[GeneralStatusPartition.AudibleBuzzerAlarm];
            }
            if (detailStatus.generalStatusPartitionDictionary.ContainsKey(GeneralStatusPartition.FireAlarm))
            {
                isFireAlarm = detailStatus.generalStatusPartitionDictionary[GeneralStatusPartition.FireAlarm];
            }
            if (detailStatus.generalStatusPartitionDictionary.ContainsKey(GeneralStatusPartition.COAlarm))
            {
                isCOAlarm = detailStatus.generalStatusPartitionDictionary[GeneralStatusPartition.COAlarm];
            }                

            // Alarm is set when any of in-alarm, audible buzzer, fire or CO is true; alarms in
            // memory do not count toward it.
            if (isInAlarm || isAudibleBuzzerAlarm || isFireAlarm || isCOAlarm)
            {
                Kernel.Instance.SetState(this, State.alarm, true);
            }
            else
            {
                Kernel.Instance.SetState(this, State.alarm, false);
            }
        }
    }
}
