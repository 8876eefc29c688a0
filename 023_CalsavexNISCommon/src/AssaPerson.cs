/*
 * Describes a person whose first and last names share one Name string, split at Offset. The copy
 * constructor deep-copies cards and access categories. UpgradeCards turns base cards into
 * AssaCard, which Equals and CopyCards require because they cast every card. The picture blob and
 * the deleted flag are runtime-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaPerson : Person, IEquatable<AssaPerson>
    {
        /// <summary>
        /// A single shared zero-length array.
        /// </summary>
        public static readonly byte[] EmptyBlob = new byte[0];

        [NonSerialized]
        byte[] pictureBlob;
        [NonSerialized]
        bool deleted;

        /// <summary>
        /// Creates AccessCategories up front so that CopyCategories can Clear it.
        /// </summary>
        public AssaPerson()
        {
            AccessCategories = new List<AccessCategory>();
        }

        /// <summary>
        /// Calls this() first so that AccessCategories exists. PictureBlob and Deleted are not
        /// copied, and every card in other must be an AssaCard.
        /// </summary>
        public AssaPerson(AssaPerson other)
            : this()
        {
            this.Id = other.Id;
            this.PersonId = other.PersonId;
            this.Name = other.Name;
            this.Offset = other.Offset;
            this.PinCode = other.PinCode;
            this.DeviceId = other.DeviceId;
            CopyCards(other);
            CopyCategories(other);
        }

        /// <summary>
        /// Offset holds the first name's length. -1 means only a last name, and Offset equal to
        /// Name.Length means only a first name. For example, "Ann Lee" with Offset 3 gives "Ann"
        /// and "Lee".
        /// </summary>
        [XmlIgnore]
        public string FirstName
        {
            // returns null, if no name is defined
            get
            {
                if (Name == null || Offset < 0)
                    return null;
                if (Offset == Name.Length)
                    return Name;
                return Name.Substring(0, Offset);
            }
            set
            {
                // Reads LastName before Name is rebuilt. For example, Name "Lee" with Offset -1,
                // after setting "Ann", becomes Offset 3 and Name "Ann Lee".
                var lastName = LastName;
                if (lastName == null)
                {
                    if (value == null)
                        Name = null;
                    else
                    {
                        Offset = value.Length;
                        Name = value;
                    }
                }
                else
                {
                    if (value == null)
                    {
                        Offset = -1;
                        Name = lastName;
                    }
                    else
                    {
                        Offset = value.Length;
                        Name = (value + ' ') + lastName;
                    }
                }
            }
        }

        [XmlIgnore]
        public string LastName
        {
            // returns null, if no name is defined
            get
            {
                if (Name == null || Offset == Name.Length)
                    return null;
                if (Offset < 0)
                    return Name;
                // The +1 skips the single separating space.
                return Name.Substring(Offset + 1);
            }
            set
            {
                // Reads FirstName first. Setting null while a first name exists leaves Offset
                // equal to Name.Length, which is the first-name-only form.
                string firstName = FirstName;
                if (firstName == null)
                {
                    if (value == null)
                        Name = null;
                    else
                    {
                        Offset = -1;
                        Name = value;
                    }
                }
                else
                {
                    Offset = firstName.Length;
                    if (value == null)
                        Name = firstName;
                    else
                        Name = (firstName + ' ') + value;
                }
            }
        }

        public string PersonId { get; set; }

        public long DeviceId { get; set; }

        public string PinCode { get; set; }

        public int Offset { get; set; }

        public List<AccessCategory> AccessCategories { get; set; }

        [XmlIgnore]
        public byte[] PictureBlob
        {
            get { return pictureBlob; }
            set { pictureBlob = value; }
        }

        [XmlIgnore]
        public bool Deleted
        {
            get { return deleted; }
            set { deleted = value; }
        }

        /// <summary>
        /// Replaces each plain ACCard in place with an AssaCard built by the ACCard constructor and
        /// returns how many were replaced. For example, three cards with one plain card returns 1.
        /// </summary>
        internal int UpgradeCards()
        {
            var upgraded = 0;
            for (int i = 0; i < Cards.Count; ++i)
            {
                if (!(Cards[i] is AssaCard))
                {
                    var card = new AssaCard(Cards[i]);
                    Cards[i] = card;
                    ++upgraded;
                }
            }
            return upgraded;
        }

        /// <summary>
        /// Cards and categories are compared pair by pair in list order, so the same items in a
        /// different order are not equal. PersonId and DeviceId are not compared, and other must
        /// not be null.
        /// </summary>
        public bool Equals(AssaPerson other)
        {
            if (Id != other.Id
                || Name != other.Name
                || Offset != other.Offset
                || PinCode != other.PinCode
                || Cards.Count != other.Cards.Count
                || AccessCategories.Count != other.AccessCategories.Count)
                return false;

            for (int i = 0; i < Cards.Count; ++i)
            {
                AssaCard thisCard = (AssaCard)Cards[i], otherCard = (AssaCard)other.Cards[i];
                if (!thisCard.Equals(otherCard))
                {
                    return false;
                }
            }

            for (int i = 0; i < AccessCategories.Count; ++i)
            {
                if (!AccessCategories[i].Equals(other.AccessCategories[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clones each card, so the two persons never share card objects.
        /// </summary>
        private void CopyCards(AssaPerson other)
        {
            Cards.Clear();
            foreach (var assaCard in other.Cards)
            {
                Cards.Add(new AssaCard((AssaCard)assaCard));
            }
        }

        private void CopyCategories(AssaPerson other)
        {
            AccessCategories.Clear();
            foreach (var accessCategory in other.AccessCategories)
                AccessCategories.Add(new AccessCategory(accessCategory));
        }
    }
}
