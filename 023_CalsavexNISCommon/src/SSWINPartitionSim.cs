/*
 * Simulated partition under an SSWINCentral. Arm and disarm orders go to the central's
 * SetArmStatePartition. When the base class accepts a new armed state, the central is asked to
 * apply that arm state to the detectors, and an accepted program alarm is spread to children
 * through SimulatorAlarmHelper.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SSWINPartitionSim : Partition, IProgramAlarm,ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }
        public List<StateValueDouble> ListStateValueDouble { get; set; }

        public SSWINPartitionSim() : base() { }
        public SSWINPartitionSim(string name, long parentId, int partitionNb)
            : base(name, parentId, partitionNb)
        {
            ListStateValueDouble = new List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> list = new List<LogType>() {
                        LogType.trouble, LogType.sabotage,LogType.alarmCommon

                    };

                list.AddRange(base.PossibleLogTypes);
                return list;

            }

        }

        public override bool SetState(State state, int val)
        {
            // Converted before the base call; used only for the program alarm.
            bool result = Tools.IntToBool(val);
            bool resultBase = base.SetState(state, val);
            if (resultBase)
            {
                // Armed and program-alarm changes are forwarded only when the base accepted them;
                // other states stay local.
                if (state == State.armed)
                {
                    // Receives the raw value; it is converted to bool only when passed to the
                    // central.
                    SetPartitionArmState(val);
                }

                else if (state == State.alarmProgram)
                {
                    SetProgramAlarm(Id, result);
                }
            }

            return resultBase;


        }
        private void SetPartitionArmState(int val)
        {
            // The parent must be an SSWINCentral, or the detectors are left as they are.
            var sswinCentral = SingletonBase<AppObjects>.Instance.GetAppObjectById(this.ParentId);
            if (sswinCentral is SSWINCentral)
            {
                (sswinCentral as SSWINCentral).SetArmStateDetectors(this, Tools.IntToBool(val));
            }
        }

        internal override void DoCommand(Order order)
        {
            var sswinCentral = SingletonBase<AppObjects>.Instance.GetAppObjectById(this.ParentId);
            // Orders are ignored when the parent is of another type.
            if (sswinCentral is SSWINCentral)
            {
               

                switch (order.Kind)
                {

                    // Only arm and disarm reach the central, carrying this partition's Id.
                    case OrderKind.arm:
                        (sswinCentral as SSWINCentral).SetArmStatePartition(Id, true);
                        break;

                    case OrderKind.disarm:
                        (sswinCentral as SSWINCentral).SetArmStatePartition(Id, false);
                        break;

                    // Other order kinds are not forwarded.
                    default:
                        break;
                }
            }
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            // Spreads the program alarm through SimulatorAlarmHelper using this partition's Id and
            // ParentId.
            SimulatorAlarmHelper.SetProgramAlarmInChildren(Id, ParentId, val);
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Equal only for the exact same runtime type and Id.
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }
    }


}
