/*
 * Input settings: a contact type, arming week and holiday schedule ids, and getters that return
 * both schedules as int arrays.
 */
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Entities
{
    public interface IValbeBexSettableInput : IValbeBexSettableElement
    {
        NO_NC NO_NC { get; set; }
        long ArmWeekScheduleId { get; set; }
        long ArmHolidayScheduleId { get; set; }

        int[] GetInputWeekSchedule();
        int[] GetInputHolidaySchedule();
    }
}
