/*
 * Holds an access card that keeps a numeric ACId parsed from its card number, along with transient
 * person, deleted and changed markers. These markers are left out of both binary and XML
 * serialization, and they are ignored by the value comparison in Equals.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaCard : ACCard, IEquatable<AssaCard>
    {
        /// <summary>
        /// A single static list shared by every caller, offered as an empty card collection.
        /// </summary>
        public static readonly List<AssaCard> EmptyCards = new List<AssaCard>();

        /// <summary>
        /// Together with the XmlIgnore on its property wrapper, this field is skipped by binary and
        /// XML serialization alike.
        /// </summary>
        [NonSerialized]
        string personId;
        [NonSerialized]
        bool deleted;
        [NonSerialized]
        bool changed;
        
        public AssaCard()
        {
        }

        // cast ACCard to AssaCard
        public AssaCard(ACCard card)
        {
            Id = card.Id;
            Name = card.Name;
            SetCardNumber(card.CardNb);
            ACParentId = card.ACParentId;
            UpdateDateTime = card.UpdateDateTime;
        }

        /// <summary>
        /// PersonId, Deleted and Changed are not copied.
        /// </summary>
        public AssaCard(AssaCard card)
            : this((ACCard)card)
        {
            Inhibited = card.Inhibited;
            FormatName = card.FormatName;
        }

        public AssaCard(long id, string name, string cardNumber, long acParentId, DateTime updateTime, string formatName, bool inhibited)
        {
            Id = id;
            Name = name;
            SetCardNumber(cardNumber);
            ACParentId = acParentId;
            UpdateDateTime = updateTime;
            FormatName = formatName;
            Inhibited = inhibited;
        }

        public string FormatName { get; set; }

        public bool Inhibited { get; set; }

        [XmlIgnore]
        public string PersonId
        {
            get { return personId; }
            set { personId = value; }
        }

        [XmlIgnore]
        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        public bool IsNew
        {
            get { return Id == 0; }
        }
        
        [XmlIgnore]
        public bool Changed 
        {
            get { return changed; }
            set { changed = value; }
        }

        /// <summary>
        /// If parsing fails, TryParse leaves 0, so "12345" gives ACId 12345, while "A12" or null
        /// gives 0.
        /// </summary>
        public void SetCardNumber(string cardNumber)
        {
            CardNb = cardNumber;

            long newACId;

            long.TryParse(CardNb, out newACId);

            ACId = newACId;
        }

        /// <summary>
        /// other must not be null. PersonId, Deleted and Changed are not compared.
        /// </summary>
        public bool Equals(AssaCard other)
        {
            return Id == other.Id
                && Name == other.Name
                && CardNb == other.CardNb
                && ACId == other.ACId
                && ACParentId == other.ACParentId
                && UpdateDateTime == other.UpdateDateTime
                && Inhibited == other.Inhibited
                && FormatName == other.FormatName;
        }
    }
}
