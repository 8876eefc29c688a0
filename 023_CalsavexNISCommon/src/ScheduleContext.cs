/*
 * Context reporting a schedule's state: Id is the schedule id and Value tells whether it is
 * active.
 */
namespace Calsavex.NIS.Common
{
    public class ScheduleContext : TriggerContext<bool>
    {
        public ScheduleContext(long scheduleId, bool isActive) : base(null, scheduleId, isActive)
        {
        }
    }
}
