/*
 * Person with middle and last name, device binding, and lists of assigned key and timezone
 * permissions, plus change detection against another instance. CompareTo and Equals rely on three
 * protected helpers that compare the card, key and timezone lists. Each helper returns true for a
 * difference, so callers negate it when testing for equality.
 */
using Seldelor.Utilities;
using Seldelor.Utilities.Bindable;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(SaikEmployeePerson))]
    public class SaikPerson : Person, IComparable, IEquatable<SaikPerson>
    {
        public override string ToString()
        {
            return FullName;
        }

        public string LastName { get; set; }
        public string Middlename { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public virtual string FullName
        {
            // Name, Middlename and LastName joined by single spaces; a missing middle name leaves
            // a double space.
            get { return string.Format("{0} {1} {2}", this.Name, this.Middlename, this.LastName); }
        }

        public List<SaikPermissionKey> AssignedKeys { get; set; }
        public List<SaikPermissionTimezone> AssignedTimezones { get; set; }
        /// <summary>
        /// Both lists start empty, so the compare helpers, which read Count directly, work on a
        /// newly built person.
        /// </summary>
        public SaikPerson()
        {
            AssignedKeys = new List<SaikPermissionKey>();
            AssignedTimezones = new List<SaikPermissionTimezone>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public SaikPersonModified Changed { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public SaikPersonState PersonState { get; set; }
        public long DeviceId { get; set; }

        public virtual int CompareTo(object obj)
        {
            // Only DeviceId and the three lists count here; the name fields are ignored. The
            // result is 1 for a difference and 0 otherwise, including for null or non-SaikPerson
            // arguments.
            int result = 0;

            if (obj != null)
            {
                if (obj is SaikPerson)
                {
                    SaikPerson tmpc = obj as SaikPerson;
                    if (DeviceId != tmpc.DeviceId)
                        result = 1;
                    else
                    {
                        if (CompareCards(tmpc.Cards)
                            || CompareKeys(tmpc.AssignedKeys)
                            || CompareTimezones(tmpc.AssignedTimezones))
                            result = 1;

                    }
                }
            }

            return result;
        }
        protected bool CompareKeys(List<SaikPermissionKey> assignedKeys)
        {
            // A different count means changed. With equal counts, entries are compared by index
            // through SaikPermissionKey.CompareTo, so lists [A, B] and [B, A] report a difference
            // even though they hold the same keys.
            bool result = false;
            if (AssignedKeys.Count != assignedKeys.Count)
                result = true;
            else
            {
                for (int i = 0; i < AssignedKeys.Count; i++)
                    if (AssignedKeys[i].CompareTo(assignedKeys[i]) == 1)
                    {
                        result = true;
                        break;
                    }
            }

            return result;
        }
        protected bool CompareTimezones(List<SaikPermissionTimezone> assignedtimezones)
        {
            // Same positional rule for timezones. Because SaikPermissionTimezone keeps the base
            // CompareTo, only Id, TableId, Priority and the dates decide the result.
            bool result = false;

            if (AssignedTimezones.Count != assignedtimezones.Count)
                result = true;

            else
            {
                for (int i = 0; i < AssignedTimezones.Count; i++)
                    if (AssignedTimezones[i].CompareTo(assignedtimezones[i]) == 1)
                    {
                        result = true;
                        break;
                    }
            }

            return result;
        }
        protected bool CompareCards(List<ACCard> newCards)
        {
            // Each of this person's cards is cast to SaikPersonCard, so every entry in Cards must
            // be that type. An entry in newCards of another type compares as 0 and counts as
            // unchanged.
            bool result = false;
            if (Cards.Count != newCards.Count)
                result = true;
            else
            {
                for (int i = 0; i < Cards.Count; i++)
                    if (((SaikPersonCard)Cards[i]).CompareTo(newCards[i]) == 1)
                    {
                        result = true;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Id, Name, both permission lists and the card count must match before the per-card check.
        /// The equal count keeps other.Cards[i] within range, and the argument must not be null.
        /// </summary>
        public bool Equals(SaikPerson other)
        {
            #region Proveravam da li posle provere postoje razlike izmedju izmenjenih podataka
            //Proveravamo te izmene da se ne bi javljala greška kada se jedan employee izmeni
            //a kada se procita i sacuva u bazi da se opet udje u njega. Onda se javljala
            //greška jer je ponovo rađena provera i sa isprocitanim podacima i naravno 
            //da sa modifikovanim podacma se razlikuju, ali indexi su ostali odprethodne provere.
            //Zato je ovde sada kompleksna provera.

            if (Id != other.Id
                || Name != other.Name
                || CompareKeys(other.AssignedKeys)
                || CompareTimezones(other.AssignedTimezones)
                || Cards.Count != other.Cards.Count)
            {
                return false;
            }
            if (Name != other.Name)
            {
                return false;
            }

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
