/*
 * Digital input of the controller. It adds closed and on to the base states and input-on/off to
 * the base log types, uses the DigitalInput name key and caps its number at 4.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4InputDigital : Input
    {
       

        public LanControllerV4InputDigital()
        {
        }

        public LanControllerV4InputDigital(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
        }


        /// <summary>
        /// Mozliwe stany obiektu Wejscia cyfrowego.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Both lists are rebuilt on every read with this input's own entries first;
                // AddRange does not remove duplicates, so a base entry that repeats one of them
                // appears twice.
                var states = new List<State> { State.closed, State.on };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        public override string DefaultNameDictionaryKey
        {
            get { return "DigitalInput"; }
        }

        public override int MaxNb
        {
            // Upper limit for Nb, fixed at 4 for every instance.
            get { return 4; }
        }
     
        /// <summary>
        /// Jakie log'i alarmowe mozliwe sa do przypisania do zdarzen dla tego obiektu.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var logList = new List<LogType>
                                  {
                                      LogType.InputOn,
                                      LogType.InputOff
                                  };
                logList.AddRange(base.PossibleLogTypes);
                return logList;
            }
        }
    }
}
