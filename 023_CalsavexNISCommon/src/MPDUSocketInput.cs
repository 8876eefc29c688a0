using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Digital input of MPDU socket device
    /// </summary>
    [Serializable]
    public class MPDUSocketInput : Input
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public MPDUSocketInput()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Input name</param>
        /// <param name="nb">Input Nb</param>
        /// <param name="parentId">Parent id </param>
        public MPDUSocketInput(string name, int nb, long parentId) : base(name, nb, parentId)
        { }

        /// <summary>
        /// List of possible states
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            // Closed and on come first, then the base states are appended; a new list is built on
            // each read.
            get
            {
                List<State> possibleStates = new List<State>
                {
                    State.closed,
                    State.on,
                };
                possibleStates.AddRange(base.PossibleStates);

                return possibleStates;
            }
        }

        /// <summary>
        /// Default dictionary key for input
        /// </summary>
        public override string DefaultNameDictionaryKey { get { return "DigitalInput"; } }

        /// <summary>
        /// Maximum number
        /// </summary>
        public override int MaxNb { get { return 2; } }

        /// <summary>
        /// List of possible log types
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes 
        {
            get
            {
                // Input on and standby logs are added ahead of the base log types.
                List<LogType> possibleState = new List<LogType>
                (
                    new[]
                    {
                        LogType.INPUT_ON,
                        LogType.INPUT_STANDBY,
                    }
                );
                possibleState.AddRange(base.PossibleLogTypes);

                return possibleState;
            }
        }        
    }
}
