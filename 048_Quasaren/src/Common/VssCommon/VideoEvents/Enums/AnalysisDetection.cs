/*
 * Base class for analytics events. The typed constructor sets EventType to Analysis and records
 * the analysis kind. The parameterless one leaves EventType at none and AnalysisType at Motion,
 * both zero defaults.
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    [Serializable]
    public class AnalysisDetection : VideoDetectionEvent
    {
        public AnalysisType AnalysisType { get; set; }

        /// <summary>
        /// VideoAnalyticDetectionEventWithData overrides this to report its payload; here it is
        /// always empty.
        /// </summary>
        public virtual string LogMessage => string.Empty;

        public AnalysisDetection() { }

        public AnalysisDetection(AnalysisType type) : base(VideoDetectionEventType.Analysis)
        {
            AnalysisType = type;
        }

        public override string ToString() => $"Analytics: {AnalysisType}";
    }
}
