/*
 * Models an analog measurement point. A raw reading is converted by whichever output calculator is
 * set, then sorted into one of five bands (minimum, low, medium, high, maximum) bounded by Min,
 * Low, High and Max. SetValue runs the conversion, and SetState(double) moves between bands with
 * hysteresis, reporting each band change to the Kernel as a state switch plus a device log.
 * CalculateAnglePercent maps the value onto a 0–100 scale with out-of-range markers. CurrentState
 * links these steps: when SetState(State,int) leaves it at connected, the next reading skips
 * hysteresis. The IMeasurement members copy or merge measurement data taken from other objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using Calsavex.NIS.Common.Essential.MeasureData;
using Utilities.StaticClasses;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AnalogInput : SystemElem, ISetValueChanged, IMeasurment
    {
        #region Members
        public int Nb { get; set; }

        public BaseCalculateOutputValue CalculateOutput { get; set; }
        public CalculateOutputMPDU CalculateOutputMPDU { get; set; }
        public LanControllerV4CalculateOutput LanControllerV4CalculateOutput { get; set; }
        
        

        public double Min { get; set; }
        public double Low { get; set; }
        public double High { get; set; }
        public double Max { get; set; }
        public string Unit { get; set; }
        public double Value { get; set; }
        public double AnglePercent { get; set; }
        public double Hysteresis { get; set; }
        #endregion
        #region Constructors
        public AnalogInput()
        {
        }

        public AnalogInput(string name, int nb, long parentId)
            : base(name, parentId)
        {
            Nb = nb;
        }

        #endregion
        /// <summary>
        /// This branch runs when the connected state arrives with value 0 and the input is not
        /// already marked connected. The current band state is first cleared with value 0, then
        /// CurrentState becomes connected, so the next SetValue sorts the reading afresh instead of
        /// applying hysteresis to the old band.
        /// </summary>
        public override bool SetState(State state, int val)
        {
            if (state == State.connected && val == 0 && CurrentState != State.connected)
            {
                base.SetState(CurrentState, 0);
                CurrentState = State.connected;
            }

            return base.SetState(state, val);
        }

        public string GetMeasureNameByUnit()
        {
            // Any unit other than the six listed yields an empty string.
            string measureName = "";
            switch (Unit)
            {
                case "°C":
                    measureName = "Temperature";
                    break;
                case "%":
                    measureName = "Humidity";
                    break;
                case "A":
                    measureName = "Amperage";
                    break;
                case "V":
                    measureName = "Voltage";
                    break;
                case "D":
                    measureName = "Dew point";
                    break;
                case "hPa":
                    measureName = "Pressure";
                    break;
                default:
                    break;
                    
            }
            return measureName;
        }

        #region Methods

        public override void SetValue(double value)
        {
            // Only the first calculator that is set is used, checked in the order general, MPDU,
            // LanControllerV4. When none is set, the raw value is dropped and nothing changes.
            // SetState runs before Value is assigned, so Value still holds the previous reading
            // while the band changes.
            if (CalculateOutput != null)
            {
                double newAnalogInputValue = CalculateOutputValue(value);
                SetState(newAnalogInputValue);
                AnglePercent = CalculateAnglePercent(newAnalogInputValue);
                Value = newAnalogInputValue;
            }
            else if (CalculateOutputMPDU != null)
            {
                double newAnalogInputValue = CalculateOutputValueMPDU(value);
                SetState(newAnalogInputValue);
                AnglePercent = CalculateAnglePercent(newAnalogInputValue);
                Value = newAnalogInputValue;
            }
            else if (LanControllerV4CalculateOutput != null)
            {
                double newAnalogInputValue = CalculateOutputValueLK4(value);
                SetState(newAnalogInputValue);
                AnglePercent = CalculateAnglePercent(newAnalogInputValue);
                Value = newAnalogInputValue;
            }
        }

        public void SetCalculationOutputAlgorithm(BaseCalculateOutputValue calc)
        {
            CalculateOutput = calc;
        }

        public void SetCalculationOutputAlgorithmMPDU(CalculateOutputMPDU calc)
        {
            CalculateOutputMPDU = calc;
        }
        public void SetCalculationOutputAlgorithmLK4(LanControllerV4CalculateOutput calc)
        {
            LanControllerV4CalculateOutput = calc;
        }

        public double GetMultiplier
        {
            get
            {
                // Returns 0 unless the general calculator is a SimpleMultiplier.
                if (CalculateOutput is SimpleMultiplier)
                {
                    return (CalculateOutput as SimpleMultiplier).Multipier;
                }
                return 0;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public List<PointD> GetLinearFunctionsPoints
        {
            get
            {
                // Any other calculator gives a new empty list rather than null.
                if (CalculateOutput is LinearFunctions)
                {
                    return (CalculateOutput as LinearFunctions).Points;
                }
                return new List<PointD>();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public State CurrentState { get; set; }

        private double CalculateOutputValue(double value)
        {
            return CalculateOutput.GetOutputValue(value);
        }
        private double CalculateOutputValueMPDU(double value)
        {
            return CalculateOutputMPDU.GetOutputValue(value);
        }
        private double CalculateOutputValueLK4(double value)
        {
            return LanControllerV4CalculateOutput.GetOutputValue(value);
        }

        /// <summary>
        /// Each band between the limits takes one third of a 0–100 scale; a value below Min gives
        /// -5 and one above Max gives 105. For example, with Min 0, Low 10, High 20 and Max 30, a
        /// value of 15 gives (15-10)/(20-10)*33.33+33.33 = 49.995, and 35 gives 105.
        /// </summary>
        private double CalculateAnglePercent(double value)
        {
            if (value < this.Min)
            {
                return -5;
            }
            else if (value < this.Low)
            {
                return ((value - this.Min) / (this.Low - this.Min) * 33.33);
            }
            else if (value <= this.High)
            {
                return ((value - this.Low) / (this.High - this.Low) * 33.33 + 33.33);

            }
            else if (value <= this.Max)
            {
                return ((value - this.High) / (this.Max - this.High) * 33.33 + 66.66);
            }
            return 105;


        }

        private State GetState(double value)
        {
            // Low and High fall in the medium band, Max falls in high, and Min falls in low. With
            // limits 0/10/20/30, the value 10 is medium and 30 is high.
            if (value < Min)
                return State.minimum;
            else if (value < Low)
                return State.low;
            else if (value <= High)
                return State.medium;
            else if (value <= Max)
                return State.high;
            return State.maximum;
        }

        private double GetRangeStart(State state)
        {
            // Returns the lower edge of the given band, moved down by Hysteresis. The minimum
            // band, and any non-band state, has no lower edge, so it gets Double.MinValue.
            switch (state)
            {
                case State.low:
                    return Min - Hysteresis;
                case State.medium:
                    return Low - Hysteresis;
                case State.high:
                    return High - Hysteresis;
                case State.maximum:
                    return Max - Hysteresis;
            }
            return Double.MinValue;
        }

        private double GetRangeEnd(State state)
        {
            // Returns the upper edge of the given band, moved up by Hysteresis. The maximum band,
            // and any non-band state, has no upper edge, so it gets Double.MaxValue.
            switch (state)
            {
                case State.minimum:
                    return Min + Hysteresis;
                case State.low:
                    return Low + Hysteresis;
                case State.medium:
                    return High + Hysteresis;
                case State.high:
                    return Max + Hysteresis;
            }
            return Double.MaxValue;
        }

        private State GetStateUsingHysteresis(double value)
        {
            // The band changes only when the reading leaves the current band by more than
            // Hysteresis on either side. With limits 0/10/20/30, Hysteresis 1 and CurrentState
            // medium, 20.5 stays medium because the upper edge is 21, while 21.5 switches to high.
            // A CurrentState outside the five bands gets the open edges and is returned unchanged.
            State valueState = GetState(value);

            if (valueState != CurrentState)
            {
                if (CurrentState != State.minimum)
                {
                    double start = GetRangeStart(CurrentState);
                    if (value < start)
                        return valueState;
                }

                if (CurrentState != State.maximum)
                {
                    double end = GetRangeEnd(CurrentState);
                    if (value > end)
                        return valueState;
                }
            }
            return CurrentState;
        }

        private void SetState(double newValue)
        {
            // Right after the input is marked connected, the band comes straight from the reading,
            // without hysteresis.
            if (CurrentState == State.connected)
            {
                CurrentState = GetState(newValue);
            }

            State newState = GetStateUsingHysteresis(newValue);
            if (CurrentState != newState)
            {
                // The old band is switched off in the Kernel while CurrentState still holds it.
                // The change is logged before CurrentState is overwritten.
                Kernel.Instance.SetState(this, CurrentState, false);
                Kernel.Instance.AddLog(GetStateChangedLog(CurrentState, newState));
                CurrentState = newState;
            }

            // The current band is switched on in the Kernel only when HasActive returns false for
            // it.
            if (!HasActive(CurrentState))
            {
                Kernel.Instance.SetState(this, CurrentState, true);
            }
        }

        private DeviceLog GetStateChangedLog(State stateFrom, State stateTo)
        {
            LogType logType;
            string description;
            // The log type depends on the target band and, for low, medium and high, also on the
            // band left. Low from minimum, medium from low and high from medium each get their own
            // type, and any other origin gets the band's second type. Maximum, and any other
            // target, goes to the default branch.
            switch (stateTo)
            {
                case State.minimum:
                    logType = LogType._0x85;
                    description = Translation.dictionary.Instance["StateChangedToMinimum"];
                    break;
                case State.low:
                    if (stateFrom == State.minimum)
                    {
                        logType = LogType._0x86;
                        description = Translation.dictionary.Instance["StateChangedToLowFromMinimum"];
                    }
                    else
                    {
                        logType = LogType._0x87;
                        description = Translation.dictionary.Instance["StateChangedToLowFromMedium"];
                    }
                    break;
                case State.medium:
                    if (stateFrom == State.low)
                    {
                        logType = LogType._0x88;
                        description = Translation.dictionary.Instance["StateChangedToMediumFromLow"];
                    }
                    else
                    {
                        logType = LogType._0x89;
                        description = Translation.dictionary.Instance["StateChangedToMediumFromHigh"];
                    }
                    break;
                case State.high:
                    if (stateFrom == State.medium)
                    {
                        logType = LogType._0x8A;
                        description = Translation.dictionary.Instance["StateChangedToHighFromMedium"];
                    }
                    else
                    {
                        logType = LogType._0x8B;
                        description = Translation.dictionary.Instance["StateChangedToHighFromMaximum"];
                    }
                    break;
                default:
                    logType = LogType._0x8C;
                    description = Translation.dictionary.Instance["StateChangedToMaximum"];
                    break;
            }
            return new DeviceLog(logType, this, Name, description, DateTime.Now, true);
        }

        #endregion

        #region PropertiesOverride

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The five band states are listed ahead of the base class states.
                List<State> states = new List<State>() { State.maximum, State.high, State.medium, State.low, State.minimum };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>() { LogType._0x8C, LogType._0x8B, LogType._0x8A, LogType._0x89, LogType._0x88, LogType._0x87, LogType._0x86, LogType._0x85, LogType._0xAF };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
        #endregion

        #region IMeasurement
        public List<MeasureSettings> MeasureSettings { get; set; }
        [XmlIgnore]
        public List<MeasureResult> ActualMeasureData { get; set; }
        public void SetValueChanged(AppObject appObjectWithAcualValue)
        {
            // Copies the displayed reading from another AnalogInput; objects of any other type are
            // ignored.
            if (appObjectWithAcualValue is AnalogInput)
            {
                AnalogInput analogInput = appObjectWithAcualValue as AnalogInput;
                AnglePercent = analogInput.AnglePercent;
                CurrentState = analogInput.CurrentState;
                Value = analogInput.Value;
                Unit = analogInput.Unit;
            }
        }
        public void SetMeasureChanged(AppObject appObjectWithAcualValue)
        {
            var appObjectWithMeasures = appObjectWithAcualValue as IMeasurment;
            if (appObjectWithMeasures != null)
            {
                // The same list instances are taken over, so later changes made through either
                // object are seen by both.
                ActualMeasureData = appObjectWithMeasures.ActualMeasureData;
                MeasureSettings = appObjectWithMeasures.MeasureSettings;
            }
        }
        
        public bool AddOrUpdateMeasure(MeasureResult data)
        {
            try
            {
                // An existing entry that IsSimilar to the new one gets its value overwritten;
                // otherwise the new result is appended. Any exception, such as the one Where
                // throws when ActualMeasureData is null, is swallowed and reported as false.
                MeasureResult measure = ActualMeasureData.Where(x => x.IsSimilar(data)).FirstOrDefault();
                if (measure != null)
                {
                    measure.Value = data.Value;
                }
                else
                {
                    ActualMeasureData.Add(data);
                }
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }
        #endregion
    }
}
