using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Person model for Kantech Rest communication
    /// </summary>
    [Serializable]
    public class KantechRestPerson : Person, IEquatable<KantechRestPerson>, IComparable
    {
        /// <summary>
        /// [Optionnal][boolean] default(0)
        /// This option will take effect when Picture is sent as null and PictureDeleted is set to true.
        /// The picture will be deleted on the device
        /// </summary>
        [XmlIgnore]
        public bool PictureDeleted { get; set; }
        [XmlIgnore]
        public bool HasCardAccesGroupEnabled { get; set; }
        /// <summary>
        /// Optionnal [string] default("") The images/pictures filenames or the path to image to import with the mimetype extension
        /// </summary>
        [XmlIgnore]
        public string PictureSource { get; set; }
        /// <summary>
        /// Optionnal [boolean] default(0) Cannot make transits in the same area a second time.
        /// </summary>
        public bool? DisablePassback { get; set; }
        /// <summary>
        /// [optionnal][boolean] default(0)
        /// Allow multiple Swipe/use of card within access limits when personnel card contains both a card and keypad number.
        /// By default a Swipe will start keypad timeout limits, further Swipes (again or alternate card or keypad code) 
        /// will not be permitted until the device has re-locked.
        /// However, this option will allow additonal unlocks, resetting the keypad entry timeout - increasing the unlocks 
        /// up to the number of access limit count - without re-locking in-between Swipes. 
        /// This feature works for DC160 devices only since DC160 has a built-in keypad. Applies to DC160 only </summary>
        public bool? AllowMultiSwipe { get; set; }
        /// <summary>
        /// Tells and analyses what has been changed. not for QUASAREN, only used to sort the new persons list
        /// </summary>
        [XmlIgnore]
        public KantechRestPersonModified Changed { get; set; }

        public long PersonId { get; set; }

        public long DeviceId { get; set; }
        /// <summary>
        /// [Optionnal][boolean] default(0)
        /// Flag to remove a personnel record when at least one of the personnel access rights has expired. 
        ///Use <see cref="UseEndDate"/> and <see cref="EndDate"/> fields to setup personnel access rights expiry date(s)
        /// </summary>
        public bool? DeleteWhenExpired { get; set; }
        /// <summary>
        /// [Optionnal][boolean] default(0)
        /// When enabled the personnel will be allowed to use the Go-Pass feature in the UA Pro application on the smart phone 
        /// to unlock a door(s). (Requires at least firmware v1.4.08 on the UA4r reader or UA112r/UA114r/UA122/UA122-V22/UA122-V22v2 wall mount reader)
        /// Field is ignored on other reader models/firmware versions that do not support Go-Pass feature
        /// </summary>
        public bool? EnableGoPass { get; set; }
        /// <summary>
        /// [Optionnal][boolean] default(0)
        /// When importing personnel database records from IoSmart to Kantech Entrapass, if the email address is defined for any personnel records 
        /// being imported then a notication email will automatically be sent by each recepient's smart phone (iOS and Android) to all those users 
        /// telling them that Entrapass Go-Pass was enabled on their smart phone. When this feature is disabled, such notications are not sent.
        ///This parameter to the personnel record will override the importing behaviour set above for only this record.
        /// </summary>
        [XmlIgnore]
        public bool? SendGoPassEmailNotification { get; set; }
        /// <summary>
        /// [Optionnal][boolean] default(0)
        /// Flag to activate Use End Date option in Personnel record
        /// </summary>
        public bool? UseEndDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool? WaitForKeyPad { get; set; }
        public bool? ExtendedDelay { get; set; }
        public long? CardAccessGroupId { get; set; }
        [XmlIgnore]
        public string CardAccessGroupName { get; set; }
        public string KeyPadCode { get; set; }
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// [Optionnal][Enum] default(NORMAL)
        /// Defines the User State: Normal, PasswordOpen(external door release), LockAlwaysOpen (Force door to stay open)
        /// </summary>
        public string UserState { get; set; }
        /// <summary>
        /// [Optionnal][Enum] default(NORMAL) Defines the Person Type. Normal, Temporary, Formatting, Visitor, Escort
        /// </summary>
        public string UserType { get; set; }
        public string Email { get; set; }
        public DateTime? LastPictureDate { get; set; }
        public List<string> CardInfo { get; set; }

        #region IKantechRestPerson members
        /// <summary>
        /// Matches on this person's own id pair, not on the Cards list. The card's ACId must equal
        /// PersonId and its ACParentId must equal DeviceId.
        /// </summary>
        public override bool IsMyCard(ACCard card)
        {
            return PersonId == card.ACId && DeviceId == card.ACParentId;
        }

        /// <summary>
        /// With no cards, a matching DeviceId alone returns true. Once any card exists, a card with
        /// both that parent and that card number is required.
        /// </summary>
        internal override bool IsMyCard(long aCParentId, string cardNb)
        {
            bool result = false;
            if (DeviceId == aCParentId)
            {
                result = true;
                if (Cards.Any())
                {
                    return Cards.Where(c => c.ACParentId == aCParentId && c.CardNb == cardNb).Count() > 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Same rule without the number. An empty Cards list means true on DeviceId alone;
        /// otherwise some card must belong to that parent.
        /// </summary>
        public override bool IsMyCard(long aCParentId)
        {
            bool result = false;
            if (DeviceId == aCParentId)
            {
                result = true;
                if (Cards.Any())
                {
                    return Cards.Where(c => c.ACParentId == aCParentId).Count() > 0;
                }
            }
            return result;
        }

        /// <summary>
        /// DeviceId and PersonId must both match before the card list is consulted. With no cards
        /// that is enough; otherwise a card with that parent and ACId must also exist.
        /// </summary>
        public override bool IsMyCard(long aCParentId, long cardId)
        {
            bool result = false;
            if (DeviceId == aCParentId && PersonId == cardId)
            {
                result = true;
                if (Cards.Any())
                {
                    return Cards.Where(c => c.ACParentId == aCParentId && c.ACId == cardId).Count() > 0;
                }
            }
            return result;
        }
        #endregion IKantechRestPerson members

        #region  IEquatable<KantechRestPerson> members
        /// <summary>
        /// DeviceId, PersonId, CardInfo, CardAccessGroupName and LastPictureDate are not compared,
        /// so two records differing only there are equal.
        /// </summary>
        public bool Equals(KantechRestPerson other)
        {
            if (other == null)
            {
                return false;
            }
            // Card counts are checked here so the indexed loop below never reads past the end of
            // other.Cards.
            if (Id == other.Id &&
                Name == other.Name &&
                Cards.Count == other.Cards.Count &&
                DeleteWhenExpired == other.DeleteWhenExpired &&
                UseEndDate == other.UseEndDate &&
                Email == other.Email &&
                WaitForKeyPad == other.WaitForKeyPad &&
                ExtendedDelay == other.ExtendedDelay &&
                CardAccessGroupId == other.CardAccessGroupId &&
                UserState == other.UserState &&
                EnableGoPass == other.EnableGoPass &&
                UserType == other.UserType &&
                EndDate == other.EndDate &&
                KeyPadCode == other.KeyPadCode &&
                StartDate == other.StartDate&&
                PictureDeleted == other.PictureDeleted &&
                PictureSource == other.PictureSource &&
                AllowMultiSwipe == other.AllowMultiSwipe &&
                DisablePassback == other.DisablePassback)
            {
                // Cards are compared by position, so the same cards in another order are not
                // equal. Each card must be a KantechRestACCard, or the cast throws.
                for (int i = 0; i < Cards.Count; i++)
                {
                    KantechRestACCard card = (KantechRestACCard)Cards[i];
                    KantechRestACCard otherCard = (KantechRestACCard)other.Cards[i];
                    if (card.Equals(otherCard) == false)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;

        }

        #endregion

        #region IComparable

        /// <summary>
        /// Check if the person has changed between the memory and the database<br/>
        /// It compares the name also
        /// </summary>
        /// <param name="obj">object to compare. Must be a <see cref="Calsavex.NIS.Common.KantechRestPerson"/></param>
        /// <returns>
        /// 0 - No changes<br/>
        /// 1 - Something has changed
        /// </returns>
        public int CompareTo(object obj)
        {
            // Returns only 0 or 1, never a negative value, so it flags a change rather than
            // defining a sort order. A null or non-KantechRestPerson argument yields 0, the same
            // as no change.
            int retVal = 0;

            if (obj != null && obj is KantechRestPerson)
            {
                KantechRestPerson other = obj as KantechRestPerson;
                // The first differing field decides and later checks are skipped.
                // CardAccessGroupName, LastPictureDate, SendGoPassEmailNotification and
                // HasCardAccesGroupEnabled are never checked.
                if (this.DeviceId != other.DeviceId)
                {
                    retVal = 1;
                }
                else if (this.PersonId != other.PersonId)
                {
                    retVal = 1;
                }
                else if (this.Name != other.Name)
                {
                    retVal = 1;
                }
                else if (this.Cards.Count != other.Cards.Count)
                {
                    retVal = 1;
                }
                else if (this.DeleteWhenExpired != other.DeleteWhenExpired)
                {
                    retVal = 1;
                }
                else if (this.UseEndDate != other.UseEndDate)
                {
                    retVal = 1;
                }
                else if (this.EnableGoPass != other.EnableGoPass)
                {
                    retVal = 1;
                }
                else if (this.WaitForKeyPad != other.WaitForKeyPad)
                {
                    retVal = 1;
                }
                else if (this.ExtendedDelay != other.ExtendedDelay)
                {
                    retVal = 1;
                }
                else if (this.CardAccessGroupId != other.CardAccessGroupId)
                {
                    retVal = 1;
                }
                else if (this.UserState != other.UserState)
                {
                    retVal = 1;
                }
                else if (this.PictureDeleted != other.PictureDeleted)
                {
                    retVal = 1;
                }
                else if (this.PictureSource != other.PictureSource)
                {
                    retVal = 1;
                }
                else if (this.Email != other.Email)
                {
                    retVal = 1;
                }
                else if(this.DisablePassback != other.DisablePassback)
                {
                    retVal = 1;
                }
                else if(this.AllowMultiSwipe != other.AllowMultiSwipe)
                {
                    retVal = 1;
                }
                else if (this.UserType != other.UserType)
                {
                    retVal = 1;
                }
                else if (this.EndDate != other.EndDate)
                {
                    retVal = 1;
                }
                else if (this.KeyPadCode != other.KeyPadCode)
                {
                    retVal = 1;
                }
                else if (this.StartDate != other.StartDate)
                {
                    retVal = 1;
                }
                else if (CompareInfo(other.CardInfo))
                {
                    retVal = 1;
                }
                else if (CompareCards(other.Cards))
                {
                    retVal = 1;
                }
            }

            return retVal;
        }
        #endregion

        private void CopyCards(Person other)
        {
            // Clearing first keeps a repeat call from duplicating cards.
            Cards.Clear();
            foreach (var card in other.Cards)
            {
                // Each card is wrapped as KantechRestACCard because Equals and CompareCards cast
                // every entry to that type.
                this.AddCard(new KantechRestACCard(card));
            }
        }

        public KantechRestPerson()
        {
        }

        public void AddCard(KantechRestACCard c)
        {
            Cards.Add(c);
        }

        public KantechRestPerson(Person other) : this()
        {
            this.Id = other.Id;
            this.Name = other.Name;
            CopyCards(other);
            // The first card supplies both ids. With no cards, DeviceId and PersonId keep their
            // default 0.
            if (Cards.Any())
            {
                DeviceId= Cards[0].ACParentId;
                PersonId = Cards[0].ACId;
            }
            // Runs after the copy and only resets option fields. Id, Name, Cards and the two ids
            // set above are left as they are.
            InitFields();
        }

        /// <summary>
        /// Dates become DateTime.MinValue and strings become empty rather than null, so a record
        /// reset here compares as changed against one whose fields are null. PictureDeleted,
        /// PictureSource, Email and EnableGoPass are not reset.
        /// </summary>
        public void InitFields()
        {
            DeleteWhenExpired = false;
            UseEndDate = false;
            EndDate = new DateTime();
            WaitForKeyPad = false;
            ExtendedDelay = false;
            CardAccessGroupId = 0;
            CardAccessGroupName = "";        
            KeyPadCode = "";
            StartDate = new DateTime();
            UserState = "";
            UserType = "";
            AllowMultiSwipe = false;
            DisablePassback = false;
            CardInfo = new List<string>();
        }

        /// <summary>
        /// A null list on either side counts as empty, so null and empty compare as unchanged.
        /// Entries are compared in order with case-sensitive string equality.
        /// </summary>
        private bool CompareInfo(List<string> newInfo)
        {
            Boolean result = false;
            if (CardInfo == null)
            {
                CardInfo = new List<string>();
            }
            if (newInfo == null)
            {
                newInfo = new List<string>();
            }
            if (CardInfo.Count != newInfo.Count)
            {
                result = true;
            }
            else
            {
                for (int i = 0; i < CardInfo.Count; i++)
                {
                    if (CardInfo[i] != newInfo[i])
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Order-sensitive. newCards must not be null, and each own card is cast to
        /// KantechRestACCard. Only a CompareTo result of exactly 1 counts as a change.
        /// </summary>
        private bool CompareCards(List<ACCard> newCards)
        {
            Boolean result = false;
            if (Cards.Count != newCards.Count)
            {
                result = true;
            }
            else
            {
                for (int i = 0; i < Cards.Count; i++)
                {
                    if (((KantechRestACCard)Cards[i]).CompareTo(newCards[i]) == 1)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
