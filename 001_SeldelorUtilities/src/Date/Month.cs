/*
 * Names the twelve months with January as zero, so values run from 0 to 11, stored as short.
 */
namespace Seldelor.Utilities.Date
{
    public enum Month : short
    {
        January = 0,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
