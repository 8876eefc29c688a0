/*
 * Simulated digital input on a LAN controller, built on Input. It adds the on state to the
 * inherited states and adjusts the log types, and identity is decided by runtime type and Id.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LANControllerInputSim : Input, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }
        public List<StateValueDouble> ListStateValueDouble { get; set; }

        public LANControllerInputSim() : base() { }

        public LANControllerInputSim(string name, int nb, long parentId) : base(name, nb, parentId) {
            ListStateValueDouble = new List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // on is placed before the inherited states; a duplicate is kept if the base also
                // lists on.
                List<State> list = new List<State>() {
                         State.on
                    };
                list.AddRange(base.PossibleStates);

                return list;

            }

        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                // The four added log types come first. The hardware-communication-loss type from
                // the base list is then removed.
                List<Logs.Enum.LogType> list = new List<Logs.Enum.LogType>() {
                       Logs.Enum.LogType.sabotage,Logs.Enum.LogType.troubleEnDefaut,Logs.Enum.LogType.inactive,Logs.Enum.LogType.inputActive
                    };

                list.AddRange(base.PossibleLogTypes);
                // List.Remove drops only the first occurrence, so a repeated entry would survive.
                list.Remove(Logs.Enum.LogType.lossOfHardwareCommunicationWithTheControlPanel);
                return list;

            }

        }
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Equal only for the exact same runtime type and Id.
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }

    }

}
