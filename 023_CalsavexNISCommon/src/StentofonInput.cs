/*
 * Describes a Stentofon input with a MaxNb of 8, an on state and two audio log types added to
 * those of Input.
 */
using System;
using System.Collections.Generic;
using Logs.Enum;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class StentofonInput : Input
    {
        public StentofonInput()
        {
        }

        public StentofonInput(string name, int nb, long parentId)
                : base(name, nb, parentId)
        {
        }

        public override int MaxNb
        {
            get
            {
                return 8;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The on state comes before the base states in a new list built on each read.
                List<State> states = new List<State> { State.on };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The collection initializer copies the base types first and then appends the two
                // audio types, so the audio types come last. Classes in this set that build their
                // own list first put their types at the front instead.
                return new List<LogType>(base.PossibleLogTypes)
                        {                                
                                LogType.AudioPlayStart,
                                LogType.AudioPlayStop 
                        };
            }
        }
    }
}
