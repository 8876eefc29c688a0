/*
 * Condition on one state of an application object, with StateValue selecting which value counts as
 * active.
 */
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Условие, сработавшее при входе на границу состояния объекта
    /// </summary>
    [Serializable]
    public class ScenarioCondition : ScenarioConditionBase
    {
        public State AppObjectState { get; set; }
        public int StateValue { get; set; }

        public ScenarioCondition()
        {
        }
        public ScenarioCondition(int appObjectId, State appObjectState, int stateValue)
            : base(appObjectId)
        {
            AppObjectState = appObjectState;
            StateValue = stateValue;
        }

        internal bool YourStateHasChanged(int value)
        {
            // Active is true only when the reported value equals StateValue.
            Active = StateValue == value;
            // Reports a change only on an active-to-inactive transition. Example: with StateValue
            // 1, the values 1 then 0 return false then true.
            var changed = LastActive && !Active;
            LastActive = Active;
            return changed;
        }
    }
}
