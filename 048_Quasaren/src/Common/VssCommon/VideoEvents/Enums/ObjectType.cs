/*
 * Classifies detected objects; Unknown is zero and so is the unset default.
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    [Serializable]
    public enum ObjectType
    {
        Unknown = 0,
        Person = 1,
        Car = 2,
        Bike = 3
    }
}
