/*
 * Describes one keypad of a Galaxy panel as a child system element of that panel.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyKeypad : SystemElem,IGalaxyElement
    {
        public GalaxyKeypad()
        {
        }
        public GalaxyKeypad(string name, long parentId, int keypadNb)
            : base(name, parentId)
        {
            this.KeypadNb = keypadNb;
        }

        public int KeypadNb { get; set; }
        /// <summary>
        /// Computed on every read from KeypadNb through GalaxyTool, so it never needs to be set on
        /// its own.
        /// </summary>
        public int GalaxyKeypadNb { get { return GalaxyTool.ConvertKeypadNbToGalaxyNb(KeypadNb); } }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                return new List<Logs.Enum.LogType>() { Logs.Enum.LogType.keyStroke, Logs.Enum.LogType.forgottenCall };
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Alarm is placed ahead of the states inherited from SystemElem.
                List<State> states = new List<State>() { State.alarm };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }
        /// <summary>
        /// Returns ParentId, the parent id given to the constructor.
        /// </summary>
        public long GetParentId()
        {
            return this.ParentId;
        }
    }
}
