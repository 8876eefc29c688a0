/*
 * Numbered output that adds the on state to its base states and uses "Output" as its default name
 * key.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Output : SimpleElemWithNb
    {
        public Output() { }
        public Output(string name, int nb, long parentId) : base(name, nb, parentId) { }
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State> { State.on };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Identity is the output number alone: any Output with an equal Nb counts as the same,
            // whatever its name or parent.
            return (objectToCompare is Output) && ((objectToCompare as Output).Nb == Nb);
        }

        public override string DefaultNameDictionaryKey
        {
            get { return "Output"; }
        }
    }
}
