using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.Repositories;
using System.IO;

namespace Server.Core.CardFormats.Repositories
{
    internal class CardFormatRepository : ServerRepositoryBase<long, CompositeCardFormatCore>
    {
        /// <summary>
        /// Card formats live in CardFormats.xml under the configuration directory.
        /// </summary>
        public CardFormatRepository(string configurationDirectory) : base(new IdentifiableReader<CompositeCardFormatCore>(), new IdComparer<CompositeCardFormatCore>(), new EquatableComparer<CompositeCardFormatCore>())
        {
            var resource = new XmlFileRepository<CardFormatContainer, long, CompositeCardFormatCore>(Path.Combine(configurationDirectory, @"CardFormats.xml"), false);
            Source = new ConcurrentRepository<long, CompositeCardFormatCore>(Reader, resource);
        }
    }
}
