/*
 * NotSupported and IsActiveData are aliases of Off (0) and On (1).
 */
namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    public enum VideoDetectionState
    {
        Off,
        On,

        NotSupported = Off,
        IsActiveData = On
    }
}
