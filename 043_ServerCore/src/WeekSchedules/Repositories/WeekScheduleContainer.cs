/*
 * Document type of WeekSchedules.xml: a list of composite week schedules.
 */
using Server.Core.Repositories;


namespace Server.Core.WeekSchedules.Repositories
{
    public class WeekScheduleContainer : Container<long, CompositeWeekScheduleCore>
    {
    }
}
