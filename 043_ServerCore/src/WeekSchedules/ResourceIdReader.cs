/*
 * Gives repositories each resource's key, the ControllerResourceId rebuilt from its controller and
 * schedule ids.
 */
using Calsavex.NIS.Common.Helpers;

using Server.Core.Mappings;


namespace Server.Core.WeekSchedules
{
    internal class ResourceIdReader : IIdReader<ControllerResourceId, WeekScheduleResourceBase>
    {
        public ControllerResourceId ReadId(WeekScheduleResourceBase item)
        {
            return item.Id;
        }
    }
}
