/*
 * Represents one zone of a DSC Neo panel and turns panel events into kernel states for it. The
 * detector belongs to one or more partitions, held in the inherited Partitions list and also
 * exposed as Range. Bypass and unbypass orders are forwarded to the parent DSCNEO for a chosen
 * partition. The armed state is derived from the recorded arm states of those partitions. Zone
 * status changes from the panel are mapped to states such as violation, sabotage, damage and
 * alarm.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DscNeoDetector : DetectorMulti, IRange
    {
        /// <summary>
        /// Last known arm state per partition number, created on the first UpdateArmState call and
        /// excluded from serialization.
        /// </summary>
        [NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        private List<DscNeoPartitionInfo> dscPartitionInfo;

        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                // Detector-specific log types come first, followed by the inherited ones.
                List<Logs.Enum.LogType> logList = new List<Logs.Enum.LogType>() { Logs.Enum.LogType.arming, Logs.Enum.LogType.disarming, Logs.Enum.LogType.masking, Logs.Enum.LogType.demasking, Logs.Enum.LogType.bypassing, Logs.Enum.LogType.unbypassing, Logs.Enum.LogType.testing, Logs.Enum.LogType.untesting, Logs.Enum.LogType.missing, Logs.Enum.LogType.reparation, Logs.Enum.LogType.lowBattery, Logs.Enum.LogType.error};
                logList.AddRange(base.PossibleLogTypes);
                return logList;
            }
        }

        /// <summary>
        /// Guards dscPartitionInfo so that concurrent UpdateArmState calls do not change the list
        /// while it is being read.
        /// </summary>
        object lockForArmList = new object();

        public DscNeoDetector()
        {
        }

        public DscNeoDetector(string name, long parentId, int detectorNb)
            : base(name, parentId, detectorNb)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return new List<State>() { State.armed, State.masked, State.test, State.bypass, State.alarm, State.sabotage, State.violation, State.damage, State.connected, State.alarmProgram, State.noLicense };
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>() {  new RangeSelectedOrder(OrderKind.bypass), new RangeSelectedOrder(OrderKind.unbypass) };
            }
        }

        internal override void DoCommand(Order order)
        {
            // The parent is looked up by ParentId; if it is not a DSCNEO the cast yields null and
            // the order is ignored.
            DSCNEO dscNeo = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId) as DSCNEO;

            if (order is RangeSelectedOrder)
            {
                int partition = (order as RangeSelectedOrder).SelectedValue;

                // A selected value of 0 falls back to the detector's first partition, e.g. with
                // Partitions [2, 3] and 0 selected the order acts on partition 2.
                if (partition == 0 && Partitions.Count >= 1)
                {
                    partition = Partitions[0];
                }

                // The order is sent only when the chosen partition is one the detector belongs to;
                // selecting 5 with Partitions [2, 3] does nothing.
                if (Partitions.Any(x => x == partition) && dscNeo != null)
                {

                    switch (order.Kind)
                    {

                        case OrderKind.bypass:
                            {
                                dscNeo.BypassZone(this.DetectorNb, partition);
                                break;
                            }
                        case OrderKind.unbypass:
                            {
                                dscNeo.UnbypassZone(this.DetectorNb, partition);
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Fault, low battery and delinquency are tracked separately because all three write the
        /// single damage state.
        /// </summary>
        bool isFault { get; set; }
        bool isAlarm { get; set; }
        bool isLowBattery { get; set; }
        bool isDelinquency { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public List<int> Range
        {
            get { return Partitions; }
        }

        /// <summary>
        /// Records the arm state of one partition, then sets armed when any recorded partition that
        /// this zone belongs to is armed. With Partitions [1, 2], arming 1 sets armed, arming 3
        /// changes nothing visible, and disarming 1 clears armed unless 2 is still recorded as
        /// armed.
        /// </summary>
        public void UpdateArmState(int partition, bool state)
        {
            lock (lockForArmList)
            {
                if (dscPartitionInfo == null)
                {
                    dscPartitionInfo = new List<DscNeoPartitionInfo>();
                }

                updateArmStateInList(partition, state);

                if (dscPartitionInfo.Any(x => x.isArmed == true && this.Partitions.Contains(x.Number)))
                {
                    Kernel.Instance.SetState(this, State.armed, true);
                }
                else
                {
                    Kernel.Instance.SetState(this, State.armed, false);
                }
            }
        }

        private void updateArmStateInList(int partition, bool state)
        {
            // Updates the existing entry for the partition or appends a new one, so the list holds
            // at most one entry per partition number.
            DscNeoPartitionInfo neoPartition = dscPartitionInfo.Where(xx => xx.Number == partition).FirstOrDefault();
            if (neoPartition != null)
            {
                neoPartition.isArmed = state;
                return;
            }
            else
            {
                dscPartitionInfo.Add(new DscNeoPartitionInfo() { Number = partition, isArmed = state });
            }
        }

        /// <summary>
        /// Maps one zone status change from the panel onto a kernel state; isActive says whether
        /// that status has started or ended.
        /// </summary>
        internal void changeState(ZoneStatus state, bool isActive)
        {
            switch (state)
            {
                case (ZoneStatus.Open):
                {
                    Kernel.Instance.SetState(this, State.violation, isActive);
                    break;
                }
                case (ZoneStatus.Tamper):
                {
                    Kernel.Instance.SetState(this, State.sabotage, isActive);
                    break;
                }
                case (ZoneStatus.Fault):
                {
                    // Setting a fault always raises damage, but clearing it leaves damage set
                    // while low battery or delinquency is still recorded.
                    isFault = isActive;
                    if ((isDelinquency || isLowBattery) && (!isActive))
                    {                        
                    }
                    else
                    {
                        Kernel.Instance.SetState(this, State.damage, isActive);    
                    }
                    break;
                }
                case (ZoneStatus.LowBattery):
                {
                    // The flag is stored even when the kernel state is left untouched, so that
                    // later Fault events can take it into account.
                    isLowBattery = isActive;
                    if (isDelinquency || isFault || isActive)
                    {                        
                    }
                    else
                    {
                        Kernel.Instance.SetState(this, State.damage, isActive); 
                    }
                    break;
                }
                case (ZoneStatus.Delinquency):
                {
                    isDelinquency = isActive;
                    if (isLowBattery || isFault || isActive)
                    {
                    }
                    else
                    {
                        Kernel.Instance.SetState(this, State.damage, isActive);   
                    }
                    break;
                }
                case (ZoneStatus.Alarm):
                {
                    isAlarm = isActive;
                    Kernel.Instance.SetState(this, State.alarm, isActive);
                    break;
                }
                case (ZoneStatus.Bypassed):
                {
                    Kernel.Instance.SetState(this, State.bypass, isActive);
                    break;
                }
                case (ZoneStatus.TestMode):
                {
                    Kernel.Instance.SetState(this, State.test, isActive);
                    break;
                }
                case (ZoneStatus.Masked):
                {
                    Kernel.Instance.SetState(this, State.masked, isActive);
                    break;
                }
                // Alarm-in-memory and chime statuses are accepted but change no state.
                case (ZoneStatus.AlarmInMemory):
                    break;
                case (ZoneStatus.ChimeEnabled):
                    break;
                case (ZoneStatus.ChimeActive):
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks the client-side message sender for this detector's range, using its Id.
        /// </summary>
        public List<int> GetRemoteRange()
        {
            return ClientSide.MessagesSender.Instance.GetRange(Id);
        }
    }
}
