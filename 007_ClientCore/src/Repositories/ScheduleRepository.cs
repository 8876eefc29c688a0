/*
 * Exposes schedules as a repository backed by the MessagesSender singleton. GetAll fetches every
 * schedule, and TrySet sends the whole collection and returns the sender's success flag. Every
 * single-item, predicate, id, update and async member throws NotSupportedException, so callers
 * must work with the full set.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Core.Repositories
{
    internal class ScheduleRepository : IRepository<long, Schedule>
    {
        public bool TryAdd(Schedule item)
        {
            throw new NotSupportedException();
        }

        public bool TryAdd(IEnumerable<Schedule> items)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(Schedule item)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(IEnumerable<Schedule> items)
        {
            throw new NotSupportedException();
        }

        public Schedule Get(Func<Schedule, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public Schedule Get(long id)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Schedule> GetAll(Func<Schedule, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Schedule> GetAll()
        {
            // Each call goes to MessagesSender again, because the repository keeps no local copy.
            return MessagesSender.Instance.GetSchedules();
        }

        public bool TrySet(IEnumerable<Schedule> items)
        {
            // The sequence is turned into a list before sending, so a lazy query is evaluated only
            // once.
            return MessagesSender.Instance.SaveSchedules(items.ToList());
        }

        public Task<bool> TrySetAsync(IEnumerable<Schedule> items)
        {
            throw new NotSupportedException();
        }

        public bool TryUpdate(long id, Schedule newItem, Schedule comparisonItem)
        {
            throw new NotSupportedException();
        }
    }
}
