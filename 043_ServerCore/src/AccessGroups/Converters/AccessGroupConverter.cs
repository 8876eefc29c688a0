/*
 * Converts access groups both ways between the stored model and the shared AccessGroup entity.
 * Each direction passes the object to the other type's copy constructor.
 */
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.DataConverters;
using Server.Core.AccessGroups;

namespace Server.Core.AccessGroups.Converters
{
    internal class AccessGroupConverter : IDataConverter<AccessGroupCore, AccessGroup>
    {
        public AccessGroup Convert(AccessGroupCore source)
        {
            return new AccessGroup(source);
        }

        public AccessGroupCore Convert(AccessGroup target)
        {
            return new AccessGroupCore(target);
        }
    }
}
