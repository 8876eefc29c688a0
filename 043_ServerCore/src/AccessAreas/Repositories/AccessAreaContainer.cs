using Calsavex.NIS.Common.Helpers;
using Server.Core.AccessAreas;
using Server.Core.Repositories;

namespace Server.Core.AccessAreas.Repositories
{
    /// <summary>
    /// Keyed container of access areas, used as the shape of the XML file.
    /// </summary>
    public class AccessAreaContainer : Container<long, AccessAreaCore>
    {

    }
}
