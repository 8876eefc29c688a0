/*
 * Defines a floor location that adds nothing of its own: its log types and states are new copies
 * of the base location lists, so alarm, command and offline handling all come from the base class.
 */
using System;
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Этаж, не классифицированный
    /// </summary>
    [Serializable]
    public class AscomNismFloor : AscomNismLocation
    {
        public AscomNismFloor() {}
        public AscomNismFloor(string name, Int64 parentId) : base(name, parentId) { }

        #region // Logs       
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // A new list per call means a caller that edits the result never touches another
                // caller's list.
                var possibleLogTypes = new List<LogType>();
                possibleLogTypes.AddRange(base.PossibleLogTypes);
                return possibleLogTypes;
            }
        }
        #endregion

        #region // States
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var possibleStates = new List<State>();
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }
        #endregion
    }
}
