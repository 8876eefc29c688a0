using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.DataConverters;

namespace Server.Core.AccessHolders.Converters
{
    /// <summary>
    /// Maps between the stored form and the shared model by copying constructors.
    /// </summary>
    internal class AccessHolderConverter : IDataConverter<CompositePersonCore, CompositePerson>
    {
        public CompositePerson Convert(CompositePersonCore source)
        {
            return new CompositePerson(source);
        }

        public CompositePersonCore Convert(CompositePerson target)
        {
            return new CompositePersonCore(target);
        }
    }
}
