/*
 * Threshold settings for one temperature type, with default bounds 0, 20, 50 and 100 and an
 * optional alternative variant marked in the translated name. CompareTo reports only whether the
 * four bounds differ.
 */
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Essential.MeasureData;
using System;

namespace Calsavex.NIS.Common.Listec
{
    [Serializable]
    public class ListecTemperatureSettings : MeasureSettings
    {
        ListecTemperatureType type;
        public ListecTemperatureType Type
        {
            get { return type; }
            set { SetProperty<ListecTemperatureType>(ref type, value); }
        }

        /// <summary>
        /// Only last measured, difference and zone mean temperatures count as in use; every other
        /// type returns false.
        /// </summary>
        public bool InUse 
        {
            get 
            {
                if (Type == ListecTemperatureType.LastMeasuredTemperature
                    || Type == ListecTemperatureType.DifferenceTemperature
                    || Type == ListecTemperatureType.ZoneMeanTemperature)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsAlternative 
        {
            get;
            set;
        }

        public ListecTemperatureSettings() : base()
        {
        }

        public ListecTemperatureSettings(ListecTemperatureType t, string unit, bool isAlternative = false) : base(EnumHelper.Description(t), unit)
        {
            Type = t;
            // For an alternative setting, the name is the translated type description followed
            // directly, with no space, by the translated word Alternative in parentheses.
            Name = Translation.dictionary.Instance[EnumHelper.Description(t)] + (isAlternative?("(" + Translation.dictionary.Instance["Alternative"] + ")") : "");
            Min = 0;
            Low = 20;
            High = 50;
            Max = 100;
            IsAlternative = isAlternative;
        }

        /// <summary>
        /// Returns 1 when obj is a ListecTemperatureSettings with a different Min, Max, Low or
        /// High. Otherwise it returns 0, including for null, for another settings type, or when
        /// only Type or unit differ.
        /// </summary>
        public override int CompareTo(MeasureSettings obj)
        {
            int res = 0;
            ListecTemperatureSettings tmp = obj as ListecTemperatureSettings;
            if (tmp != null)
            {
                if (tmp.Min != this.Min || tmp.Max != this.Max || tmp.Low != this.Low || tmp.High != this.High)
                {
                    res = 1;
                }
            }
            return res;
        }
    }
}
