/*
 * Gives the repository the key of a group resource: its combined controller and group id.
 */
using Calsavex.NIS.Common.Helpers;
using Server.Core.Mappings;

namespace Server.Core.AccessGroups
{
    internal class ResourceIdReader : IIdReader<ControllerResourceId, GroupResourceBase>
    {
        public ControllerResourceId ReadId(GroupResourceBase item)
        {
            return item.Id;
        }
    }
}
