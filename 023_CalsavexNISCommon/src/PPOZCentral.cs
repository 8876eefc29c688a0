/*
 * Simulated central built on SimulatorServer. It adds alarm and damage to the base states and five
 * log types to the base log types. Zones and detectors call SetProgramAlarm and SetZoneAlarmState
 * with their own ids, so this class is where child alarm changes become DoCommandSim calls.
 * SetState also forwards a program-alarm change on the central itself, but only after the base
 * accepts it.
 */
using System;
using System.Collections.Generic;
using Logs.Enum;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PPOZCentral : SimulatorServer, IProgramAlarm, ISimulator, INotLicensed
    {
        /// <summary>
        /// XmlIgnore keeps this runtime flag out of the XML form.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }        
        
        public List<StateValueDouble> ListStateValueDouble { get; set; }
        
        /// <summary>
        /// Unlike the other constructor, this leaves ListStateValueDouble null; XmlSerializer needs
        /// a parameterless constructor.
        /// </summary>
        public PPOZCentral()
            : base()
        {            
        }

        public PPOZCentral(string name, string ip, int port, string type)
            : base(name, ip, port, type)
        {
            ListStateValueDouble = new List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The central's own states come first, followed by whatever the base allows.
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
                List<LogType> ret = new List<LogType>() { LogType.NODE_FAULT
                                                         , LogType.SIGNAL_ALARM
                                                         , LogType.DEVICE_FAILURE
                                                         , LogType.SIGNAL_RESTORE_ALARM
                                                         , LogType.DEVICE_OK };

                ret.AddRange(base.PossibleLogTypes);
                return ret;
            }
        }

        public override bool SetState(State state, int val)
        {
            bool isActive = Tools.IntToBool(val);
            bool ret = base.SetState(state, val);
            // Nothing is forwarded when the base rejects the state change.
            if (ret)
            {
                if (state == State.alarmProgram)
                {
                    // Passes the central's own Id, so the command targets the central itself.
                    SetProgramAlarm(Id, isActive);
                }
            }
            return ret;
        }
        public void SetProgramAlarm(long Id, bool val)
        {
            DoCommandSim(Id, State.alarmProgram, val);
        }

        /// <summary>
        /// Internal; PPOZDetectorSim calls it with a zone's Id to switch that zone's alarm.
        /// </summary>
        internal void SetZoneAlarmState(long Id, bool val)
        {
            DoCommandSim(Id, State.alarm, val);
        }
    }
}
