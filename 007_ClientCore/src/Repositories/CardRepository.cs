/*
 * Relays card reads and writes to the MessagesSender singleton, whose methods here are named
 * GetAccessCards and SetAccessCards.
 */
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Linq;

namespace Client.Core.Repositories
{
    internal partial class CardRepository : IRepository<long, CompositeCard>, IReadOnlyRepository<long, CompositeCard>
    {
        public IEnumerable<CompositeCard> GetAll()
        {
            return MessagesSender.Instance.GetAccessCards();
        }

        public bool TrySet(IEnumerable<CompositeCard> items)
        {
            // Enumerates the items once into a list; a null argument throws here, before the
            // sender is reached.
            var converted = items.ToList();
            return MessagesSender.Instance.SetAccessCards(converted);
        }
    }
}
