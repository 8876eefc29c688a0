/*
 * Attaches an optional IDetectionData payload and an image path to an analytics event and reports
 * the payload's log text. Subclasses, such as the info event here, expose typed views over the
 * single Data property instead of separate fields. Setting any of these views therefore replaces
 * the same payload.
 */
using Quasaren.Common.VssCommon.VideoEvents.Data;
using Quasaren.VssCommon.VideoEvents.Data;
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    [Serializable]
    public class VideoAnalyticDetectionEventWithData : AnalysisDetection
    {
        public IDetectionData Data { get; set; }

        /// <summary>
        /// A null payload logs as the literal placeholder "{.....}".
        /// </summary>
        public override string LogMessage => Data != null ? Data.LogMessage : "{.....}";

        public string ImagePath { get; set; }

        public VideoAnalyticDetectionEventWithData() { }
        public VideoAnalyticDetectionEventWithData(AnalysisType type) : base(type) { }

        public VideoAnalyticDetectionEventWithData(AnalysisType type, IDetectionData data) : base(type)
        {
            Data = data;
        }
    }
    [Serializable]
    public class VideoAnalyticInfoDataEvent : VideoAnalyticDetectionEventWithData
    {
        public InfoData InfoData
        {
            // Returns null when Data holds another payload type, and ToString then returns null as
            // well.
            get => Data as InfoData;
            set => Data = value;
        }

        public VideoAnalyticInfoDataEvent() { }
        public VideoAnalyticInfoDataEvent(AnalysisType analysisType, InfoData frame) : base(analysisType)
        {
            InfoData = frame;
        }
        public override string ToString() => InfoData?.ToString(); 
    }
}
