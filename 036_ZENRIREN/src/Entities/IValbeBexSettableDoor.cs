/*
 * Door settings: the lock relay and timings, schedule ids and their getters, the open mode,
 * contact types and two interlock flags. SET_INTERLOCK_GROUPS places each door's bit by the Nb of
 * the base contract, not by DoorNb.
 */
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Entities
{
    public interface IValbeBexSettableDoor : IValbeBexSettableElement
    {
        int DoorLockRelayNb { get; set; }
        int DoorLockDelay { get; set; }
        int DoorOpenTimeout { get; set; }
        long NormalOpenAccessScheduleId { get; set; }
        int DoorNb { get; set; }
        long ExitButtonAccessScheduleId { get; set; }
        bool InterlockGroup1 { get; set; }
        bool InterlockGroup2 { get; set; }
        DOOR_OPEN_MODE OpenMode { get; set; }
        NO_NC ButtonType { get; set; }
        NO_NC MagnetType { get; set; }

        int[] GetExitButtonWeekSchedule();
        int[] GetDoorOpenModeSchedule();
    }
}
