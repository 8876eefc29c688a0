using Calsavex.NIS.Common.Cards;
using System;
using System.Xml.Serialization;

namespace Server.Core.Cards
{
    /// <summary>
    /// The stored ValbeBex card. A default ExpirationDate means the card does not expire.
    /// </summary>
    public class ValbeBexCardCore : CardBase, IValbeBexCard, IEquatable<ValbeBexCardCore>
    {
        public ValbeBexCardCore()
        {
        }

        public ValbeBexCardCore(IValbeBexCard card)
        {
            Number = card.Number;
            Code = card.Code;
            ExpirationDate = card.ExpirationDate;
        }

        public override long Number { get; set; }

        public override long Code { get; set; }

        [XmlAttribute(nameof(ExpirationDate))]
        public DateTime ExpirationDate { get; set; }

        public bool CanExpire => ExpirationDate != default(DateTime);

        public override bool Equals(CardBase other)
        {
            return Equals(other as ValbeBexCardCore);
        }

        public bool Equals(ValbeBexCardCore other)
        {
            return other != null && Number == other.Number && Code == other.Code && ExpirationDate == other.ExpirationDate;
        }
    }
}
