/*
 * Converts between the core composite and CompositeWeekSchedule in both directions, each way by
 * passing the source to the other type's constructor that accepts it.
 */
using Calsavex.NIS.Common.DataConverters;
using Calsavex.NIS.Common.WeekSchedules;


namespace Server.Core.WeekSchedules.Converters
{
    internal class CompositeWeekScheduleConverter : IDataConverter<CompositeWeekScheduleCore, CompositeWeekSchedule>
    {
        public CompositeWeekSchedule Convert(CompositeWeekScheduleCore source)
        {
            return new CompositeWeekSchedule(source);
        }

        public CompositeWeekScheduleCore Convert(CompositeWeekSchedule target)
        {
            return new CompositeWeekScheduleCore(target);
        }
    }
}
