/*
 * Stores a named measurement's unit and four thresholds, Min, Low, High and Max, with every setter
 * going through BindableBase.SetProperty so bound views hear of changes. The XmlInclude attribute
 * lets the XML serializer handle the derived ListecTemperatureSettings type through this base
 * type. CompareTo judges two settings by their thresholds alone.
 */
using System;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Essential.MeasureData;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements;

namespace Calsavex.NIS.Common.Essential.MeasureData
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(Listec.ListecTemperatureSettings))]
    public class MeasureSettings : BindableBase, IComparable<MeasureSettings>
    {
        public MeasureSettings()
        {
        }
        /// <summary>
        /// Only Name and Unit are set here; the thresholds stay at 0 until assigned.
        /// </summary>
        public MeasureSettings(string name, string unit)
        {
            Name = name;
            Unit = unit;
        }



        private string unit = "";
        public string Unit
        {
            get { return unit; }
            set
            {
                this.SetProperty(ref unit, value);
            }
        }

        private string name = "";
        public string Name
        {
            get { return name; }
            set
            {
                this.SetProperty(ref name, value);

            }
        }

        private double min;
        public double Min
        {
            set
            {
                this.SetProperty(ref min, value);
            }
            get { return min; }
        }
        private double low;
        public double Low
        {
            set
            {
                this.SetProperty(ref low, value);
            }
            get { return low; }
        }
        private double high;
        public double High
        {
            set
            {
                this.SetProperty(ref high, value);
            }
            get { return high; }
        }
        private double max;
        public double Max
        {
            set
            {
                this.SetProperty(ref max, value);
            }
            get { return max; }
        }

        /// <summary>
        /// Gives 0 only when all four thresholds match and 1 otherwise, never a negative value, so
        /// it tells equal from different rather than an order; Name and Unit play no part. For
        /// example, Min 0 against Min 5 gives 1 even when the names match. A null argument throws,
        /// because its Min is read first.
        /// </summary>
        public virtual int CompareTo(MeasureSettings obj)
        {
            if (obj.Min != Min ||
                obj.Max != Max ||
                obj.Low != Low ||
                obj.High != High)
                return 1;
            return 0;
        }
    }
}
