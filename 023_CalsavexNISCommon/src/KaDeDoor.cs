using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Class KaDe door for the software
    /// </summary>
    [Serializable]
    public class KaDeDoor: KaDeDoorBase
    {
        /// <summary>
        /// Constructor of class KaDe Door
        /// </summary>
        public KaDeDoor() : base()
        {

        }

        /// <summary>
        /// Constructor of class KaDe Door
        /// </summary>
        public KaDeDoor(string name, int doorNb, long contId, long parentId) : 
            base(name, doorNb, contId, parentId)
        {

        }

        /// <summary>
        /// Possible states of a Kade door
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // accessGranted is added first, then removed states are filtered out of the
                // inherited list.
                List<State> states = new List<State>();
                states.Add(State.accessGranted);
                states.AddRange(base.PossibleStates);
                states.Remove(State.alarm);
                states.Remove(State.closed);
                states.Remove(State.locked);
                states.Remove(State.openToLong);
                return states;
            }
        }

        /// <summary>
        /// Set the state of a KaDe door close after 5 seconds
        /// </summary>
        public override void ReturnAfter5Sec()
        {
            base.ReturnAfter5Sec();
            // accessGranted is also cleared, because this door adds that state.
            Kernel.Instance.SetState(this, State.accessGranted, false);
        }
    }
}
