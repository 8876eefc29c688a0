/*
 * Exposes users as a read-only repository backed by the MessagesSender singleton. GetAll is the
 * only working member. Adding, removing, replacing, updating and every lookup by id or predicate
 * throw NotSupportedException, so users can be listed here but never changed.
 */
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorsaTor.Essential;

namespace Client.Core.Repositories
{
    internal class UserRepository : IRepository<long, User>
    {
        public bool TryAdd(User item)
        {
            throw new NotSupportedException();
        }

        public bool TryAdd(IEnumerable<User> items)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(User item)
        {
            throw new NotSupportedException();
        }

        public bool TryRemove(IEnumerable<User> items)
        {
            throw new NotSupportedException();
        }

        public bool TrySet(IEnumerable<User> items)
        {
            throw new NotSupportedException();
        }

        public Task<bool> TrySetAsync(IEnumerable<User> items)
        {
            throw new NotSupportedException();
        }

        public bool TryUpdate(long id, User newItem, User comparisonItem)
        {
            throw new NotSupportedException();
        }

        public User Get(Func<User, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public User Get(long id)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<User> GetAll(Func<User, bool> predicate)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<User> GetAll()
        {
            // Nothing is cached, so every call fetches the full user list from MessagesSender.
            return MessagesSender.Instance.GetAllUsers();
        }
    }
}
