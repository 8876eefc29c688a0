using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using Server.Core.Mappings;
using Server.Core.Repositories;
using System.IO;

namespace Server.Core.Cards.Repositories
{
    /// <summary>
    /// Change detection uses Equals, so by reference: a resource changes in place.
    /// </summary>
    internal class CardResourceRepository : ServerRepositoryBase<ControllerResourceId, CardResourceBase>
    {
        public CardResourceRepository(string configurationDirectory) : base(new ResourceIdReader(), new ResourceIdComparer(), new EqualsComparer<CardResourceBase>())
        {
            var resource = new XmlFileRepository<CardResourceContainer, ControllerResourceId, CardResourceBase>(Path.Combine(configurationDirectory, @"CardResources.xml"), false);
            Source = new ConcurrentRepository<ControllerResourceId, CardResourceBase>(Reader, resource);
        }

        public CardResourceRepository(IRepository<ControllerResourceId, CardResourceBase> source) : base(source, new ResourceIdReader(), new ResourceIdComparer(), new EqualsComparer<CardResourceBase>())
        {
        }
    }
}
