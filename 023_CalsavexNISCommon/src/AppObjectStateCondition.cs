/*
 * Tracks whether an application object's state has a given value. CanUseContext accepts an
 * AppObjectStateContext for the same object id and state. SetContext passes the context's integer
 * value to ChangeStateValue, which sets Active and reports whether it flipped. SetStateCondition
 * instead recomputes Active from the live object.
 */
using System;
using Calsavex.NIS.Common.BaseClasses;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AppObjectStateCondition : AppObjectConditionBase
    {
        public AppObjectStateCondition()
        {
        }

        public AppObjectStateCondition(long appObjectId, State appObjectState, int stateValue)
            : base(appObjectId)
        {
            AppObjectState = appObjectState;
            StateValue = stateValue;
        }

        public State AppObjectState { get; set; }

        public int StateValue { get; set; }

        public override bool CanUseContext(TriggerContextBase triggerContext)
        {
            var appObjectStateContext = triggerContext as AppObjectStateContext;

            return appObjectStateContext != null
                && AppObjectId == appObjectStateContext.Id
                && AppObjectState == appObjectStateContext.State;
        }

        public override void SetContext(TriggerContextBase triggerContext)
        {
            // The cast assumes CanUseContext accepted this context first; any other context type
            // throws InvalidCastException.
            var appObjectStateContext = (AppObjectStateContext)triggerContext;
            ChangeStateValue(appObjectStateContext.Value);
        }

        /// <summary>
        /// Возвращает, изменилось ли состояние объекта
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool ChangeStateValue(int value)
        {
            Active = StateValue == value;

            // LastActive starts null, so the first call always reports a change. Example:
            // StateValue 1 and value 1 give Active true and return true, and a second call with 1
            // returns false.
            var changed = LastActive != Active;
            LastActive = Active;
            return changed;
        }

        internal void SetStateCondition()
        {

            //воскрешение скрипта для виртуальных ШС поставленных под охрану
            var appObject = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(AppObjectId);
            if (appObject != null)
            {
                // Active becomes true when the integer form of HasActive for AppObjectState equals
                // StateValue. LastActive is left untouched, so the next ChangeStateValue compares
                // against the earlier value.
                Active = Common.Tools.BoolToInt(appObject.HasActive(AppObjectState)) == StateValue;
            }
            else
            {
                Active = false;
            }
        }

        public override bool Equals(ConditionToken other)
        {
            if (!(other is AppObjectStateCondition))
            {
                return false;
            }
            var au = ((AppObjectStateCondition)other);
            return AppObjectId == au.AppObjectId
                    && AppObjectState == au.AppObjectState
                    && StateValue == au.StateValue;
        }
    }
}
