/*
 * Lists Listec temperature kinds with Description labels, then unit names that continue the
 * numbering.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.Listec
{
    public enum ListecTemperatureType
    {
        Unknown = 0,
        [Description("Last measured temperature")]
        LastMeasuredTemperature = 1,
        [Description("Temperature calculated by the algorithm")]
        ReferenceTemperature = 2,
        [Description("Temperature increase")]
        DifferenceTemperature = 3,
        [Description("Maximum registered temperature")]
        MaxTemperature = 4,
        [Description("Maximum registered temperature increase")]
        MaxDifferenceTemperature = 5,
        [Description("Mean temperature in zone")]
        ZoneMeanTemperature = 6,
        /// <summary>
        /// Celsius and Kelvin have no explicit value and follow ZoneMeanTemperature 6, so they are
        /// 7 and 8. Centigrade aliases Celsius, 7, and none of the three carries a Description.
        /// </summary>
        Celsius,
        Kelvin,
        [System.Xml.Serialization.XmlIgnore] Centigrade = Celsius
    }
}
