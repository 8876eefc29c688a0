using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.DataConverters;

namespace Server.Core.CardFormats.Converters
{
    /// <summary>
    /// Maps between the stored form and the shared model by copying constructors.
    /// </summary>
    internal class CompositeCardFormatConverter : IDataConverter<CompositeCardFormatCore, CompositeCardFormat>
    {
        public CompositeCardFormat Convert(CompositeCardFormatCore source)
        {
            return new CompositeCardFormat(source);
        }

        public CompositeCardFormatCore Convert(CompositeCardFormat target)
        {
            return new CompositeCardFormatCore(target);
        }
    }
}
