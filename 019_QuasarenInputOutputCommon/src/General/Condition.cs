/*
 * Base for one scenario-bound condition that holds a comparison value, an on/off state and the
 * time it last turned on. The parameterless constructor leaves scenarioId at -1 and the stamp at
 * creation time. The ScenId constructor sets the scenario and resets the stamp to
 * DateTime.MinValue. TriggerOn sets the state to On and records the current time, while IsOn can
 * also be set directly from outside.
 */
using System;
using Quasaren.InputOutputCommon.Interface;
using Quasaren.Common.Enums.InputOutput;

namespace Quasaren.InputOutputCommon.General
{
    [Serializable]
    public abstract class Condition<T> : ICondition<T> where T : IComparable
    {
        private T conditionValue;
        private DateTime lastOnStamp = DateTime.Now;
        private InputOutputState isOn = InputOutputState.Off;
        private int scenarioId = -1;

        public Condition() { }
        public Condition(int ScenId) : this()
        {
            scenarioId = ScenId;
            lastOnStamp = DateTime.MinValue;
        }

        public int ScenarioId
        {
            get
            {
                return scenarioId;
            }
        }

        public DateTime LastOnStamp
        {
            get
            {
                return lastOnStamp;
            }
        }

        public InputOutputState IsOn
        {
            get
            {
                return isOn;
            }
            set
            {
                isOn = value;
            }
        }

        public void TriggerOn()
        {
            isOn = InputOutputState.On;
            lastOnStamp = DateTime.Now;
        }

        public T ConditionValue
        {
            get
            {
                return conditionValue;
            }
            set
            {
                conditionValue = value;
            }
        }
    }
}
