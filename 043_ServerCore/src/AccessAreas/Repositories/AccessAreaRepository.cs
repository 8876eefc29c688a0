/*
 * Repository of access areas keyed by their long Id. Changed items are found by comparing them
 * with their Equals method. One constructor reads and writes AccessAreas.xml in the given
 * directory, wrapped in a ConcurrentRepository. The other uses a repository the caller supplies.
 */
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.AccessAreas;
using Server.Core.Repositories;
using System.IO;

namespace Server.Core.AccessAreas.Repositories
{
    internal class AccessAreaRepository : ServerRepositoryBase<long, AccessAreaCore>
    {
        public AccessAreaRepository(string configurationDirectory) : base(new IdentifiableReader<AccessAreaCore>(), new IdComparer<AccessAreaCore>(), new EquatableComparer<AccessAreaCore>())
        {
            var resource = new XmlFileRepository<AccessAreaContainer, long, AccessAreaCore>(Path.Combine(configurationDirectory, @"AccessAreas.xml"), false);
            // Reader comes from the base constructor, so it already exists when this line runs.
            Source = new ConcurrentRepository<long, AccessAreaCore>(Reader, resource);
        }

        public AccessAreaRepository(IRepository<long, AccessAreaCore> source) : base(source, new IdentifiableReader<AccessAreaCore>(), new IdComparer<AccessAreaCore>(), new EquatableComparer<AccessAreaCore>())
        {
            Source = source;
        }
    }
}
