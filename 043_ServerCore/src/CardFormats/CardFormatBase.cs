using Calsavex.NIS.Common.CardFormats;
using System;
using System.Xml.Serialization;

namespace Server.Core.CardFormats
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read the concrete format where CardFormatBase is
    /// declared.
    /// </summary>
    [XmlInclude(typeof(ValbeBexCardFormatCore))]
    public abstract class CardFormatBase : ICardFormat, IEquatable<CardFormatBase>
    {
        public abstract bool Equals(CardFormatBase other);
    }

    /// <summary>
    /// The stored ValbeBex card format: bit counts and parity bits.
    /// </summary>
    public class ValbeBexCardFormatCore : CardFormatBase, IValbeBexCardFormat
    {
        public ValbeBexCardFormatCore()
        {
        }

        public ValbeBexCardFormatCore(IValbeBexCardFormat format)
        {
            TotalBits = format.TotalBits;
            ValidBits = format.ValidBits;
            ParityBit1 = format.ParityBit1;
            ParityBit2 = format.ParityBit2;
            ParityBit3 = format.ParityBit3;
        }

        [XmlAttribute(nameof(TotalBits))]
        public int TotalBits { get; set; }

        [XmlAttribute(nameof(ValidBits))]
        public int ValidBits { get; set; }

        [XmlAttribute(nameof(ParityBit1))]
        public int ParityBit1 { get; set; }

        [XmlAttribute(nameof(ParityBit2))]
        public int ParityBit2 { get; set; }

        [XmlAttribute(nameof(ParityBit3))]
        public int ParityBit3 { get; set; }

        public override bool Equals(CardFormatBase other)
        {
            return other is ValbeBexCardFormatCore o && TotalBits == o.TotalBits && ValidBits == o.ValidBits
                && ParityBit1 == o.ParityBit1 && ParityBit2 == o.ParityBit2 && ParityBit3 == o.ParityBit3;
        }
    }
}
