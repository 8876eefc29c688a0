/*
 * Converts composite holiday schedules in both directions between the server core type and the
 * common CompositeHolidaySchedule by handing each object to the other type's constructor.
 */
using Calsavex.NIS.Common.DataConverters;
using Calsavex.NIS.Common.HolidaySchedules;
using System;

namespace Server.Core.HolidaySchedules.Converters
{
    internal class CompositeHolidayScheduleConverter : IDataConverter<CompositeHolidayScheduleCore, CompositeHolidaySchedule>
    {
        public CompositeHolidaySchedule Convert(CompositeHolidayScheduleCore source)
        {
            return new CompositeHolidaySchedule(source);
        }

        public CompositeHolidayScheduleCore Convert(CompositeHolidaySchedule target)
        {
            // Goes through the core constructor, so only ValbeBex holidays survive the
            // conversion.
            return new CompositeHolidayScheduleCore(target);
        }
    }
}
