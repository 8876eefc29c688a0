/*
 * Keeps a list of scenario conditions and answers queries on it by scenario id and value.
 * UpdateState turns on every condition whose value equals the given one, whatever its scenario.
 * GetIsOn then reports the state of the first condition that matches both the scenario and the
 * value, and Off when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasaren.InputOutputCommon.Interface;
using Quasaren.Common.Enums.InputOutput;

namespace Quasaren.InputOutputCommon.General
{
    [Serializable]
    public class Conditions<T, T2> where T : ICondition<T2> where T2 : IComparable
    {
        private List<T> list = new List<T>();

        public List<T> List
        {
            get
            {
                // When the field is null, a new empty list is returned on each call and never
                // stored, so items added to it are not kept.
                return list ?? new List<T>();
            }
            set
            {
                list = value;
            }
        }

        public T GetCondition(int scenarioId)
        {
            T condition = List.FirstOrDefault(a => a.ScenarioId == scenarioId);
            return condition;
        }

        public void UpdateState(T2 value)
        {
            foreach (T i in List)
            {
                if (i.ConditionValue.Equals(value))
                    i.TriggerOn();
            }
        }

        public InputOutputState GetIsOn(int scenarioId, T2 counterValue)
        {
            foreach (T i in List)
            {
                if (i.ConditionValue.Equals(counterValue))
                    if (i.ScenarioId == scenarioId)
                        return i.IsOn;
            }
            return InputOutputState.Off;
        }

        /// <summary>
        /// Sets the state on every condition of the scenario, not just the first.
        /// </summary>
        public void SetIsOn(int scenarioId, InputOutputState state)
        {
            foreach (T i in List)
                if (i.ScenarioId == scenarioId)
                    i.IsOn = state;
        }

        /// <summary>
        /// Gives the stamp of the first condition for the scenario, or DateTime.MinValue when the
        /// scenario has none.
        /// </summary>
        public DateTime LastOnStamp(int scenarioId)
        {
            foreach (T i in List)
                if (i.ScenarioId == scenarioId)
                    return i.LastOnStamp;
            return DateTime.MinValue;
        }
    }
}
