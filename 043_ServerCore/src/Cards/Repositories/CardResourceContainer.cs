using Server.Core.Mappings;
using Server.Core.Repositories;

namespace Server.Core.Cards.Repositories
{
    /// <summary>
    /// XML root collection for card-to-controller slots, keyed by controller and card.
    /// </summary>
    public class CardResourceContainer : Container<ControllerResourceId, CardResourceBase>
    {
    }
}
