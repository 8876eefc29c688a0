/*
 * One ValbeBex access right: a controller, a reader, a week schedule and a holiday schedule, each
 * given by a long id.
 */
namespace Calsavex.NIS.Common.AccessGroups
{
    public interface IValbeBexAccessRight
    {
        long ControllerId { get; }
        long ReaderId { get; }
        long WeekScheduleId { get; }
        long HolidayScheduleId { get; }
    }
}
