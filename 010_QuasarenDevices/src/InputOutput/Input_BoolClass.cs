using System;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Interfaces.InputOutput;

namespace Quasaren.InputOutputModule.InputOutputEngine
{
    /// <summary>
    /// A yes/no input of the scenario engine. It pulses (HighImpuls, once) when its condition
    /// turns true and reads LowImpuls otherwise. In external condition mode the condition is not
    /// polled: the owner reports each occurrence with SetOnChangesState.
    /// </summary>
    [Serializable]
    public abstract class Input_BoolClass : IInputBoolElement
    {
        [NonSerialized]
        private bool lastCondition;
        [NonSerialized]
        private bool changesState;
        private DateTime lastOnStamp = DateTime.MinValue;
        private readonly object syncRoot = new object();

        protected abstract bool externalConditionMode { get; }

        protected abstract bool CheckCondition();

        public abstract string NameElement { get; }

        public virtual string DescriptionElement
        {
            get { return NameElement; }
        }

        public DateTime LastOnStamp
        {
            get { return lastOnStamp; }
        }

        /// <summary>
        /// Reports one occurrence; the next read of IsOn pulses.
        /// </summary>
        public void SetOnChangesState()
        {
            lock (syncRoot)
            {
                changesState = true;
                lastOnStamp = DateTime.Now;
            }
        }

        public InputOutputState IsOn
        {
            get
            {
                lock (syncRoot)
                {
                    if (externalConditionMode)
                    {
                        bool pulse = changesState;
                        changesState = false;
                        return pulse ? InputOutputState.HighImpuls : InputOutputState.LowImpuls;
                    }

                    bool condition = CheckCondition();
                    if (condition == lastCondition)
                        return InputOutputState.LowImpuls;
                    lastCondition = condition;
                    if (!condition)
                        return InputOutputState.LowImpuls;
                    lastOnStamp = DateTime.Now;
                    return InputOutputState.HighImpuls;
                }
            }
        }
    }
}
