/*
 * Simulated CCTV input that adds the on state and a few input-specific log types to what its base
 * offers. It treats two objects as the same only when their runtime type and Id both match.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CCTVInputSim : Input, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public System.Collections.Generic.List<StateValueDouble> ListStateValueDouble { get; set; }

        public CCTVInputSim()
        {

        }

        public CCTVInputSim(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
            ListStateValueDouble = new System.Collections.Generic.List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<State> PossibleStates
        {
            get
            {
                // On is listed ahead of the inherited states.
                var list = new System.Collections.Generic.List<State>()
                {State.on};
                list.AddRange(base.PossibleStates);
                return list;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var list = new System.Collections.Generic.List<Logs.Enum.LogType>() {
                    Logs.Enum.LogType.key_Pressed ,
                    Logs.Enum.LogType.stateAtStart ,
                    Logs.Enum.LogType.noise,
                    Logs.Enum.LogType.waiting};
                // Forced is removed after merging, so it is left out even if the base lists it.
                // List.Remove drops only the first occurrence.
                list.AddRange(base.PossibleLogTypes);
                list.Remove(Logs.Enum.LogType.forced);
                return list;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // A subclass instance with the same Id is not the same, because the exact runtime
            // types must match.
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }
    }
}
