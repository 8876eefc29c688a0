/*
 * Silver alarm logic engine type that adds nothing of its own. Its log types and states are the
 * base values copied into new lists, and its diagnostics and orders are inherited without an
 * override.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using Logs.Enum;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverAlarmLogicEngine : BellarelSilverDevice
    {
        #region Properties

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The base values are copied rather than returned directly, so edits to the result
                // never reach the base collection; PossibleStates does the same.
                List<LogType> result = new List<LogType>();
                result.AddRange(base.PossibleLogTypes);

                return result;
            }
        }

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> result = new List<State>();
                result.AddRange(base.PossibleStates);
                return result;
            }
        }

        #endregion

        #region Constructors

        public BellarelSilverAlarmLogicEngine()
        {
        }

        public BellarelSilverAlarmLogicEngine(long parentId, Bellarel.Common.Nodes.BellarelDeviceNode n) : base(parentId, n)
        {

        }

        #endregion
    }
}
