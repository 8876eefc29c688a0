/*
 * Container of group resources keyed by controller id and group id, used as the shape of the XML
 * file.
 */
using Calsavex.NIS.Common.Helpers;
using Server.Core.Mappings;
using Server.Core.Repositories;

namespace Server.Core.AccessGroups.Repositories
{
    public class AccessGroupResourceContainer : Container<ControllerResourceId, GroupResourceBase>
    {

    }
}
