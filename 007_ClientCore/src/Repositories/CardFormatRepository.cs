/*
 * Relays card-format writes and reads to the MessagesSender singleton; TrySet returns whatever the
 * sender's setter reports.
 */
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace Client.Core.Repositories
{
    internal partial class CardFormatRepository : IRepository<long, CompositeCardFormat>, IReadOnlyRepository<long, CompositeCardFormat>
    {
        public bool TrySet(IEnumerable<CompositeCardFormat> items)
        {
            // Turns the input into a list before the call; passing null throws from ToList, so no
            // message goes out.
            var converted = items.ToList();
            return MessagesSender.Instance.SetCardFormats(converted);
        }

        public IEnumerable<CompositeCardFormat> GetAll()
        {
            return MessagesSender.Instance.GetCardFormats();
        }
    }
}
