/*
 * Document type of WeekScheduleResources.xml, keyed by controller and resource id.
 */
using Server.Core.Mappings;
using Server.Core.Repositories;


namespace Server.Core.WeekSchedules.Repositories
{
    public class WeekScheduleResourceContainer : Container<ControllerResourceId, WeekScheduleResourceBase>
    {
    }
}
