/*
 * Extends the base person with employee fields and its own rules for card ownership and change
 * detection. The IsMyCard overloads first match the person's DeviceId against a card's parent
 * device. Then, only when the person holds cards, one of those cards must match. CompareTo and
 * Equals detect change rather than order. They walk the scalar fields and reuse the base's
 * protected CompareCards, CompareKeys and CompareTimezones helpers, which compare lists position
 * by position.
 */
using System;
using System.Linq;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SaikEmployeePerson : SaikPerson, IComparable, IEquatable<SaikEmployeePerson>
    {
        public SaikEmployeePerson()
        {
        }
        /// <summary>
        /// PinChange, ForceNewPin and PIN are XmlIgnore, so XML serialization does not write them,
        /// yet CompareTo and Equals still compare them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool PinChange { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public bool ForceNewPin { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string PIN { get; set; }
        public int AccessLevel { get; set; }
        public string Desc1 { get; set; }
        public string Desc2 { get; set; }
        public string Desc3 { get; set; }
        public string Desc4 { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string ExternalEmployeeId { get; set; }
        public int EmployeeId { get; set; }
        public int GroupId { get; set; }
        public int HomaticAccessLevel { get; set; }
        public int KeyCollectionLimit { get; set; }
        public string Login { get; set; }
        public DateTime? ValidUntil { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public override string FullName
        {
            get { return string.Format("{0} {1} {2}", this.Name, this.Middlename, this.LastName); }
        }

        public override bool IsMyCard(ACCard card)
        {
            // Matches on numbers only: EmployeeId must equal the card's ACId and DeviceId its
            // ACParentId. The person's own Cards list is not consulted.
            return (this.EmployeeId == card.ACId && DeviceId == card.ACParentId);
        }

        internal override bool IsMyCard(long aCParentId, string cardNb)
        {
            // Falls back to true when the device matches and Cards is empty, so such a person
            // claims any card number on its device. With cards, for example device 5 holding card
            // (5, "123"), only cardNb "123" returns true.
            bool result = false;
            if (DeviceId == aCParentId)
            {
                result = true;
                if (this.Cards.Any())
                    return this.Cards.Where(c => { return c.ACParentId == aCParentId && c.CardNb == cardNb; }).Count() > 0;
            }

            return result;
        }
        public override bool IsMyCard(long aCParentId)
        {
            // Same rule without a card number: true for a matching device when Cards is empty,
            // otherwise true only if some card has that parent device.
            bool result = false;
            if (DeviceId == aCParentId)
            {
                result = true;
                if (this.Cards.Any())
                    return this.Cards.Where(c => { return c.ACParentId == aCParentId; }).Count() > 0;
            }

            return result;
        }

        public override bool IsMyCard(long aCParentId, long cardId)
        {
            // Here cardId must also equal EmployeeId before any card is looked at. When cards are
            // present, one of them must carry the same parent device and ACId.
            bool result = false;
            if (DeviceId == aCParentId && EmployeeId == cardId)
            {
                result = true;
                if (this.Cards.Any())
                    return this.Cards.Where(c => { return c.ACParentId == aCParentId && c.ACId == cardId; }).Count() > 0;
            }

            return result;
        }
        public override int CompareTo(Object obj)
        {
            // Returns 1 for any difference and 0 otherwise, never a negative value, so it works as
            // a change test, not a sort key. A null argument or one of another type yields 0.
            int result = 0;

            if (obj != null)
            {
                if (obj is SaikEmployeePerson)
                {
                    SaikEmployeePerson tmpc = obj as SaikEmployeePerson;

                    // A different device or employee number counts as a difference at once, before
                    // the field-by-field check.
                    if (DeviceId != tmpc.DeviceId)
                        result = 1;
                    else if (EmployeeId != tmpc.EmployeeId)
                        result = 1;
                    else
                    {
                        // The three list helpers compare by position, so the same cards, keys or
                        // timezones in another order count as changed.
                        if (this.Name != tmpc.Name ||
                            this.AccessLevel != tmpc.AccessLevel ||
                            this.Phone != tmpc.Phone ||
                            this.Desc1 != tmpc.Desc1 ||
                            this.Desc2 != tmpc.Desc2 ||
                            this.Desc3 != tmpc.Desc3 ||
                            this.Desc4 != tmpc.Desc4 ||
                            this.Email != tmpc.Email ||
                            this.ExternalEmployeeId != tmpc.ExternalEmployeeId ||
                            this.GroupId != tmpc.GroupId ||
                            this.HomaticAccessLevel != tmpc.HomaticAccessLevel ||
                            this.KeyCollectionLimit != tmpc.KeyCollectionLimit ||
                            this.PinChange != tmpc.PinChange ||
                            this.ForceNewPin != tmpc.ForceNewPin ||
                            this.PIN != tmpc.PIN ||
                            this.LastName != tmpc.LastName ||
                            this.Login != tmpc.Login ||
                            this.Middlename != tmpc.Middlename ||
                            this.ValidUntil != tmpc.ValidUntil ||
                            CompareCards(tmpc.Cards) ||
                            CompareKeys(tmpc.AssignedKeys) ||
                            CompareTimezones(tmpc.AssignedTimezones))
                            result = 1;

                    }
                }
            }

            return result;
        }

        public bool Equals(SaikEmployeePerson other)
        {
            // Checks Id, Name, both permission lists and the card count first. The argument must
            // not be null, and the equal card count is what keeps the later loop's index into
            // other.Cards within range.
            var baseResult = Id == other.Id && Name == other.Name && !CompareKeys(other.AssignedKeys) && !CompareTimezones(other.AssignedTimezones) && Cards.Count == other.Cards.Count;
            #region Proveravam da li posle provere postoje razlike izmedju izmenjenih podataka
            //Proveravamo te izmene da se ne bi javljala greška kada se jedan employee izmeni
            //a kada se procita i sacuva u bazi da se opet udje u njega. Onda se javljala
            //greška jer je ponovo rađena provera i sa isprocitanim podacima i naravno 
            //da sa modifikovanim podacma se razlikuju, ali indexi su ostali odprethodne provere.
            //Zato je ovde sada kompleksna provera.

            if (!baseResult
                || Name != other.Name
                || AccessLevel != other.AccessLevel
                || Phone != other.Phone
                || Desc1 != other.Desc1
                || Desc2 != other.Desc2
                || Desc3 != other.Desc3
                || Desc4 != other.Desc4
                || Email != other.Email
                || ExternalEmployeeId != other.ExternalEmployeeId
                || GroupId != other.GroupId
                || HomaticAccessLevel != other.HomaticAccessLevel
                || KeyCollectionLimit != other.KeyCollectionLimit
                || PinChange != other.PinChange
                || ForceNewPin != other.ForceNewPin
                || PIN != other.PIN
                || LastName != other.LastName
                || Login != other.Login
                || Middlename != other.Middlename
                || ValidUntil != other.ValidUntil
                )
            {
                return false;
            }

            // Cards are paired by index and cast to SaikPersonCard, so every entry in both lists
            // must be that type. SaikPersonCard.Equals compares Id and the Changed marker, unlike
            // its CompareTo.
            for (int i = 0; i < Cards.Count; i++)
            {
                var orginal = (SaikPersonCard)Cards[i];
                var check = (SaikPersonCard)other.Cards[i];
                if (!(orginal).Equals(check)) return false;
            }
            return true;
            #endregion
        }

    }
}
