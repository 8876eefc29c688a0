/*
 * Plain holder that pairs a composite week schedule with its week schedule token and a short
 * index.
 */
using Calsavex.NIS.Common.WeekSchedules;

namespace Calsavex.NIS.Common.Devices
{
    public class ValbeBexWeekScheduleDataToken
    {
        public ICompositeWeekSchedule Composite { get; set; }

        public IValbeBexWeekScheduleToken WeekSchedule { get; set; }

        public short ScheduleIndex { get; set; }
    }
}
