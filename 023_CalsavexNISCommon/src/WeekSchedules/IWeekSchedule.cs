/*
 * A week schedule tests whether a DateTime falls inside it; its categories are Mutable 0, Never 1
 * and Always 2.
 */
using System;
using Seldelor.Utilities.Date;

namespace Calsavex.NIS.Common.WeekSchedules
{
    public interface IWeekSchedule
    {
        Boolean Contains(DateTime time);
    }

    public enum WeekScheduleCategory
    {
        Mutable, Never, Always
    }
}
