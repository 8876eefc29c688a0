/*
 * Describes a card reader element with a number and with on, access-granted and access-denied
 * states.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Reader : SystemElem
    {
        public int Nb { get; set; }

        public Reader()
        {
        }

        public Reader(string name, int nb, long parentId)
                : base(name, parentId)
        {
            this.Nb = nb;
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // A new list is built on each read, with the reader states first and then the base
                // states.
                List<State> states = new List<State> { State.on, State.accessGranted, State.accessDenied };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Any Reader with the same Nb matches, whatever its Id or parent. A null object or any
            // other type never matches.
            return (objectToCompare is Reader) && ((objectToCompare as Reader).Nb == this.Nb);
        }
    }
}
