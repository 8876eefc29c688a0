/*
 * Controller contract with its settings: schedule ids and getters that return int arrays, a reader
 * protocol id, an arm password string, a manager, a type, a program-card flag and its elements.
 * SET_TYPE_CONTROLLER reads DoorCount and MaxDoorCount through this interface.
 */
using System;
using ZENRIREN.Core.Entities;
using ZENRIREN.Entities.Enums;
using System.Collections.Generic;

namespace ZENRIREN.Entities
{
    public interface IValbeBexSettableController : IValbeBexController
    {
        Int64 DismissSecurityWeekScheduleId { get; set; }
        Int64 ActivateSecurityHolidayScheduleId { get; set; }
        Int64 ReaderProtocolId { get; set; }
        string ArmDisarmPassword { get; set; }

        ValbeBexManager ControllerManager { get; set; }

        CONTROLLER_TYPE ControllerType { get; set; }
        YES_NO ValbeBexProgramCardFunction { get; set; }

        IEnumerable<IValbeBexSettableElement> Elements { get; }

        int[] GetDismissSecurityWeekSchedule();
        int[] GetActivateScurityHolidaySchedule();
        CardFormat GetCardFormat();
    }
}
