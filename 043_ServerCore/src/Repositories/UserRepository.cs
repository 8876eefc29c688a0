/*
 * Answers user lookups by id for the long-keyed repository interface without storing users itself:
 * each lookup reads the full user list from the GroupsWithUsers singleton.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;


namespace Server.Core.Repositories
{
    internal class UserRepository : IRepository<long, User>
    {
        public bool TryAdd(User item)
        {
            throw new System.NotImplementedException();
        }

        public bool TryAdd(IEnumerable<User> items)
        {
            throw new System.NotImplementedException();
        }

        public bool TryRemove(User item)
        {
            throw new System.NotImplementedException();
        }

        public bool TryRemove(IEnumerable<User> items)
        {
            throw new System.NotImplementedException();
        }

        public bool TrySet(IEnumerable<User> items)
        {
            throw new System.NotImplementedException();
        }

        public Task<bool> TrySetAsync(IEnumerable<User> items)
        {
            throw new System.NotImplementedException();
        }

        public bool TryUpdate(long id, User newItem, User comparisonItem)
        {
            throw new System.NotImplementedException();
        }

        public User Get(System.Func<User, bool> predicate)
        {
            throw new System.NotImplementedException();
        }

        public User Get(long id)
        {
            // Scans every user on each call, so cost grows with the user count; when several users
            // share the id the first in ObtainAllUsers order wins, and when none match the result
            // is default(User).
            return GroupsWithUsers.Instance.ObtainAllUsers().Where(i => i.Id == id).FirstOrDefault();
        }

        public IEnumerable<User> GetAll(System.Func<User, bool> predicate)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<User> GetAll()
        {
            throw new System.NotImplementedException();
        }
    }
}
