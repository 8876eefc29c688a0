/*
 * Payload that names which video abnormality occurred; its log text is always empty, and the
 * abnormality event maps Type to a specific analysis kind.
 */
using Quasaren.Common.VssCommon.VideoEvents;
using System;

namespace Quasaren.VssCommon.VideoEvents.Data
{
    public enum VideoAbnormalityType
    {
        SceneChange,
        ClarityAbnormal,
        ColorAbnormal
    }

    [Serializable]
    public class VideoAbnormalityData : IDetectionData
    {
        public VideoAbnormalityType Type;

        public string LogMessage => string.Empty;
    }
}
