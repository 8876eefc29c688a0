/*
 * Week positions within a month numbered from zero, with LastWeek as 4.
 */
namespace Seldelor.Utilities.Date
{
    public enum WeekOfMonth
    {
        FirstWeek = 0,
        SecondWeek,
        ThirdWeek,
        FourthWeek,
        LastWeek
    }
}
