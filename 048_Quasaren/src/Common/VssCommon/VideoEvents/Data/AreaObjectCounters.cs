/*
 * Extends the region counters with a move direction and prints type, direction and the enter, exit
 * and inside counts on one line.
 */
using System;
using Quasaren.Common.VssCommon.VideoEvents.Enums;
using Quasaren.VssCommon.VideoEvents.Data;
using Quasaren.VssCommon.VideoEvents;


namespace Quasaren.Common.VssCommon.VideoEvents.Data
{
    [Serializable]
    public class AreaObjectCounters : RegionStatistics
    {
        public AreaObjectCounters() { }

        public AreaObjectCounters( ObjectType type) : base(type) { }
        /// <summary>
        /// ParamInput.GetParamsProperties finds Direction through this attribute.
        /// </summary>
        [ParamInput("text_VcaMoveDirection")]
        public  MoveDirection Direction { get; set; }

        public override string ToString() => $"{Type} Move: {Direction} Enter={EnterCount}, Exit={ExitCount}, Inside={InsideCount}";
    }
}
