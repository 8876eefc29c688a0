using System;
using System.Xml.Serialization;
using Quasaren.Common.Base.Translates;
using Quasaren.Common.Static;
using Quasaren.Common.VssCommon.VideoEvents;
using Quasaren.Common.VssCommon.VideoEvents.Data;
using Quasaren.Common.VssCommon.VideoEvents.Enums;

namespace Quasaren.Common.Base.Motion
{
    /// <summary>
    /// State of one video analytic of a camera. It is on from SetStart until SetEnd; Timestamp is
    /// the last detection, and an analytic not seen for 10 s is timed out (the watchdog then
    /// stops it). As a struct it is changed in place in the camera's array.
    /// </summary>
    [Serializable]
    public struct Analytics
    {
        const double STOP_EVENT_TIMEOUT = 10; // s

        public Atype type;

        /// <summary>
        /// Whether a detection of this analytic is recorded (see the schedule's analytic modes).
        /// </summary>
        public bool IsRecorded;

        [NonSerialized]
        private DateTime timestamp;

        [NonSerialized]
        private IDetectionData data;

        public Analytics(Atype type)
        {
            this.type = type;
            timestamp = DateTime.MinValue;
            data = null;
        }

        public Atype Type
        {
            get { return type; }
        }

        [XmlIgnore]
        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public bool IsAnalyticOn
        {
            get { return timestamp != DateTime.MinValue; }
        }

        public bool IsAnalyticDetected
        {
            get { return IsAnalyticOn; }
        }

        public bool IsTimeOut
        {
            get { return IsAnalyticOn && Static.Time.IsTimeout(STOP_EVENT_TIMEOUT, timestamp); }
        }

        /// <summary>
        /// Data of the last detection (a face, a plate), if it carried any.
        /// </summary>
        [XmlIgnore]
        public IDetectionData AnalyticsDetectedDetails
        {
            get { return data; }
        }

        /// <summary>
        /// Plate readers and face detectors report single detections, which have no end to log.
        /// </summary>
        public bool SupportedStopLog
        {
            get { return !IsSingleDetection(type); }
        }

        /// <summary>
        /// Single detections are logged, with their data, each time they repeat.
        /// </summary>
        public bool SupportedContinuesLog
        {
            get { return IsSingleDetection(type); }
        }

        public bool SupportedContinuesEvents
        {
            get { return IsSingleDetection(type); }
        }

        public string Description
        {
            get { return new EnumTranslation<Atype>().GetEnumBoxItem(type)?.Translation ?? type.ToString(); }
        }

        public void SetStart(IDetectionData data)
        {
            timestamp = DateTime.Now;
            this.data = data;
        }

        public void Update(IDetectionData data)
        {
            timestamp = DateTime.Now;
            if (data != null)
                this.data = data;
        }

        public void SetEnd()
        {
            timestamp = DateTime.MinValue;
        }

        public Type GetTypeOfData()
        {
            return data?.GetType();
        }

        public override string ToString()
        {
            return Description;
        }

        private static bool IsSingleDetection(Atype type)
        {
            return type == Atype.FaceDetection || (type >= Atype.FaceDetectionWithThermal_NoMeasurement && type <= Atype.FaceDetectionWithThermal_HighTemperature)
                || (type >= Atype.LprNotSpecified && type <= Atype.LprNotInList);
        }

        /// <summary>
        /// Text added to the log of a detection that goes on.
        /// </summary>
        public static string ContinuesDescription(Atype type)
        {
            return StaticTexts.text_LogEventContinoues;
        }

        /// <summary>
        /// The analytic a detection belongs to. Most kinds share their number with Atype; a plate
        /// is told apart by its list and a thermal face by its temperature range.
        /// </summary>
        public static Atype GetAtype(AnalysisDetection frame)
        {
            IDetectionData data = (frame as VideoAnalyticDetectionEventWithData)?.Data;
            switch (frame.AnalysisType)
            {
                case AnalysisType.Lpr:
                case AnalysisType.Lpr6500:
                    switch ((data as PlateData)?.LType)
                    {
                        case LprAccessListType.BlackList: return Atype.LprBlackList;
                        case LprAccessListType.WhiteList: return Atype.LprWhiteList;
                        case LprAccessListType.NotInList: return Atype.LprNotInList;
                        default: return Atype.LprNotSpecified;
                    }
                case AnalysisType.ThermalFaceDetection:
                    FaceEventData face = data as FaceEventData;
                    if (face == null)
                        return Atype.FaceDetectionWithThermal_MeasurementError;
                    switch (face.TemperatureRanges)
                    {
                        case FaceTemperatureRanges.WithoutMeasurements: return Atype.FaceDetectionWithThermal_NoMeasurement;
                        case FaceTemperatureRanges.ToLow:
                        case FaceTemperatureRanges.LowAlarm: return Atype.FaceDetectionWithThermal_LowTemperature;
                        case FaceTemperatureRanges.Normal: return Atype.FaceDetectionWithThermal_WithNormalTemperature;
                        default: return Atype.FaceDetectionWithThermal_HighTemperature;
                    }
                case AnalysisType.LensShade:
                case AnalysisType.TemperatureWarning:
                case AnalysisType.TemperatureAlarm:
                case AnalysisType.TemperatureDifferenceWarning:
                case AnalysisType.TemperatureDifferenceAlarm:
                case AnalysisType.TemperatureFaceDetection:
                    return Atype.Unknown;
            }
            return Enum.IsDefined(typeof(Atype), (int)frame.AnalysisType) ? (Atype)(int)frame.AnalysisType : Atype.Unknown;
        }

        /// <summary>
        /// The video analysis kind of an analytic, the reverse of GetAtype.
        /// </summary>
        public static AnalysisType GetVideoAnalysisType(Atype type)
        {
            if (type >= Atype.LprNotSpecified && type <= Atype.LprNotInList)
                return AnalysisType.Lpr;
            if (type >= Atype.FaceDetectionWithThermal_NoMeasurement && type <= Atype.FaceDetectionWithThermal_HighTemperature)
                return AnalysisType.ThermalFaceDetection;
            return Enum.IsDefined(typeof(AnalysisType), (int)type) ? (AnalysisType)(int)type : AnalysisType.Unknown;
        }
    }
}
