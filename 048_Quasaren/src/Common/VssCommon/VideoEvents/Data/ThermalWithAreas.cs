/*
 * Carries a thermal detection state for one numbered area and implements both the data and area
 * interfaces, so consumers can read AreaId through IEventArea. Temperature is kept as text, and
 * the log message joins it with the area, for example " (41.5 3)".
 */
using Quasaren.Common.VssCommon.VideoEvents.Enums;
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Data
{
    [Serializable]
    public class ThermalWithAreas : IDetectionData, IEventArea
    {
        public SimpleDetectionEventType DetectionType { get; set; }
        public int AreaId { get; set; }
        public string Temperature { get; set; }

        public ThermalWithAreas()
        {

        }

        public ThermalWithAreas(SimpleDetectionEventType type, int areaId, string temperature)
        {
            DetectionType = type;
            AreaId = areaId;
            Temperature = temperature;
        }

        public string LogMessage => $" ({Temperature} {AreaId})";
    }
}
