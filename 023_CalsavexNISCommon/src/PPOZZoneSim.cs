/*
 * Simulated zone sitting between PPOZDetectorSim children and a PPOZCentral parent.
 * SetProgramAlarm relays whatever Id it receives to its parent through SimulatorAlarmHelper. A
 * detector's program alarm therefore passes through unchanged, while the zone's own alarmProgram
 * change relays the zone's Id. Other state changes on the zone are not forwarded here.
 */
using System;
using System.Collections.Generic;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PPOZZoneSim : PolonZone, IProgramAlarm, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public List<StateValueDouble> ListStateValueDouble { get; set; }

        public PPOZZoneSim()
            : base()
        {
        }

        public PPOZZoneSim(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
            // Only this constructor creates the list; the parameterless one leaves it null for XML
            // loading.
            ListStateValueDouble = new List<StateValueDouble>();
        }

        public override bool SetState(State state, int val)
        {
            bool isActive = Tools.IntToBool(val);
            bool ret = base.SetState(state, val);
            // Relays only after the base accepts the new state.
            if (ret)
            {
                if (state == State.alarmProgram)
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
                List<LogType> ret = new List<LogType>() { LogType.SIGNAL_ALARM
                                                        , LogType.ACU_ONLINE
                                                        , LogType.ACU_OFFLINE
                                                        , LogType.SIGNAL_RESTORE_ALARM}; 
                ret.AddRange(base.PossibleLogTypes);
                return ret;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Matching needs the same concrete type and Id; a null argument throws on GetType.
            if (objectToCompare.GetType() == this.GetType())
            {
                return (objectToCompare.Id == this.Id);
            }
            else
            {
                return false;
            }
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            // Forwards the received Id, not the zone's own, to the parent found by ParentId.
            SimulatorAlarmHelper.SetProgramAlarmInChildren(Id, ParentId, val);
        }
    }
}
