/*
 * Implements the schedule repository over the process-wide Schedules.Instance singleton, holding
 * no state of its own.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Server.Core.Repositories
{
    internal class ScheduleRepository : IRepository<long, Schedule>
    {
        public bool TryAdd(Schedule item)
        {
            throw new NotImplementedException();
        }

        public bool TryAdd(IEnumerable<Schedule> items)
        {
            throw new NotImplementedException();
        }

        public bool TryRemove(Schedule item)
        {
            throw new NotImplementedException();
        }

        public bool TryRemove(IEnumerable<Schedule> items)
        {
            throw new NotImplementedException();
        }

        public Schedule Get(Func<Schedule, bool> predicate)
        {
            throw new NotImplementedException();
        }

        public Schedule Get(long id)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Schedule> GetAll(Func<Schedule, bool> predicate)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Schedule> GetAll()
        {
            // Hands back Schedules.Instance.Items directly, typed as IEnumerable<Schedule>; this
            // class adds no copying or filtering, so callers reach the same object the singleton
            // exposes.
            return Schedules.Instance.Items;
        }

        public bool TrySet(IEnumerable<Schedule> items)
        {
            throw new NotImplementedException();
        }

        public Task<bool> TrySetAsync(IEnumerable<Schedule> items)
        {
            throw new NotImplementedException();
        }

        public bool TryUpdate(long id, Schedule newItem, Schedule comparisonItem)
        {
            throw new NotImplementedException();
        }
    }
}
