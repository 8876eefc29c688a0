using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Calsavex.NIS.Common.Cards
{
    /// <summary>
    /// A card of the access control with its group and holder, and one card per system. Number
    /// and Code are those of its ValbeBex card; a new composite starts with one.
    /// </summary>
    [Serializable]
    public class CompositeCard : ICompositeCard
    {
        public CompositeCard()
        {
            Cards = new List<ICard> { new ValbeBexCard() };
        }

        /// <summary>
        /// Only ValbeBex cards are copied, each into a new object.
        /// </summary>
        public CompositeCard(ICompositeCard card)
        {
            Id = card.Id;
            GroupId = card.GroupId;
            HolderId = card.HolderId;
            Description = card.Description;
            Cards = new List<ICard>();
            foreach (var c in card.CardCollection.OfType<IValbeBexCard>())
            {
                Cards.Add(new ValbeBexCard(c));
            }
        }

        public long Id { get; set; }

        public long GroupId { get; set; }

        public long HolderId { get; set; }

        public string Description { get; set; }

        public List<ICard> Cards { get; set; }

        public IEnumerable<ICard> CardCollection => Cards;

        public long Number
        {
            get { return GetCard<ValbeBexCard>()?.Number ?? 0; }
            set { var card = GetCard<ValbeBexCard>(); if (card != null) card.Number = value; }
        }

        public long Code
        {
            get { return GetCard<ValbeBexCard>()?.Code ?? 0; }
            set { var card = GetCard<ValbeBexCard>(); if (card != null) card.Code = value; }
        }

        public T GetCard<T>() where T : ICard
        {
            return Cards.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Id, group, holder, the number, code and expiry of the ValbeBex card, then Description,
        /// which alone may contain commas.
        /// </summary>
        public string ToCsv()
        {
            var card = GetCard<ValbeBexCard>() ?? new ValbeBexCard();
            return string.Join(",", Id, GroupId, HolderId, card.Number, card.Code,
                card.ExpirationDate.ToString("o", CultureInfo.InvariantCulture), Description);
        }

        /// <summary>
        /// Reads a line written by ToCsv into this composite, with one ValbeBex card.
        /// </summary>
        public void FromCsv(string line)
        {
            var tokens = line.Split(new[] { ',' }, 7);
            Id = long.Parse(tokens[0]);
            GroupId = long.Parse(tokens[1]);
            HolderId = long.Parse(tokens[2]);
            Cards = new List<ICard>
            {
                new ValbeBexCard
                {
                    Number = long.Parse(tokens[3]),
                    Code = long.Parse(tokens[4]),
                    ExpirationDate = DateTime.Parse(tokens[5], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                }
            };
            Description = tokens[6];
        }
    }
}
