/*
 * Records an on/off state for an analytics kind and appends it to the base text, for example
 * "Analytics: Motion On".
 */
using Newtonsoft.Json;
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    [Serializable]
    public class SimpleAnalysisDetection : AnalysisDetection
    {
        public SimpleDetectionEventType DetectionEventType { get; set; }

        public SimpleAnalysisDetection() { }
        /// <summary>
        /// Json.NET builds instances through this constructor when deserializing.
        /// </summary>
        [JsonConstructor]
        public SimpleAnalysisDetection(AnalysisType type, SimpleDetectionEventType detectionState) : base(type)
        {
            DetectionEventType = detectionState;
        }

        /// <summary>
        /// Only true maps to On; false and null both map to Off.
        /// </summary>
        public SimpleAnalysisDetection(AnalysisType type, bool? detectionStateBool) : base(type)
        {
            DetectionEventType = detectionStateBool == true ? SimpleDetectionEventType.On : SimpleDetectionEventType.Off;
        }

        public override string ToString() => base.ToString() + $" {DetectionEventType}";
    }
}
