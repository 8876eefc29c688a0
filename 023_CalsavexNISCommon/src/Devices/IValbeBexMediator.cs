/*
 * Supplies a ValbeBex controller with its groups, cards, week schedules and holiday schedules as
 * data tokens. Each Get filters by the onlyDirty flag, each CompleteSend method takes one item id,
 * and ResetResources takes only the controller id.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Devices
{
    public interface IValbeBexMediator
    {
        IEnumerable<ValbeBexGroupDataToken> GetGroups(long controllerId, bool onlyDirty);
        IEnumerable<ValbeBexCardDataToken> GetCards(long controllerId, bool onlyDirty);

        void ResetResources(long controllerId);
        void CompleteSendGroup(long controllerId, long groupId);
        void CompleteSendCard(long controllerId, long cardId);
        IEnumerable<ValbeBexWeekScheduleDataToken> GetWeekSchedules(long controllerId, bool onlyDirty);
        IEnumerable<ValbeBexHolidayScheduleDataToken> GetHolidaySchedules(long controllerId, bool onlyDirty);
        void CompleteSendHolidaySchedule(long controllerId, long holidayScheduleId);
        void CompleteSendWeekSchedule(long controllerId, long weekScheduleId);
    }
}
