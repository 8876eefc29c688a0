/*
 * Element identified by a number under a parent; it adds the on state in front of the states its
 * base declares and builds a fresh list on each read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LinearElement : SystemElem
    {
        public int Nb { get; set; }

        public LinearElement() { }
        public LinearElement(string name, int nb, long parentId)
            : base(name, parentId)
        {
            Nb = nb;
        }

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
    }
}
