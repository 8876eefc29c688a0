/*
 * Exposes device elements as a repository backed by the MessagesSender singleton. Only GetAll and
 * TrySet work: GetAll returns whatever MessagesSender supplies, and TrySet passes the whole
 * collection and returns its success flag. Every add, remove, lookup, update and async member
 * throws NotSupportedException, so callers can only read the full set or write the full set.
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
    internal class AppObjectRepository : IRepository<long, AppObject>
    {
        public bool TryAdd(AppObject item)
        {
            throw new NotSupportedException();
        }

        public bool TryAdd(IEnumerable<AppObject> items)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(AppObject item)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(IEnumerable<AppObject> items)
        {
            throw new NotSupportedException();
        }

        public AppObject Get(Func<AppObject, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public AppObject Get(long id)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<AppObject> GetAll(Func<AppObject, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<AppObject> GetAll()
        {
            // Nothing is cached here, so each call asks MessagesSender again.
            return MessagesSender.Instance.GetDeviceElements();
        }

        public bool TrySet(IEnumerable<AppObject> items)
        {
            // Turning the sequence into a list first means a lazy query runs exactly once, and the
            // sender receives a concrete List.
            var list = items.ToList();
            return MessagesSender.Instance.SetDeviceElements(list);
        }

        public Task<bool> TrySetAsync(IEnumerable<AppObject> items)
        {
            throw new NotSupportedException();
        }

        public bool TryUpdate(long id, AppObject newItem, AppObject comparisonItem)
        {
            throw new NotSupportedException();
        }
    }
}
