/*
 * Door type built by KaDeControlerD.MakeDoor. It keeps the base states, adds one state group, and
 * puts alarm and open-too-long log types ahead of the base log types.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeDoorD : KaDeDoorBase
    {
        #region Constructors

        public KaDeDoorD() : base() { }

        public KaDeDoorD(string name, int doorNb, long contId, long parentId) : base(name, doorNb, contId, parentId) { }

        #endregion        

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Returns a copy of the base states with nothing added.
                List<State> ls = new List<State>();
                ls.AddRange(base.PossibleStates);
                return ls;
            }
        }

        public override IEnumerable<List<State>> GetPossiblePairState()
        {
            foreach (List<State> parentPair in base.GetPossiblePairState())
            {
                yield return parentPair;
            }
            // After every base pair, one more group ties connected, locked and closed together,
            // matching the locked and closed states KaDeControlerD sets from door events.
            yield return new List<State>() { State.connected, State.locked, State.closed };
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The four door-specific types come first, followed by the base list. A new list
                // is built on each read.
                List<LogType> lg = new List<LogType> { LogType.ReaderInAlarmState, LogType.DoorOpenTooLongAlarmEnd, LogType.DoorOpenTooLongAlarmBegin, LogType.ReaderAlarmStatusReset };
                lg.AddRange(base.PossibleLogTypes);
                return lg;
            }
        }
    }
}
