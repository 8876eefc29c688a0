/*
 * Digital input of a LANController, limited to numbers up to 4 to match the di0 to di3 elements
 * its parent polls. It adds its own states and log types in front of the base lists.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LANControllerInput : Input
    {
        public LANControllerInput() { }

        public LANControllerInput(string name, int nb, long parentId) : base(name, nb, parentId) { }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // closed and on are listed ahead of the base states, and a new list is built on
                // every read.
                var tStates = new List<State>() { State.closed, State.on };
                tStates.AddRange(base.PossibleStates);
                return tStates;
            }
        }
        public override string DefaultNameDictionaryKey
        {
            get
            {
                return "DigitalInput";
            }
        }

        public override int MaxNb
        {
            get
            {
                return 4;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // mOpened and mClosed come first, followed by the base log types.
                var logTypes = new List<LogType>() { LogType.mOpened, LogType.mClosed };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
    }
}
