/*
 * View model for editing one temperature settings entry: its name, its unit and the four
 * thresholds min, low, high and max. Each property keeps its own copy and, when SetProperty
 * reports a change, writes the new value through to the wrapped settings object, so edits reach
 * that object at once. AreOkValues checks the order of the thresholds and sets ErrorMessage as a
 * side effect.
 */
using Translation;
using Calsavex.NIS.Common.Essential.MeasureData;
using Calsavex.NIS.Common.Listec;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Devices.Listec.Temperature
{
    public class ListecTemperatureItemViewModel : ViewModelBase
    {
        public ListecTemperatureSettings Temperature { get; set; }
        private double min;
        private double low;
        private double high;
        private double max;
        private string unit = "";
        private string name = "";
        private string error = "";

        /// <summary>
        /// The constructor reads from its argument, so a null settings object throws here; the
        /// setters then write the same values straight back to it.
        /// </summary>
        public ListecTemperatureItemViewModel(ListecTemperatureSettings temperature)
        {
            Temperature = temperature;
            Name = Temperature.Name;
            Unit = Temperature.Unit;
            Min = Temperature.Min;
            Low = Temperature.Low;
            High = Temperature.High;
            Max = Temperature.Max;
        }

        public string Unit
        {
            get => unit;
            set
            {
                if (SetProperty(ref unit, value))
                {
                    // Temperature has a public setter and may later become null; edits then stay
                    // only in this view model.
                    if(Temperature != null)
                        Temperature.Unit = value;
                }
            }
        }
        public string Name
        {
            get => name;
            set
            {
                if (SetProperty(ref name, value))
                {
                    if (Temperature != null)
                        Temperature.Name = value;
                }
            }
        }
        public double Min
        {
            get => min;
            set
            {
                if (SetProperty(ref min, value))
                {
                    if (Temperature != null)
                        Temperature.Min = value;
                }
            }
        }
        public double Low
        {
            get => low;
            set
            {
                if (SetProperty(ref low, value))
                {
                    if (Temperature != null)
                        Temperature.Low = value;
                }
            }
        }
        public double High
        {
            get => high;
            set
            {
                if (SetProperty(ref high, value))
                {
                    if (Temperature != null)
                        Temperature.High = value;
                }
            }
        }
        public double Max
        {
            get => max;
            set
            {
                if (SetProperty(ref max, value))
                {
                    if (Temperature != null)
                        Temperature.Max = value;
                }
            }
        }

        /// <summary>
        /// True only for the strict order min &lt; low &lt; high &lt; max, for example 0, 10, 30,
        /// 40; equal neighbours such as low 10 and high 10, or any NaN, give false. Reading this
        /// property updates ErrorMessage, so the message changes only when something reads it.
        /// </summary>
        public bool AreOkValues 
        { 
            get
            {
                if (min < low && low < high && high < max)
                {
                    ErrorMessage = "";
                    return true;
                }
                // The message text comes from the translation dictionary, looked up by this key.
                ErrorMessage = dictionary.Instance["Values are incorrect"];
                return false;
            } 
        }
        public string ErrorMessage
        {
            get => error;
            set
            {
                SetProperty(ref error, value);
            }
        }
    }
}
