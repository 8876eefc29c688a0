/*
 * Movement direction filter for counters; Any is zero and so is the default.
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    [Serializable]
    public enum MoveDirection
    {
        Any = 0,
        Forward = 1,
        Back = 2,
        Left = 3,
        Right = 4
    }
}
