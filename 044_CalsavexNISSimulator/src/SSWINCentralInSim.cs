/*
 * Simulated SSWIN central device that reports the same two Polon central states as the PPOZ
 * central, plus Polon central log types with one SSWIN user signal type among them. Both lists are
 * built anew on each get, with these entries ahead of the base class's. It also narrows identity
 * to an exact runtime type and an equal Id, so the simulator can tell this central apart from
 * another object that happens to share its Id.
 */
using System.Collections.Generic; 
using System.Collections;
using Logs.Enum;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Simulator
{
    public class SSWINCentralInSim : DeviceSim
    {
        public SSWINCentralInSim()
        {
        }
        public SSWINCentralInSim(string name, string ip, int port, string type)
            : base(name, ip, port, type)
        {

        }

        #region Properties
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Calsavex.NIS.Common.State> PossibleStates
        {
            get
            {
                // The Polon central in-state and general alarm come first, followed by the base
                // states.
                List<State> possibleStates = new List<Calsavex.NIS.Common.State>()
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
                // Six central log kinds, one of them SSWIN-specific, come first, followed by the
                // base log types.
                List<LogType> possibleLogType = new List<LogType>()
                {
                    LogType.PolonCentralSoftwareVersion,
                    LogType.PolonCentralUserSignalInputValue,
                    LogType.PolonCentralSystemCentralState,
                    LogType.SswinCentralUserSignalInputValue,
                    LogType.PolonCentralSystemTime,
                    LogType.PolonCentralDigitalInputActive
                };
                possibleLogType.AddRange(base.PossibleLogTypes);
                return possibleLogType;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Is the same if objects have the same type and the same Id
        /// </summary>
        /// <param name="objectToCompare"></param>
        /// <returns></returns>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // A subclass instance with the same Id does not count as the same, because the types
            // must be equal exactly; GetType is called on the argument, so it must not be null.
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }
        #endregion
    }
}
