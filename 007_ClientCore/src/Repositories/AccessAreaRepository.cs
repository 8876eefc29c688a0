/*
 * Delegates access-area reads and writes to the MessagesSender singleton and keeps no state of its
 * own.
 */
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace Client.Core.Repositories
{
    internal partial class AccessAreaRepository : IRepository<long, AccessArea>, IReadOnlyRepository<long, AccessArea>
    {
        public IEnumerable<AccessArea> GetAll()
        {
            return MessagesSender.Instance.GetAccessAreas();
        }

        public bool TrySet(IEnumerable<AccessArea> items)
        {
            // Materializes the sequence once into a list; a null items throws here, before any
            // message is sent.
            var converted = items.ToList();
            return MessagesSender.Instance.SetAccessAreas(converted);
        }
    }
}
