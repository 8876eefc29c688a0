/*
 * One named measurement with a value and unit that raises change notifications, is colored by the
 * threshold band it falls in, and compares to another result only as equal or different. The band
 * comes from Settings: Min, Low, High and Max split values into five colors, and a missing
 * Settings gives a neutral one. CompareTo combines a data check and a settings check, and
 * subclasses can override either check or the color.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Seldelor.Utilities.Bindable;
using System.Xml.Serialization;
using Translation;

namespace Calsavex.NIS.Common.Essential.MeasureData
{
    [Serializable]
    [XmlInclude(typeof(Listec.ListecMeasureResult))]
    public class MeasureResult : BindableBase, IComparable<MeasureResult>
    {
        /// <summary>
        /// Bands in order: below Min, below Low, up to High, up to Max, above Max. Example with Min
        /// 0, Low 10, High 20, Max 30: Value 25 fails the first three tests and lands in the
        /// up-to-Max band. A NaN value fails every test and gets the fallback color.
        /// </summary>
        public virtual Color BrushColor
        {
            get
            {
                if (Settings != null)
                {
                    if (Value < Settings.Min)
                    {
                        return (Color)ColorConverter.ConvertFromString("#FF0000FF");
                    }
                    else if (Value < Settings.Low)
                    {
                        return (Color)ColorConverter.ConvertFromString("#FF00FFFF");
                    }
                    else if (Value <= Settings.High)
                    {
                        return (Color)ColorConverter.ConvertFromString("#FF98FB98");
                    }
                    else if (Value <= Settings.Max)
                    {
                        return (Color)ColorConverter.ConvertFromString("#FFFF4500");
                    }
                    else if (Value > Settings.Max)
                    {
                        return (Color)ColorConverter.ConvertFromString("#FFFF0000");
                    }
                }
                return (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            }
        }

        [XmlIgnore]
        public Brush MeasureBackground
        {
            get
            {
                // A new brush is created on every read; it is not serialized.
                return new SolidColorBrush(BrushColor);
            }
        }

        double val;
        public MeasureSettings Settings { get; set; }
        public MeasureResult()
        {
        }

        public MeasureResult(string n)
        {
            Key = n;
        }
        public double Value
        {
            get
            {
                return val;
            }
            set
            {
                SetProperty(ref val, value, "Value");
            }
        }
        string unit = "";

        public string Unit
        {
            get { return unit; }
            set
            {
                SetProperty(ref unit, value, "Unit");
            }
        }

        string key = "";

        public string Key
        {
            get { return key; }
            set
            {
                SetProperty(ref key, value, "Key");
            }
        }

        public string Name
        {
            get
            {
                // Looked up in the translation dictionary by Key on each read, so Name follows Key
                // and the current dictionary.
                return dictionary.Instance[Key];
            }
        }

        /// <summary>
        /// Returns 1 when exactly one side has settings or when any of the four thresholds differ;
        /// returns 0 when both are null or all thresholds match.
        /// </summary>
        protected virtual int CompareSettings(MeasureSettings other)
        {
            if (Settings == null && other != null)
            {
                return 1;
            }

            if (Settings != null && other == null)
            {
                return 1;
            }

            if ((Settings != null) && (other != null))
            {
                if ((Settings.Min != other.Min) || (Settings.Max != other.Max) || (Settings.High != other.High) || (Settings.Low != other.Low))
                {
                    return 1;
                }
            }

            return 0;
        }

        protected virtual int CompareData(MeasureResult other)
        {
            // A different Unit counts only when the Keys are equal; a different Value always
            // counts.
            if ((other.Value != Value) || ((other.Unit != Unit) && (Key == other.Key)))
            {
                return 1;
            }

            return 0;
        }
        /// <summary>
        /// Returns only 0 or 1, meaning unchanged or changed, so it defines no sort order; data is
        /// checked before settings.
        /// </summary>
        public int CompareTo(MeasureResult other)
        {
            if (CompareData(other) != 0
                || CompareSettings(other.Settings) != 0)
            {
                return 1;
            }

            return 0;
        }
        public string ValueWithUnit
        {
            get
            {
                // Value is formatted with the current culture, followed by a space and the unit.
                return Value.ToString() + " " + unit;
            }
        }
        /// <summary>
        /// Two results are similar when their Keys match, whatever their values or settings.
        /// </summary>
        public virtual bool IsSimilar(MeasureResult r)
        {
            return (Key == r.Key);
        }
    }
}
