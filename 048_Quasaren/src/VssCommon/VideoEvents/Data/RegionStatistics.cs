/*
 * Holds counts of region entries, exits and objects currently inside for one object type, and
 * renders them as a single log line.
 */
namespace Quasaren.VssCommon.VideoEvents.Data
{
    using System;

    using Quasaren.Common.VssCommon.VideoEvents;
    using Quasaren.Common.VssCommon.VideoEvents.Enums;

    [Serializable]
    public class RegionStatistics : IDetectionData
    {
        [ParamInput("text_VcaObjectType")]
        public ObjectType Type { get; set; }

        [ParamInput("text_VcaEnterCount")]
        public int EnterCount { get; set; }

        [ParamInput("text_VcaExitCount")]
        public int ExitCount { get; set; }

        [ParamInput("text_VcaInsideCount")]
        public int InsideCount { get; set; }

        public RegionStatistics()
        {
        }

        /// <summary>
        /// Sets only the type, so all three counts start at zero, the default for int.
        /// </summary>
        public RegionStatistics(ObjectType type)
        {
            this.Type = type;
        }

        public string LogMessage
        {
            get { return this.ToString() ?? ""; }
        }

        public override string ToString()
        {
            // For example, counts 3, 1 and 2 give the type followed by "Enter=3, Exit=1,
            // Inside=2".
            return String.Format("{0} Enter={1}, Exit={2}, Inside={3}", this.Type, this.EnterCount, this.ExitCount, this.InsideCount);
        }
    }
}
