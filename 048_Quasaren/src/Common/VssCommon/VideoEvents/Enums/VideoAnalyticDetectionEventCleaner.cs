/*
 * Analytics event that carries nothing beyond its analysis kind.
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    [Serializable]
    public class VideoAnalyticDetectionEventCleaner : AnalysisDetection
    {
        public VideoAnalyticDetectionEventCleaner(AnalysisType type) : base(type) { }
    }
}
