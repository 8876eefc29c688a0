/*
 * Silver audio multiplexer type that narrows the base reporting. It offers three fixed orders and
 * strips restore, tamper and alarm entries from the log types and states it inherits.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using Logs.Enum;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverAudioMUX : BellarelSilverDevice
    {
        #region Constructors

        public BellarelSilverAudioMUX() { }

        public BellarelSilverAudioMUX(long parentId, Bellarel.Common.Nodes.BellarelDeviceNode n) : base(parentId, n) { }

        #endregion

        #region Properties

        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Only these three orders are offered; base.PossibleOrders is not included.
                List<Order> result = new List<Order>()
                {
                    new Order(OrderKind.turnOffOutputs),
                    new Order(OrderKind.turnOnOutputs),
                    new Order(OrderKind.Informations)
                };

                return result;
            }
        }

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Starts from the base log types, then drops four. List.Remove takes out only the
                // first match and returns false when the value is absent, so a missing entry
                // causes no error.
                List<LogType> Result = new List<LogType>();
                Result.AddRange(base.PossibleLogTypes);
                Result.Remove(LogType.DamageRestore);
                Result.Remove(LogType.Tamper);
                Result.Remove(LogType.TamperRestore);
                Result.Remove(LogType.AlarmRestoreNormal);

                return Result;
            }
        }

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Alarm, damage and tamper states are removed the same way; every other base state
                // passes through.
                List<State> Result = new List<State>();
                Result.AddRange(base.PossibleStates);
                Result.Remove(State.alarm);
                Result.Remove(State.damage);
                Result.Remove(State.tamper);

                return Result;
            }
        }
        #endregion
    }
}
