/*
 * Simulated PPOZ central device that adds two Polon central states and five Polon central log
 * types to those of DeviceSim. Both lists are rebuilt on each get, with the central-specific
 * entries first and the base entries after them, and neither is written by XML serialization.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common;
using Logs.Enum;

namespace Calsavex.NIS.Simulator
{
    [Serializable]
    public class PPOZCentralInSim : DeviceSim
    {
        public PPOZCentralInSim()
        { }
        public PPOZCentralInSim(string name, string ip, int port, string type)
            : base(name, ip, port, type)
        {

        }

        #region Properties
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The central in-state and general alarm come first, followed by the base states.
                List<Calsavex.NIS.Common.State> possibleStates = new List<Calsavex.NIS.Common.State>()
                {
                    State.PolonCentralInState,
                    State.PolonCentralGeneralAlarm
                };
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The five Polon central log kinds come first, followed by the base log types.
                List<LogType> possibleLogType = new List<LogType>()
                {
                    LogType.PolonCentralUserSignalInputValue,
                    LogType.PolonCentralSystemCentralState,
                    LogType.PolonCentralSoftwareVersion,
                    LogType.PolonCentralSystemTime,
                    LogType.PolonCentralDigitalInputActive
                };
                possibleLogType.AddRange(base.PossibleLogTypes);
                return possibleLogType;
            }
        }
        #endregion
    }
}
