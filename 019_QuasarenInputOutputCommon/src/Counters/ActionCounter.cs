/*
 * Holds a named integer counter that operations raise, lower, set or reset, with every change
 * routed through the CounterValue setter. That setter can reset the value to zero once it passes
 * MaxCountValue, then passes the new value to the conditions object. IsOn and LastOnStamp later
 * query that object for the scenario read from the global engine. ExecuteSelectedAction and
 * SetValueManual write the result to the application log, while SetValueWithoutLog does not.
 * CreateWorkingOrClientCopy produces a separate copy of the counter.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Static;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quasaren.InputOutputCommon.Counters
{
    [Serializable]
    public class ActionCounter : QuasarenObject, IStreamListIOElement, IInput_ActionCounter
    {

        [Obsolete("Korzysta ze zmiennej globalnej powiązanej z inną klasą")]
        public int GetScenarioID_FromPosssEngine
        {
            get { return Quasaren.Common.Root.PosssEngine.GetScenario(); }
        }

        /// <summary>
        /// The backing field is NonSerialized, so it is null after deserialization; the getter
        /// turns null into an empty string so callers never receive null.
        /// </summary>
        public string ServerIp
        {
            get
            {
                if (serverIp == null) serverIp = "";
                return serverIp;
            }
            set
            {
                serverIp = value;
            }
        }

        /// <summary>
        /// Passing -1 makes the id fall back to QuasarenId.
        /// </summary>
        public ActionCounter() : this(-1) { }

        [NonSerialized]
        public string serverIp = "";

        private string name;
        private int counterValue;
        private bool autoReset = true;
        private int maxCounterValue;
        private List<int> cameraIdList = new List<int>();
        private ActionCounterConditions conditions = new ActionCounterConditions();
        private int id;

        public ActionCounter(int prevId = -1)
        {
            name = "default";
            // With the default maximum of Int32.MaxValue no int can exceed it, so auto-reset only
            // takes effect after MaxCountValue is lowered.
            maxCounterValue = Int32.MaxValue;
            counterValue = 0;
            cameraIdList = new List<int>();
            // Only a positive previous id is kept. Zero or negative uses the current QuasarenId.
            if (prevId > 0)
                id = prevId;
            else
                id = QuasarenId;
        }

        /// <summary>
        /// Passes Id to the constructor so a positive id is kept. ToList gives the copy its own
        /// camera list, so the two counters do not share it. counterValue is assigned directly, so
        /// the copy neither resets nor updates conditions. Condition and ServerIp are not copied,
        /// and the copy starts with a fresh conditions object.
        /// </summary>
        public ActionCounter CreateWorkingOrClientCopy()
        {
            var clonedQuasarenObject = new ActionCounter(this.Id)
            {
                QuasarenId = this.QuasarenId,
                Name = this.Name,
                MaxCountValue = this.MaxCountValue,
                counterValue = this.counterValue,
                CameraIdList = this.CameraIdList.ToList(),
                autoReset = this.autoReset
            };
            return clonedQuasarenObject;
        }

        public override string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string CounterValueWithDescription
        {
            get
            {
                // For example, name "default" and value 3 give "default: 3".
                return name + ": " + counterValue;
            }
        }

        public int MaxCountValue
        {
            get { return maxCounterValue; }
            set { maxCounterValue = value; }
        }

        public int CounterValue
        {
            get { return counterValue; }
            set
            {
                counterValue = value;
                CheckCounterAfterChangeValue();
            } 
        }

        /// <summary>
        /// When auto-reset fires, Reset goes back through the setter, so this method runs again for
        /// zero before the outer call continues with counterValue already zero. For example, with
        /// maximum 5, setting 6 leaves 0 and UpdateState receives 0 twice.
        /// </summary>
        void CheckCounterAfterChangeValue()
        {
            if (autoReset)
                if (counterValue > maxCounterValue) Reset();

            Condition.UpdateState(counterValue);
        }

        public List<int> CameraIdList
        {
            get
            {
                // Recreated on demand so a null from deserialization or from the setter never
                // reaches callers.
                if (cameraIdList == null) cameraIdList = new List<int>();
                return cameraIdList;
            }
            set
            {
                cameraIdList = value;
            }
        }

        public ActionCounterConditions Condition
        {
            get
            {
                // Same on-demand creation as the camera list, so Condition is never null when
                // CheckCounterAfterChangeValue or IsOn uses it.
                if (conditions == null) conditions = new ActionCounterConditions();
                return conditions;
            }
            set
            {
                conditions = value;
            }
        }

        private void Increment()
        {
            CounterValue++;
        }

        private void Decrement()
        {
            // Only the upper bound is checked, so decrementing below zero is allowed and gives
            // negative values.
            CounterValue--;
        }

        private void Reset()
        {
            CounterValue = 0;
        }

        private void SetValue(int value)
        {
            CounterValue = value;
        }

        public void SetValueManual(int value)
        {
            CounterValue = value;
            Log(CounterValueWithDescription + " [ " + StaticTexts.text_manual + " ]");
        }

        public void SetValueWithoutLog(int value)
        {
            CounterValue = value;
        }

        public void ExecuteSelectedAction(ActionCounterOutputOperationType operationType, int? optionalParameter = null)
        {
            switch (operationType)
            {
                case ActionCounterOutputOperationType.Increment:
                    Increment();
                    break;
                case ActionCounterOutputOperationType.Decrement:
                    Decrement();
                    break;
                case ActionCounterOutputOperationType.SetValue:
                    // A SetValue without a parameter changes nothing but is still logged below.
                    if (optionalParameter != null) SetValue(optionalParameter.Value);
                    break;
                case ActionCounterOutputOperationType.Reset:
                    Reset();
                    break;
            }
            // Runs for every operation type, including ones no case matches, and logs the current
            // value.
            Log(CounterValueWithDescription);
        }

        public override string ToString() { return Name; }

        #region IInput_SystemInformation

        public int Id
        {
            get
            {
                // Zero is treated as unset and re-read from QuasarenId on access.
                if (id == 0) id = QuasarenId;
                return id;
            }
            set { id = value; }
        }

        public string NameElement { get { return Name; } }
        public string DescriptionElement { get { return Name; } }

        public InputOutputState IsOn
        {
            get
            {
                // A Closed state is reported once: it is switched back to Open for this scenario
                // before returning, so the next read gives Open until the conditions close again.
                if (Condition.GetIsOn(GetScenarioID_FromPosssEngine, counterValue) == InputOutputState.Closed)
                {
                    Condition.SetIsOn(GetScenarioID_FromPosssEngine, InputOutputState.Open);
                    return InputOutputState.Closed;
                }
                return InputOutputState.Open;
            }
        }

        public DateTime LastOnStamp
        {
            get { return Condition.LastOnStamp(GetScenarioID_FromPosssEngine); }
        }

        #endregion

        #region BaseQuasarenObject

        public override string CloseInit(Common.Interfaces.ICmd cmd)
        {
            // Both init hooks only return fixed text and change no state.
            return "close init";
        }

        public override string OpenInit(Common.Interfaces.ICmd cmd)
        {
            return "open init";
        }

        protected virtual void Log(String Text)
        {
            // Every entry goes out with urgent priority under the counter log type.
            Quasaren.Common.Root.LogApplication(Text, Priority.Urgent, LogType.System_Automat_Counter);
        }

        #endregion

    }
}
