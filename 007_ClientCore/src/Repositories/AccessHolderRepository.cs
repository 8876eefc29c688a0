/*
 * Relays reads and writes of access holders, as CompositePerson items, to the MessagesSender
 * singleton without keeping state.
 */
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace Client.Core.Repositories
{
    internal partial class AccessHolderRepository : IRepository<long, CompositePerson>, IReadOnlyRepository<long, CompositePerson>
    {
        public IEnumerable<CompositePerson> GetAll()
        {
            return MessagesSender.Instance.GetAccessHolders();
        }

        public bool TrySet(IEnumerable<CompositePerson> items)
        {
            // Copies the items into a list first, so a lazy sequence runs once, and a null items
            // throws before sending.
            var converted = items.ToList();
            return MessagesSender.Instance.SetAccessHolders(converted);
        }
    }
}
