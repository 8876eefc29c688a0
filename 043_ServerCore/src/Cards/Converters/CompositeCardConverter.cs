using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.DataConverters;

namespace Server.Core.Cards.Converters
{
    /// <summary>
    /// Maps between the stored form and the shared model by copying constructors.
    /// </summary>
    internal class CompositeCardConverter : IDataConverter<CompositeCardCore, CompositeCard>
    {
        public CompositeCard Convert(CompositeCardCore source)
        {
            return new CompositeCard(source);
        }

        public CompositeCardCore Convert(CompositeCard target)
        {
            return new CompositeCardCore(target);
        }
    }
}
