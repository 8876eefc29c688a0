/*
 * Group of card formats with an id and a name. The default constructor starts with one ValbeBex
 * format, while the copy constructor starts with an empty list and copies only ValbeBex formats.
 * GetCardFormat returns the first format of the requested type, or default(T) when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.CardFormats
{
    [Serializable]
    public class CompositeCardFormat : ICompositeCardFormat
    {
        public CompositeCardFormat()
        {
            // This starting format has TotalBits 36, ParityBit1 1 and ParityBit2 36, and leaves
            // ValidBits and ParityBit3 at zero.
            Formats = new List<ICardFormat> { new ValbeBexCardFormat { TotalBits = 36, ParityBit1 = 1, ParityBit2 = 36 } };
        }

        public CompositeCardFormat(ICompositeCardFormat cardFormatComposite)
        {
            Id = cardFormatComposite.Id;
            Name = cardFormatComposite.Name;
            Formats = new List<ICardFormat>();
            // Only formats implementing IValbeBexCardFormat are copied; formats of any other kind
            // in the source are dropped.
            foreach (var cardFormat in cardFormatComposite.CardFormats)
            {
                if (cardFormat is IValbeBexCardFormat)
                {
                    Formats.Add(new ValbeBexCardFormat((IValbeBexCardFormat)cardFormat));
                }
            }
        }

        public long Id { get; set; }

        public string Name { get; set; }

        public List<ICardFormat> Formats { get; set; }

        public IEnumerable<ICardFormat> CardFormats => Formats;

        public T GetCardFormat<T>() where T : ICardFormat
        {
            return (from f in Formats where f is T select (T)f).FirstOrDefault();
        }
    }
}
