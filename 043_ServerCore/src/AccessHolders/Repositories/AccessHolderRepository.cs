using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.Repositories;
using System.IO;

namespace Server.Core.AccessHolders.Repositories
{
    internal class AccessHolderRepository : ServerRepositoryBase<long, CompositePersonCore>
    {
        /// <summary>
        /// Card holders live in AccessHolders.xml under the configuration directory.
        /// </summary>
        public AccessHolderRepository(string configurationDirectory) : base(new IdentifiableReader<CompositePersonCore>(), new IdComparer<CompositePersonCore>(), new EquatableComparer<CompositePersonCore>())
        {
            var resource = new XmlFileRepository<AccessHolderContainer, long, CompositePersonCore>(Path.Combine(configurationDirectory, @"AccessHolders.xml"), false);
            Source = new ConcurrentRepository<long, CompositePersonCore>(Reader, resource);
        }
    }
}
