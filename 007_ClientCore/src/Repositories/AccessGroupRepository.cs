/*
 * Relays access-group reads and writes to the MessagesSender singleton and holds no state of its
 * own.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace Client.Core.Repositories
{
    internal partial class AccessGroupRepository : IRepository<long, AccessGroup>, IReadOnlyRepository<long, AccessGroup>
    {
        public IEnumerable<AccessGroup> GetAll()
        {
            return MessagesSender.Instance.GetAccessGroups();
        }

        public bool TrySet(IEnumerable<AccessGroup> items)
        {
            // The sequence is enumerated exactly once into a list; a null argument throws from
            // ToList before anything is sent.
            var converted = items.ToList();
            return MessagesSender.Instance.SetAccessGroups(converted);
        }
    }
}
