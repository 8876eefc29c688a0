/*
 * Exposes composite week schedules as a repository backed by the MessagesSender singleton. GetAll
 * returns the full set from the sender, and TrySet sends a complete collection and returns the
 * sender's success flag. Every single-item add, remove, update, lookup and async member throws
 * NotSupportedException, so callers must read and write the whole set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;

namespace Client.Core.Repositories
{
    /// <summary>
    /// The long key comes from the interface, but Get(long) throws, so ids cannot be used for
    /// lookup here.
    /// </summary>
    internal class WeekScheduleRepository : IRepository<long, CompositeWeekSchedule>
    {
        public bool TryAdd(CompositeWeekSchedule item)
        {
            throw new NotSupportedException();
        }

        public bool TryAdd(IEnumerable<CompositeWeekSchedule> items)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(CompositeWeekSchedule item)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(IEnumerable<CompositeWeekSchedule> items)
        {
            throw new NotSupportedException();
        }

        public bool TrySet(IEnumerable<CompositeWeekSchedule> items)
        {
            // Turning the sequence into a list first means a lazy query runs exactly once, and
            // SetWeekSchedules receives a concrete List.
            var list = items.ToList();
            return MessagesSender.Instance.SetWeekSchedules(list);
        }

        public Task<bool> TrySetAsync(IEnumerable<CompositeWeekSchedule> items)
        {
            throw new NotSupportedException();
        }

        public bool TryUpdate(long id, CompositeWeekSchedule newItem, CompositeWeekSchedule comparisonItem)
        {
            throw new NotSupportedException();
        }

        public CompositeWeekSchedule Get(Func<CompositeWeekSchedule, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public CompositeWeekSchedule Get(long id)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<CompositeWeekSchedule> GetAll(Func<CompositeWeekSchedule, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<CompositeWeekSchedule> GetAll()
        {
            // Nothing is cached locally, so each call asks MessagesSender for the week schedules
            // again.
            return MessagesSender.Instance.GetWeekSchedules();
        }
    }
}
