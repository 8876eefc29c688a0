/*
 * Repository of access groups keyed by their long Id. Changed items are found through their Equals
 * method. One constructor reads and writes AccessGroups.xml in the given directory, wrapped in a
 * ConcurrentRepository. The other passes an existing repository to the base.
 */
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.AccessGroups;
using Server.Core.Repositories;
using System.IO;

namespace Server.Core.AccessGroups.Repositories
{
    internal class AccessGroupRepository : ServerRepositoryBase<long, AccessGroupCore>
    {
        public AccessGroupRepository(string configurationDirectory) : base(new IdentifiableReader<AccessGroupCore>(), new IdComparer<AccessGroupCore>(), new EquatableComparer<AccessGroupCore>())
        {
            var resource = new XmlFileRepository<AccessGroupContainer, long, AccessGroupCore>(Path.Combine(configurationDirectory, @"AccessGroups.xml"), false);
            // Reader is set by the base constructor, so it is ready to pass to the wrapper here.
            Source = new ConcurrentRepository<long, AccessGroupCore>(Reader, resource);
        }

        public AccessGroupRepository(IRepository<long, AccessGroupCore> source) : base(source, new IdentifiableReader<AccessGroupCore>(), new IdComparer<AccessGroupCore>(), new EquatableComparer<AccessGroupCore>())
        {
        }
    }
}
