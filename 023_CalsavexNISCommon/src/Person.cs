/*
 * Describes a person known to the access-control side: a name, an id and a list of cards. Each
 * card is identified by ACParentId together with ACId or CardNb. The IsMyCard overloads test card
 * ownership by different key combinations, and UpdateIfMy copies fresh card data onto the matching
 * stored card. The XmlInclude attributes let the XmlSerializer read and write the listed
 * subclasses through this base type, and the picture is looked up on disk by id.
 */
namespace Calsavex.NIS.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Calsavex.NIS.Common.Entities;

    [Serializable]
    [System.Xml.Serialization.XmlType("Person")]
    [System.Xml.Serialization.XmlInclude(typeof(Personnel))]
    [System.Xml.Serialization.XmlInclude(typeof(GalaxyPersonel))]
    [System.Xml.Serialization.XmlInclude(typeof(SiemensPersonel))]
    [System.Xml.Serialization.XmlInclude(typeof(HartmannPersonel))]
    [System.Xml.Serialization.XmlInclude(typeof(AssaPerson))]
    [System.Xml.Serialization.XmlInclude(typeof(DscNeoPersonel))]
    [System.Xml.Serialization.XmlInclude(typeof(CaltetoPerson))]
    [System.Xml.Serialization.XmlInclude(typeof(KantechRestPerson))]
    [System.Xml.Serialization.XmlInclude(typeof(SaikPerson))]
    public class Person : IElement, IIdentifiable, INameable
    {
        /// <summary>
        /// Created lazily by Cards, which has no setter, so readers never see a null list.
        /// </summary>
        private List<ACCard> cards;

        public string Name { get; set; }

        public long Id { get; set; }

        /// <summary>
        /// Holds the name of the last passed door.
        /// Please do not delete XmlIgnore.
        /// At least 2 persons cannot be serialized if this attribute is visible.
        /// The formatter serializes the door too and it contains ToString() an element of a list uncluding the same person -> infinit loop 
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string LastDoorName { get; set; }

        public List<ACCard> Cards
        {
            get
            {
                if (this.cards == null)
                {
                    this.cards = new List<ACCard>();
                }

                return this.cards;
            }
        }

        public Person()
        {
        }

        public Person(ACCard card)
        {
            // Builds a person around one card, with a new id from Kernel.GetNewId and the card's
            // name.
            this.Id = Kernel.GetNewId();
            this.Name = card.Name;
            this.Cards.Add(card);
        }

        /// <summary>
        /// Matches on ACParentId and ACId; true when at least one stored card matches.
        /// </summary>
        public virtual bool IsMyCard(ACCard card)
        {
            return (from c in this.Cards
                    where c.ACParentId == card.ACParentId && c.ACId == card.ACId
                    select c).Count() > 0;
        }

        /// <summary>
        /// Matches on ACParentId and card number instead of ACId.
        /// </summary>
        internal virtual bool IsMyCard(long aCParentId, string cardNb)
        {
            return (from c in this.Cards
                    where c.ACParentId == aCParentId && c.CardNb == cardNb
                    select c).Count() > 0;
        }

        /// <summary>
        /// True when any card belongs to the given parent id, whatever its number.
        /// </summary>
        public virtual bool IsMyCard(long aCParentId)
        {
            return (from c in this.Cards
                    where c.ACParentId == aCParentId
                    select c).Count() > 0;
        }

        public virtual bool IsMyCard(long aCParentId, long cardId)
        {
            return (from c in Cards
                    where c.ACParentId == aCParentId && c.ACId == cardId
                    select c).Count() > 0;
        }

        /// <summary>
        /// Finds the stored card equal on parent id, ACId and card number; with no match nothing
        /// changes. The incoming name overwrites both the person's and the card's name.
        /// UpdateDateTime only moves forward: a stored 10:00 and an incoming 09:00 keep 10:00.
        /// </summary>
        internal void UpdateIfMy(ACCard card)
        {
            ACCard dbCard = (from c in Cards
                             where c.ACParentId == card.ACParentId &&
                                c.ACId == card.ACId &&
                                c.CardNb == card.CardNb
                             select c).FirstOrDefault();
            if (dbCard != null)
            {
                this.Name = card.Name;
                dbCard.Name = card.Name;
                dbCard.CardType = card.CardType;
                dbCard.AdditionalCardOrdinalNumber = card.AdditionalCardOrdinalNumber;
                dbCard.CanConvertHexDec = card.CanConvertHexDec;
                dbCard.ConvertedCardNb = card.ConvertedCardNb;
                if (
                    card.UpdateDateTime > dbCard.UpdateDateTime
                    )
                {
                    dbCard.UpdateDateTime = card.UpdateDateTime;
                }
            }
        }
        /// <summary>
        /// Uses the same match as above, but update true forces the incoming UpdateDateTime even
        /// when it is older. Unlike that overload, it leaves CanConvertHexDec and ConvertedCardNb
        /// untouched.
        /// </summary>
        internal void UpdateIfMy(ACCard card, Boolean update)
        {
            ACCard dbCard = (from c in Cards
                             where c.ACParentId == card.ACParentId &&
                                c.ACId == card.ACId &&
                                c.CardNb == card.CardNb
                             select c).FirstOrDefault();
            if (dbCard != null)
            {
                this.Name = card.Name;
                dbCard.Name = card.Name;
                dbCard.CardType = card.CardType;
                dbCard.AdditionalCardOrdinalNumber = card.AdditionalCardOrdinalNumber;
                if (
                    card.UpdateDateTime > dbCard.UpdateDateTime
                    ||
                    update
                    )
                {
                    dbCard.UpdateDateTime = card.UpdateDateTime;
                }
            }
        }

        public bool HasPicture
        {
            get
            {
                // Checks the file system on every read.
                return File.Exists(this.PicturePath);
            }
        }

        public string PicturePath
        {
            get
            {
                // Joins Persons.PictureDirectory and GetPictureName, so id 42 gives the directory
                // text followed by "42.jpg".
                return Persons.PictureDirectory + Person.GetPictureName(this.Id);
            }
        }

        public override string ToString()
        {
            return this.Name;
        }

        public static string GetPictureName(long id)
        {
            return id.ToString() + ".jpg";
        }
    }

}
