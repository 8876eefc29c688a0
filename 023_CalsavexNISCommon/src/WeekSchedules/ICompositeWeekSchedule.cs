/*
 * Describes an identified, named week schedule built from other week schedules, with a category
 * and lookup of a part by type.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common.WeekSchedules
{
    public interface ICompositeWeekSchedule : IIdentifiable, INameable, IWeekSchedule
    {
        WeekScheduleCategory Category { get; }

        IEnumerable<IWeekSchedule> WeekSchedules { get; }

        T GetWeekSchedule<T>() where T : IWeekSchedule;
    }
}
