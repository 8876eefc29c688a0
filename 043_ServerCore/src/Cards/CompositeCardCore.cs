using Calsavex.NIS.Common.Cards;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Server.Core.Cards
{
    /// <summary>
    /// The stored form of a composite card. Number and Code are those of its ValbeBex card.
    /// </summary>
    public class CompositeCardCore : ICompositeCard, IEquatable<CompositeCardCore>
    {
        public CompositeCardCore()
        {
            Cards = new List<CardBase>();
        }

        /// <summary>
        /// Only ValbeBex cards are copied; cards of any other kind are dropped.
        /// </summary>
        public CompositeCardCore(ICompositeCard card) : this()
        {
            Id = card.Id;
            GroupId = card.GroupId;
            HolderId = card.HolderId;
            Description = card.Description;
            foreach (var valbeBexCard in card.CardCollection.OfType<IValbeBexCard>())
            {
                Cards.Add(new ValbeBexCardCore(valbeBexCard));
            }
        }

        [XmlAttribute(nameof(Id))]
        public long Id { get; set; }

        [XmlAttribute(nameof(GroupId))]
        public long GroupId { get; set; }

        [XmlAttribute(nameof(HolderId))]
        public long HolderId { get; set; }

        [XmlAttribute(nameof(Description))]
        public string Description { get; set; }

        public List<CardBase> Cards { get; set; }

        public IEnumerable<ICard> CardCollection => Cards;

        [XmlIgnore]
        public long Number
        {
            get { return GetCard<ValbeBexCardCore>()?.Number ?? 0; }
            set { var card = GetCard<ValbeBexCardCore>(); if (card != null) card.Number = value; }
        }

        [XmlIgnore]
        public long Code
        {
            get { return GetCard<ValbeBexCardCore>()?.Code ?? 0; }
            set { var card = GetCard<ValbeBexCardCore>(); if (card != null) card.Code = value; }
        }

        public T GetCard<T>() where T : ICard
        {
            return Cards.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Compares the ids, the description and the cards in order.
        /// </summary>
        public bool Equals(CompositeCardCore other)
        {
            if (other == null || Id != other.Id || GroupId != other.GroupId || HolderId != other.HolderId
                || Description != other.Description || Cards.Count != other.Cards.Count)
                return false;
            for (var i = 0; i < Cards.Count; i++)
            {
                if (!Cards[i].Equals(other.Cards[i]))
                    return false;
            }
            return true;
        }
    }
}
