/*
 * Repository of group resources keyed by the combined controller and group id that
 * ResourceIdReader returns. Items are compared through EqualsComparer, because GroupResourceBase
 * does not implement IEquatable. One constructor reads and writes AccessGroupResources.xml in the
 * given directory through a ConcurrentRepository. The other uses a repository the caller supplies.
 */
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.AccessGroups;
using Server.Core.Mappings;
using Server.Core.Repositories;
using System.IO;

namespace Server.Core.AccessGroups.Repositories
{
    internal class AccessGroupResourceRepository : ServerRepositoryBase<ControllerResourceId, GroupResourceBase>
    {
        public AccessGroupResourceRepository(string configurationDirectory) : base(new ResourceIdReader(), new ResourceIdComparer(), new EqualsComparer<GroupResourceBase>())
        {
            var resource = new XmlFileRepository<AccessGroupResourceContainer, ControllerResourceId, GroupResourceBase>(Path.Combine(configurationDirectory, @"AccessGroupResources.xml"), false);
            Source = new ConcurrentRepository<ControllerResourceId, GroupResourceBase>(Reader, resource);
        }

        public AccessGroupResourceRepository(IRepository<ControllerResourceId, GroupResourceBase> source) : base(source, new ResourceIdReader(), new ResourceIdComparer(), new EqualsComparer<GroupResourceBase>())
        {
            Source = source;
        }
    }
}
