using Server.Core.Repositories;

namespace Server.Core.CardFormats.Repositories
{
    /// <summary>
    /// XML root collection for card formats, keyed by id.
    /// </summary>
    public class CardFormatContainer : Container<long, CompositeCardFormatCore>
    {
    }
}
