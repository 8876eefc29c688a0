/*
 * Relays holiday-schedule writes and reads to the MessagesSender singleton and keeps no state;
 * TrySet returns the sender's result unchanged.
 */
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.ClientSide;
namespace Client.Core.Repositories
{
    internal partial class HolidayScheduleRepository : IRepository<long, CompositeHolidaySchedule>, IReadOnlyRepository<long, CompositeHolidaySchedule>
    {
        public bool TrySet(IEnumerable<CompositeHolidaySchedule> items)
        {
            // Materializes the sequence into a list first; a null items throws from ToList before
            // any message is sent.
            var converted = items.ToList();
            return MessagesSender.Instance.SetHolidaySchedules(converted);
        }

        public IEnumerable<CompositeHolidaySchedule> GetAll()
        {
            return MessagesSender.Instance.GetHolidaySchedules();
        }
    }
}
