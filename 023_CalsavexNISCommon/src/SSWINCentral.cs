/*
 * Simulated central for partitions and detectors, built on SimulatorServer like PPOZCentral. It
 * adds alarm and damage states and six log types to the base sets. Commands to children all go
 * through DoCommandSim: arming a partition, arming every detector that shares a partition's
 * number, setting a partition's alarm, and setting a program alarm. SetState forwards the
 * central's own program-alarm change once the base has accepted it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logs.Enum;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SSWINCentral : SimulatorServer, IProgramAlarm, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public List<StateValueDouble> ListStateValueDouble { get; set; }

        public SSWINCentral()
            : base()
        {
        }

        public SSWINCentral(string name, string ip, int port, string type)
            : base(name, ip, port, type)
        {
            ListStateValueDouble = new List<StateValueDouble>();
        }

        /// <summary>
        /// XmlIgnore keeps this computed list out of the XML form.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> ret = new List<State>() { State.alarm, State.damage };
                ret.AddRange(base.PossibleStates);
                return ret;
            }
        }   

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> ret = new List<LogType>() { LogType.DEVICE_FAILURE
                                                         , LogType.NODE_FAULT
                                                         , LogType.SIGNAL_ALARM
                                                         , LogType.TAMPER_ALARM
                                                         , LogType.SIGNAL_RESTORE_ALARM
                                                         , LogType.DEVICE_OK};

                ret.AddRange(base.PossibleLogTypes);
                return ret;
            }
        }

        public override bool SetState(State state, int val)
        {
            bool ret = base.SetState(state, val);
            bool isActive = Tools.IntToBool(val);
            // Nothing is forwarded when the base rejects the change.
            if (ret)
            {
                if (state == State.alarmProgram)
                {
                    SetProgramAlarm(Id, isActive);
                }
            }
            return ret;
        }

        public void SetArmStateDetectors(SSWINPartitionSim partition, bool val)
        {
            // Collects SSWINDetector elements listed under the partition's parent and keeps only
            // those with the same PartitionNb. For example, arming partition 2 affects only
            // detectors whose PartitionNb is 2, even if other partitions share that parent.
            var list = AppObjects.Instance.GetSystemElemsOfType<SSWINDetector>(partition.ParentId).Where(x => x.PartitionNb == partition.PartitionNb).ToList();                        
            if (list != null)
            {
                // Uses the list overload of DoCommandSim, so all matched detectors receive the
                // same armed value in one call.
                this.DoCommandSim(list, State.armed, val);                
            }
        }

        public void SetArmStatePartition(long Id, bool val)
        {
            // Targets only the partition itself; detectors are armed separately through
            // SetArmStateDetectors.
            DoCommandSim(Id, State.armed, val);
        }

        /// <summary>
        /// Equality needs the same concrete type and the same Id.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            if (objectToCompare.GetType() == this.GetType())
            {
                return (objectToCompare.Id == this.Id);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Internal counterpart of the PPOZ zone alarm call, keyed by the partition's Id.
        /// </summary>
        internal void SetPartitionAlarmState(long Id, bool val)
        {
            DoCommandSim(Id, State.alarm, val);
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            DoCommandSim(Id, State.alarmProgram, val);
        }
    }
}
