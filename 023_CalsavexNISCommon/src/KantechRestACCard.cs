/*
 * Carries a Kantech card record: the common ACCard fields plus expiration, trace and state
 * settings, and a Changed marker excluded from XML serialization. Constructors either copy an
 * existing card's ACCard fields or create a new card with a fresh Kernel id. In both cases
 * InitFields resets the extra fields. Equals and CompareTo both detect differences field by field
 * but check different sets of fields.
 */
using System;
using Utilities;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KantechRestACCard : ACCard, IEquatable<KantechRestACCard>, IComparable
    {
        [XmlIgnore]
        public KantechRestPersonModified Changed { get; set; }

        public bool? UseExpirationDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool? CardTrace { get; set; }
        public string CardState { get; set; }

        /// <summary>
        /// Resets the extras to false, DateTime's default value, an empty state and no trace;
        /// Changed is not touched.
        /// </summary>
        public void InitFields()
        {
            UseExpirationDate = false;
            ExpirationDate = default(DateTime);
            CardState = "";
            CardTrace = false;
        }


        public KantechRestACCard() { }

        /// <summary>
        /// The extra fields are reset rather than taken from the source.
        /// </summary>
        public KantechRestACCard(ACCard card)
        {
            Id = card.Id;
            Name = card.Name;
            CardNb = card.CardNb;
            ACId = card.ACId;
            CardType = card.CardType;
            ACParentId = card.ACParentId;
            UpdateDateTime = card.UpdateDateTime;
            CanConvertHexDec = card.CanConvertHexDec;
            ConvertedCardNb = card.ConvertedCardNb;
            AdditionalCardOrdinalNumber = card.AdditionalCardOrdinalNumber;         
            InitFields();
        }

        public KantechRestACCard(string name, string cardNb, long aCId, long aCParentId)
        {
            // Id comes from Kernel.GetNewId; CardType and AdditionalCardOrdinalNumber keep their
            // defaults.
            Id = Kernel.GetNewId();
            Name = name;
            CardNb = cardNb;
            ConvertedCardNb = "";
            ACId = aCId;
            ACParentId = aCParentId;
            CanConvertHexDec = false;
            InitFields();
        }

        /// <summary>
        /// The source is passed as an ACCard, so its UseExpirationDate, ExpirationDate, CardTrace,
        /// CardState and Changed are not carried over.
        /// </summary>
        public KantechRestACCard(KantechRestACCard card) : this ((ACCard)card){ }

        #region Equals

        /// <summary>
        /// Compares every field including Id and Changed, but not AdditionalCardOrdinalNumber.
        /// </summary>
        public bool Equals(KantechRestACCard other)
        {
            return (Id == other.Id
                && Name == other.Name
                && CardNb == other.CardNb
                && ACId == other.ACId
                && ACParentId == other.ACParentId
                && UpdateDateTime == other.UpdateDateTime
                && CanConvertHexDec == other.CanConvertHexDec
                && ConvertedCardNb == other.ConvertedCardNb
                && UseExpirationDate == other.UseExpirationDate
                && ExpirationDate == other.ExpirationDate
                && CardTrace == other.CardTrace
                && CardType == other.CardType
                && CardState == other.CardState
                && Changed == other.Changed);
        }

        #endregion

        #region CompareTo

        /// <summary>
        /// Returns 0 only when all listed fields match and 1 otherwise, so it tests for a
        /// difference rather than an order. Unlike Equals it skips Id, so two cards with different
        /// ids but the same data compare as 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            var ret = 0;
            if (obj != null && obj is KantechRestACCard)
            {
                KantechRestACCard person = (obj as KantechRestACCard);

                // The first differing field ends the chain, and every branch gives 1, so the order
                // of checks never changes the result.
                if (ACParentId != person.ACParentId)
                    ret = 1;
                else if (this.ACId != person.ACId)
                    ret = 1;
                else if (this.Name != person.Name)
                    ret = 1;
                else if (this.CardNb != person.CardNb)
                    ret = 1;
                else if (this.UpdateDateTime.Equals(person.UpdateDateTime) == false)
                    ret = 1;
                else if (this.CanConvertHexDec != person.CanConvertHexDec)
                    ret = 1;
                else if (this.ConvertedCardNb != person.ConvertedCardNb)
                    ret = 1;

                else if (this.UseExpirationDate != person.UseExpirationDate)
                    ret = 1;
                else if (this.ExpirationDate != person.ExpirationDate)
                    ret = 1;
                else if (this.CardTrace != person.CardTrace)
                    ret = 1;
                else if (this.CardType != person.CardType)
                    ret = 1;
                else if (this.CardState != person.CardState)
                    ret = 1;
                else if (this.Changed != person.Changed)
                    ret = 1;
            }
            else
            {
                // A null or non-KantechRestACCard argument always counts as different.
                ret = 1;
            }
            return ret;
        }

        #endregion
    }
}
