/*
 * Describes a week schedule given as a WeekSpan of HourMinuteSpan values, convertible to an int
 * array.
 */
using Seldelor.Utilities.Collections;
using Seldelor.Utilities.Date;
using Calsavex.NIS.Common.Helpers;

namespace Calsavex.NIS.Common.WeekSchedules
{
    public interface IValbeBexWeekScheduleToken : IWeekSchedule
    {
        WeekSpan<HourMinuteSpan> WeekSpan { get; }
        int[] ConvertToArray();
    }
}
