using Server.Core.Repositories;

namespace Server.Core.Cards.Repositories
{
    /// <summary>
    /// XML root collection for cards, keyed by card id.
    /// </summary>
    public class CardContainer : Container<long, CompositeCardCore>
    {
    }
}
