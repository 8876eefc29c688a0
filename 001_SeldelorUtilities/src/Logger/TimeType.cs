/*
 * Five time layouts numbered from zero, so Full is the default value.
 */
namespace Seldelor.Utilities.Logger
{
    public enum TimeType
    {
        Full = 0,
        FullDateShortTime,
        OnlyDate,
        OnlyTime,
        OnlyShortTime
    }
}
