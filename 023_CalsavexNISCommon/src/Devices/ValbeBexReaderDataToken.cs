/*
 * Plain holder that ties a settable reader to its week schedule token and its holiday schedule
 * token.
 */
using ZENRIREN.Entities;

namespace Calsavex.NIS.Common.Devices
{
    public class ValbeBexReaderDataToken
    {
        public IValbeBexSettableReader Reader { get; set; }

        public ValbeBexWeekScheduleDataToken WeekSchedule { get; set; }

        public ValbeBexHolidayScheduleDataToken HolidaySchedule { get; set; }
    }
}
