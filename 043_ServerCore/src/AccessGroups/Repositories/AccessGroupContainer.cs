/*
 * Keyed container of access groups, used as the shape of the XML file.
 */
using Calsavex.NIS.Common.Helpers;
using Server.Core.AccessGroups;
using Server.Core.Repositories;

namespace Server.Core.AccessGroups.Repositories
{
    public class AccessGroupContainer : Container<long, AccessGroupCore>
    {

    }
}
