/*
 * Measure result tagged with a temperature type. Results of the same type count as similar, and a
 * change of value between similar results is what CompareData reports. The display colour turns
 * yellow when the value equals the warning value from ListecTools.
 */
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Essential.MeasureData;
using System;
using System.Windows.Media;

namespace Calsavex.NIS.Common.Listec
{
    [Serializable]
    public class ListecMeasureResult : MeasureResult
    {
        ListecTemperatureType listecTemperatureType;

        /// <summary>
        /// Opaque yellow (ARGB FFFFFF00) for the warning value; every other value uses the base
        /// colour.
        /// </summary>
        public override Color BrushColor 
        {
            get
            {
                if (Value == ListecTools.TemperatureWarning)
                    return (Color)ColorConverter.ConvertFromString("#FFFFFF00");
                else
                    return base.BrushColor;
            }
        }
        public ListecTemperatureType TemperatureType
        {
            get { return listecTemperatureType; }
            set { SetProperty<ListecTemperatureType>(ref listecTemperatureType, value); }
        }

        public ListecMeasureResult() : base()
        {
        }

        public ListecMeasureResult(ListecTemperatureType type) : base(EnumHelper.Description(type))
        {
            TemperatureType = type;
        }

        /// <summary>
        /// Returns 1 only when other has the same temperature type and a different Value. Different
        /// types, or equal values, give 0.
        /// </summary>
        protected override int CompareData(MeasureResult other)
        {
            if (this.IsSimilar(other))
            {
                if (other is ListecMeasureResult)
                {
                    if (other.Value != this.Value)
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            return 0;
        }

        public override bool IsSimilar(MeasureResult r)
        {
            ListecMeasureResult tmp = r as ListecMeasureResult;
            return (tmp != null && this.TemperatureType == tmp.TemperatureType);
        }
    }
}
