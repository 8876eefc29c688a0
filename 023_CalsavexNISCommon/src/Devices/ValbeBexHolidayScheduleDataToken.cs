/*
 * Plain holder that pairs a composite holiday schedule with its holiday schedule token and a short
 * index.
 */
using Calsavex.NIS.Common.HolidaySchedules;

namespace Calsavex.NIS.Common.Devices
{
    public class ValbeBexHolidayScheduleDataToken
    {
        public ICompositeHolidaySchedule Composite { get; set; }

        public IValbeBexHolidayScheduleToken HolidaySchedule { get; set; }

        public short ScheduleIndex { get; set; }
    }
}
