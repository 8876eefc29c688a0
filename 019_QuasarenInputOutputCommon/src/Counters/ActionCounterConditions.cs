/*
 * Specialises the generic scenario condition list and its condition type for integer values, so
 * counters can hold per-scenario conditions.
 */
using System;
using Quasaren.InputOutputCommon.General;

namespace Quasaren.InputOutputCommon.Counters
{
    [Serializable]
    public class ActionCounterConditions : Conditions<ActionCounterCondition,int>
    {
    }


    [Serializable]
    public class ActionCounterCondition : Condition<int>
    {
        public ActionCounterCondition() { }
        public ActionCounterCondition(int ScenId) : base(ScenId) { }


    }
}
