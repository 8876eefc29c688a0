using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.Repositories;
using System.IO;

namespace Server.Core.Cards.Repositories
{
    internal class CardRepository : ServerRepositoryBase<long, CompositeCardCore>
    {
        /// <summary>
        /// Cards live in Cards.xml under the configuration directory.
        /// </summary>
        public CardRepository(string configurationDirectory) : base(new IdentifiableReader<CompositeCardCore>(), new IdComparer<CompositeCardCore>(), new EquatableComparer<CompositeCardCore>())
        {
            var resource = new XmlFileRepository<CardContainer, long, CompositeCardCore>(Path.Combine(configurationDirectory, @"Cards.xml"), false);
            Source = new ConcurrentRepository<long, CompositeCardCore>(Reader, resource);
        }

        public CardRepository(IRepository<long, CompositeCardCore> source) : base(source, new IdentifiableReader<CompositeCardCore>(), new IdComparer<CompositeCardCore>(), new EquatableComparer<CompositeCardCore>())
        {
        }
    }
}
