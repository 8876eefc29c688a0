/*
 * Describes an identified, named holiday schedule that is itself a holiday schedule built from
 * others, with an emptiness flag and lookup of a part by type.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common.HolidaySchedules
{
    public interface ICompositeHolidaySchedule : IIdentifiable, INameable, IHolidaySchedule
    {
        bool IsEmpty { get; }

        IEnumerable<IHolidaySchedule> HolidaySchedules { get; }

        T GetHolidaySchedule<T>() where T : IHolidaySchedule;
    }
}
