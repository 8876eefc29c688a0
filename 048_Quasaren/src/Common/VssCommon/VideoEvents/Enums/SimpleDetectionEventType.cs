/*
 * Two-state detection flag; Start is an alias of On, value 1.
 */
namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    public enum SimpleDetectionEventType
    {
        Off = 0,
        On = 1,

        Start = On
    }
}
