/*
 * Simulated detector that belongs to a PPOZZoneSim, which in turn belongs to a PPOZCentral. When
 * its alarm state changes, it looks up its zone and then the zone's central through AppObjects,
 * and asks the central to set the zone's alarm. Turning the alarm on is always forwarded. Turning
 * it off is forwarded only when no detector in the zone still reports alarm. Program-alarm changes
 * are passed up through SimulatorAlarmHelper to the zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PPOZDetectorSim : PolonFireDetector, ILogicalChild, IProgramAlarm, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public List<StateValueDouble> ListStateValueDouble { get; set; }

        public PPOZDetectorSim()
            : base()
        {
        }

        public PPOZDetectorSim(string name, int nb, long parentId, int loopNb)
            : base(name, nb, parentId, loopNb)
        {
            ListStateValueDouble = new List<StateValueDouble>();
        }

        public override bool SetState(State state, int val)
        {
            bool isActive = Tools.IntToBool(val);
            // The forwarding below runs only after the base has accepted and applied the change.
            bool ret = base.SetState(state, val);
            if (ret)
            {
                if (state == State.alarm)
                {
                    SetZoneAlarmState(val);
                }
                else if (state == State.alarmProgram)
                {
                    SetProgramAlarm(Id, isActive);
                }
            }
            return ret;
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> ret = new List<LogType>() { LogType.ACU_ONLINE
                                                        , LogType.ACU_OFFLINE};

                ret.AddRange(base.PossibleLogTypes);
                return ret;
            }
        }

        private void SetZoneAlarmState(int val)
        {
            bool isActive = Tools.IntToBool(val);
            // If the parent is not a PPOZZoneSim, or the zone's parent is not a PPOZCentral,
            // nothing is forwarded.
            AppObject appObject = AppObjects.Instance.GetAppObjectById(this.ParentId);
            if (appObject is PPOZZoneSim)
            {
                PPOZZoneSim zone = appObject as PPOZZoneSim;
                if (zone != null)
                {
                    // Example: detector A clears while detector B in the same zone is still in
                    // alarm. CheckIfAnotherInAlarm returns true, so the zone keeps its alarm.
                    if (isActive || !CheckIfAnotherInAlarm(zone))
                    {
                        AppObject zoneAppObj = AppObjects.Instance.GetAppObjectById(zone.ParentId);
                        if (zoneAppObj is PPOZCentral)
                        {
                            PPOZCentral central = (PPOZCentral)zoneAppObj;
                            central.SetZoneAlarmState(zone.Id, isActive);
                        }
                    }
                }
            }
        }

        private bool CheckIfAnotherInAlarm(PPOZZoneSim zone)
        {
            // Asks for all detectors listed under the zone's Id, which can include this detector
            // itself.
            List<PPOZDetectorSim> detectors = AppObjects.Instance.GetSystemElemsOfType<PPOZDetectorSim>(zone.Id).ToList();

            if (detectors != null)
            {
                // The integer that marks an active state; a detector counts as in alarm only when
                // its value equals it exactly.
                int alarmRestore = Tools.BoolToInt(true);
                foreach (PPOZDetectorSim det in detectors)
                {
                    if (det.States[State.alarm] == alarmRestore)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Equal only for the same concrete type and the same Id. A null argument throws when
        /// GetType is called on it.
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
        /// Maps the logical parent straight onto ParentId, so the two always match.
        /// </summary>
        public long LogicalParentID
        {
            get
            {
                return this.ParentId;
            }
            set
            {
                this.ParentId = value;
            }
        }

        public Type TypeofParent
        {
            get
            {
                return typeof(PPOZZoneSim);
            }
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            // Trace: the helper finds the parent zone and calls zone.SetProgramAlarm with this
            // detector's Id. The zone relays that same Id to its central, which issues
            // DoCommandSim for this detector.
            SimulatorAlarmHelper.SetProgramAlarmInChildren(Id, ParentId, val);
        }
    }
}
