/*
 * A card format built from several ICardFormat parts that is also an ICardFormat. GetCardFormat<T>
 * returns the part of type T.
 */
using Calsavex.NIS.Common.Entities;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CardFormats
{
    public interface ICompositeCardFormat : IIdentifiable, INameable, ICardFormat
    {
        IEnumerable<ICardFormat> CardFormats { get; }
        T GetCardFormat<T>() where T : ICardFormat;
    }
}
