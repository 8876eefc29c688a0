/*
 * Describes an ACR4001 element on a Polon 6000 line. It takes all its behaviour from
 * Polon6000SimpleLinearElement and only narrows what it can show, dropping the deviceOn state and
 * the AnalogOutputSwitchedOff log type from the inherited lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Utilities;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;
using Res = Translation.dictionary;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class PolonACR4001_6000 : Polon6000SimpleLinearElement
    {
        public PolonACR4001_6000()
        {
        }

        /// <summary>
        /// The element is built either from Modbus configuration or, with the constructor below,
        /// from an XML line element.
        /// </summary>
        public PolonACR4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param,Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus) { }

        /// <summary>
        /// When create element by original polon
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="param"></param>
        public PolonACR4001_6000(long parentId,XmlPolonLineElement param)
            : base(parentId, param) { }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                // List.Remove drops the first match and does nothing if the base list lacks the
                // entry.
                states.Remove(State.deviceOn);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes 
        {
            get 
            {
                List<Logs.Enum.LogType> logTypes = new List<Logs.Enum.LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                // Removed from the new list only, so the base class result is left as it was.
                logTypes.Remove(Logs.Enum.LogType.AnalogOutputSwitchedOff);
                return logTypes;
            }
        }
    }
}
