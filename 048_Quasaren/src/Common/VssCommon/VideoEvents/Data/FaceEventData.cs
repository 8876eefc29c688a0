/*
 * Holds a face temperature reading, an image string and a range category; the log text is empty
 * for a NaN reading, otherwise for example "36.6 °C".
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Data
{
    public enum FaceTemperatureRanges
    {
        WithoutMeasurements = 0,
        ToLow,
        LowAlarm,
        Normal,
        HighAlarm,
        ToHigh
    }
    [Serializable]
    public class FaceEventData : IDetectionData
    {
        public double Temperature;
        public string ImageString;
        public FaceTemperatureRanges TemperatureRanges;

        public string LogMessage => double.IsNaN(Temperature) ? "": Temperature.ToString("0.0") + " °C";
    }
}
