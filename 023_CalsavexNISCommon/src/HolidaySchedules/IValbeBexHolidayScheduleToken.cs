/*
 * Describes a holiday schedule given as MonthDay dates, with a conversion of itself to an int
 * array.
 */
using System.Collections;
using System.Collections.Generic;
using Seldelor.Utilities.Collections;
using Seldelor.Utilities.Date;
using Calsavex.NIS.Common.Helpers;

namespace Calsavex.NIS.Common.HolidaySchedules
{
    public interface IValbeBexHolidayScheduleToken : IHolidaySchedule
    {
        IEnumerable<MonthDay> Dates { get; }

        int[] ConvertToArray();
    }
}
