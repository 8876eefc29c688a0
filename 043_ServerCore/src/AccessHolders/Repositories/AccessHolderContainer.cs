using Server.Core.Repositories;

namespace Server.Core.AccessHolders.Repositories
{
    /// <summary>
    /// XML root collection for card holders, keyed by id.
    /// </summary>
    public class AccessHolderContainer : Container<long, CompositePersonCore>
    {
    }
}
