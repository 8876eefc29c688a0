using System;

namespace Calsavex.NIS.Common.Cards
{
    /// <summary>
    /// A ValbeBex card. A default ExpirationDate means the card does not expire.
    /// </summary>
    [Serializable]
    public class ValbeBexCard : IValbeBexCard
    {
        public ValbeBexCard()
        {
        }

        public ValbeBexCard(IValbeBexCard card)
        {
            Number = card.Number;
            Code = card.Code;
            ExpirationDate = card.ExpirationDate;
        }

        public long Number { get; set; }

        public long Code { get; set; }

        public DateTime ExpirationDate { get; set; }

        public bool CanExpire => ExpirationDate != default(DateTime);
    }
}
