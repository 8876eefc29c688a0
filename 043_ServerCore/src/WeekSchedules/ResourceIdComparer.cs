/*
 * Matches resources by composite key alone: equal controller and schedule ids mean equal, whatever
 * the index, dirty flag or reference count.
 */
using System.Collections.Generic;


namespace Server.Core.WeekSchedules
{
    internal class ResourceIdComparer : IEqualityComparer<WeekScheduleResourceBase>
    {
        public bool Equals(WeekScheduleResourceBase x, WeekScheduleResourceBase y)
        {
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(WeekScheduleResourceBase obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
