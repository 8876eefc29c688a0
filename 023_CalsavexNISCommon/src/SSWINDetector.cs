/*
 * Simulated detector in a partition under a central. After the base class accepts a state change,
 * an alarm change is carried to the matching SSWINPartitionSim through its SSWINCentral, and a
 * program alarm is spread to related children by SimulatorAlarmHelper. A partition alarm is raised
 * by any one detector. It is cleared only when no detector of the same partition number still
 * reports alarm.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SSWINDetector : Detector, IProgramAlarm, ISimulator,INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }
        public List<StateValueDouble> ListStateValueDouble { get; set; }
        public SSWINDetector( ) : base( ) { }

        public SSWINDetector(string name, long parentId, int detectorNb, int partitionNb)
            : base(name, parentId, detectorNb)
        {
            // PartitionNb is what links the detector to its partition; nothing else in the
            // detector refers to the partition.
            this.PartitionNb = partitionNb;
            ListStateValueDouble = new List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> list = new List<LogType>() {
                        LogType.trouble,  LogType.videoLost,
                        LogType.sabotage, LogType.troubleEnDefaut,LogType.alarm,LogType.alarmProgram,LogType.alarmCommon

                    };

                list.AddRange(base.PossibleLogTypes);
                return list;

            }

        }

        public override bool SetState(State state, int val)
        {

            // Converted up front but used only for the alarmProgram branch.
            var result = Tools.IntToBool(val);
            bool resultBase = base.SetState(state, val);
            if (resultBase)
            {

                // Nothing is propagated unless the base accepted the change.
                if (state == State.alarm)
                {
                    SetPartitionAlarmState(val);
                }
                else if (state == State.alarmProgram)
                {
                    SetProgramAlarm(Id, result);
                }

            }

            return resultBase;


        }
        private void SetPartitionAlarmState(int val)
        {
            var result = Tools.IntToBool(val);
            // Looks for the partition among the elements of this detector's parent that carry the
            // same PartitionNb. If none exists, the alarm is not propagated.
            var sswinPartition = SingletonBase<AppObjects>.Instance.GetSystemElemsOfType<SSWINPartitionSim>(this.ParentId).Where(x => x.PartitionNb == this.PartitionNb).FirstOrDefault();
            if (sswinPartition != null)
            {
                // Raising is always forwarded; clearing is forwarded only when no detector of the
                // partition still alarms. For example, with detectors A and B both in alarm,
                // clearing A while B is still in alarm leaves the partition in alarm. Clearing B
                // afterwards, with no detector left in alarm, clears it.
                if (result || CheckIfAnotherInAlarm(sswinPartition) == false)
                {
                    var sswinCentral = SingletonBase<AppObjects>.Instance.GetAppObjectById(sswinPartition.ParentId);
                    // The partition's parent must be an SSWINCentral; otherwise nothing is sent.
                    if (sswinCentral is SSWINCentral)
                    {
                        (sswinCentral as SSWINCentral).SetPartitionAlarmState(sswinPartition.Id, result);
                    }
                }

            }
        }

        private bool CheckIfAnotherInAlarm(SSWINPartitionSim sswinPartition)
        {
            // Detectors are gathered under the partition's parent and filtered by the partition's
            // number.
            var detectorList = SingletonBase<AppObjects>.Instance.GetSystemElemsOfType<SSWINDetector>(sswinPartition.ParentId).Where(x => x.PartitionNb == sswinPartition.PartitionNb).ToList();
            if (detectorList != null)
            {
                // Alarm is detected by comparing each detector's stored alarm value with
                // BoolToInt(true); the first match ends the search.
                int iValueInPartition = Tools.BoolToInt(true);
                foreach (var item in detectorList)
                {
                    if (item.States[State.alarm] == iValueInPartition)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            // Spreads the program alarm through SimulatorAlarmHelper using this detector's Id and
            // its ParentId.
            SimulatorAlarmHelper.SetProgramAlarmInChildren(Id, ParentId, val);
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Equal only for the exact same runtime type and Id.
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }
    }
}
