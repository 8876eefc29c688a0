/*
 * An editable copy of a person record that counts edits in a version number. Name, PIN code and
 * image changes go through setters that raise the version. Cards and categories are copied lazily
 * from the original and changed through the Add, Replace and Remove methods, which raise it too.
 * Reset reloads everything from the original and sets the version back to zero. Create builds a
 * person object from the original with the edits applied, and only copies the edits when the
 * version is not zero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Calsavex.NIS.Common;
using Seldelor.Utilities.Bindable;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Client
{
    internal class PersonWrapper : BindableBase
    {
        AssaPerson original;
        string firstName;
        string lastName;
        string pinCode;
        string imageStatus;
        BitmapSource image;
        BitmapSource originalImage;
        ObservableCollection<AssaCard> cards;
        ObservableCollection<AccessCategory> categories;
        /// <summary>
        /// Counts edits since the last Reset. It only increases until Reset sets it back to zero.
        /// </summary>
        int version;

        /// <summary>
        /// Goes through the Original setter, which runs Reset. The name setters raise the version
        /// there, but Reset zeroes it afterwards.
        /// </summary>
        public PersonWrapper(AssaPerson person)
        {
            Original = person;
        }

        public BitmapSource Image
        {
            get
            {
                return image;
            }
            set
            {
                if (SetProperty(ref image, value, "Image"))
                {
                    // Image changes count only once the photo load has started, and only when the
                    // new image is not the loaded original.
                    if (IsImageInitialized)
                    {
                        if (OriginalImage != value)
                        {
                            version++;
                        }
                    }
                }
            }
        }
        public BitmapSource OriginalImage
        {
            get
            {
                return originalImage;
            }
            // Sets the loaded photo and the shown image together without counting a version. It is
            // used when the background load finishes.
            set
            {
                originalImage = value;
                image = value;
                OnPropertyChanged("Image");
            }
        }
        public string ImageStatus
        {
            get
            {
                return imageStatus;
            }
            set
            {
                SetProperty(ref imageStatus, value, "ImageStatus");
            }
        }
        /// <summary>
        /// Set by the view model when it starts loading the photo. Image edits and the image
        /// restore in Reset depend on it.
        /// </summary>
        public bool IsImageInitialized { get; set; }
        /// <summary>
        /// Taken from the first card only. An unset DateTime means there are no cards, and the
        /// photo cache treats that as stale.
        /// </summary>
        public DateTime UpdateTime
        {
            get
            {
                if (Cards.Count == 0)
                {
                    return new DateTime();
                }

                return Cards[0].UpdateDateTime;
            }
        }
        public string FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                // Each setter raises the version only when SetProperty reports a real change.
                if (SetProperty(ref firstName, value, "FirstName"))
                {
                    version++;
                }
            }
        }
        public string LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                if (SetProperty(ref lastName, value, "LastName"))
                {
                    version++;
                }
            }
        }
        public string PinCode
        {
            get
            {
                return pinCode;
            }
            set
            {
                if (SetProperty(ref pinCode, value, "PinCode"))
                {
                    version++;
                }
            }
        }
        /// <summary>
        /// Built on first access by copying each of the original's cards. Edits here therefore do
        /// not touch the original until Create.
        /// </summary>
        public ObservableCollection<AssaCard> Cards
        {
            get
            {
                if (cards == null)
                {
                    cards = new ObservableCollection<AssaCard>();
                    foreach (var card in Original.Cards)
                    {
                        cards.Add(new AssaCard((AssaCard)card));
                    }
                }
                return cards;
            }
        }
        public ObservableCollection<AccessCategory> AccessCategories
        {
            get
            {
                if (categories == null)
                {
                    if (Original.AccessCategories == null)
                    {
                        categories = new ObservableCollection<AccessCategory>();
                    }
                    else
                    {
                        // Copies the original's items into a new collection, so adding or removing
                        // does not change the original list.
                        categories = new ObservableCollection<AccessCategory>(Original.AccessCategories);
                    }
                }
                return categories;
            }
        }

        /// <summary>
        /// The first card's ACId, or 0 if there are no cards. The card methods below raise
        /// notifications when the first card may have changed.
        /// </summary>
        public long FirstCardNumber
        {
            get
            {
                if (Cards.Count == 0)
                {
                    return 0;
                }

                return Cards[0].ACId;
            }
        }
        public string FirstCardNumberString
        {
            get
            {
                if (Cards.Count == 0)
                {
                    return null;
                }

                return Cards[0].CardNb;
            }
        }

        /// <summary>
        /// Assigning a different person runs Reset, which replaces all edited state with the new
        /// person's values.
        /// </summary>
        public AssaPerson Original
        {
            get 
            {
                return original;
            }
            set 
            {
                if (original != value)
                {
                    original = value;
                    Reset();
                }
            }
        }

        /// <summary>
        /// A person whose Id is 0 has not been saved.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return original.Id == 0;
            }
        }

        public int Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// Starts from a copy of the original. With no edits, the copy is returned as it is.
        /// Otherwise names, PIN code, cards and categories are copied in, and the card and category
        /// objects are shared with this wrapper.
        /// </summary>
        public AssaPerson Create()
        {
            AssaPerson person = new AssaPerson(original);

            if (Version == 0)
            {
                return person;
            }

            person.FirstName = FirstName;
            person.LastName = LastName;
            person.PinCode = PinCode;

            person.Cards.Clear();
            foreach (var card in Cards)
            {
                person.Cards.Add(card);
            }

            // The original may have no category list. One is created only when there is a category
            // to add.
            if (person.AccessCategories != null)
            {
                person.AccessCategories.Clear();
            }
            foreach (var category in AccessCategories)
            {
                if (person.AccessCategories == null)
                {
                    person.AccessCategories = new List<AccessCategory>(AccessCategories.Count);
                }
                person.AccessCategories.Add(category);
            }
            

            return person;
        }

        /// <summary>
        /// The first card only changes when the list goes from empty to one card, so the
        /// notifications are raised only then.
        /// </summary>
        public void AddCard(AssaCard card)
        {
            Cards.Add(card);
            version++;
            if (Cards.Count == 1)
            {
                OnPropertyChanged("FirstCardNumber");
                OnPropertyChanged("FirstCardNumberString");
            }
        }
        /// <summary>
        /// A replacement for a card that is not in the list, or one equal to the original, is
        /// ignored and not counted.
        /// </summary>
        public void ReplaceCard(AssaCard original, AssaCard substitute)
        {
            int index = Cards.IndexOf(original);
            if (index >= 0 && !original.Equals(substitute))
            {
                Cards[index] = substitute;
                version++;

                if (index == 0)
                {
                    OnPropertyChanged("FirstCardNumber");
                    OnPropertyChanged("FirstCardNumberString");
                }
            }
        }
        /// <summary>
        /// Notifies the first-card properties on every removal, because the removed card may have
        /// been the first. The version is raised even if the card was not in the list.
        /// </summary>
        public void RemoveCard(AssaCard card)
        {
            Cards.Remove(card);
            version++;
            OnPropertyChanged("FirstCardNumber");
            OnPropertyChanged("FirstCardNumberString");
        }

        public void AddCategory(AccessCategory category)
        {
            AccessCategories.Add(category);
            version++;
        }
        /// <summary>
        /// Like ReplaceCard: it is ignored when the category is not in the list or the replacement
        /// is equal.
        /// </summary>
        public void ReplaceCategory(AccessCategory original, AccessCategory substitute)
        {
            int index = AccessCategories.IndexOf(original);
            if (index >= 0 && !original.Equals(substitute))
            {
                AccessCategories[index] = substitute;
                version++;
            }
        }
        public void RemoveCategory(AccessCategory category)
        {
            AccessCategories.Remove(category);
            version++;
        }

        /// <summary>
        /// Clears every edit and goes back to the original.
        /// </summary>
        public void Reset()
        {
            if (original != null)
            {
                // These setters raise the version and notify, and the version is zeroed below.
                FirstName = original.FirstName;
                LastName = original.LastName;
                PinCode = original.PinCode;
            }

            if (IsImageInitialized)
            {
                image = originalImage;
            }
            // Dropping the lazy collections makes the next access copy them again from the
            // original.
            cards = null;
            categories = null;
            version = 0;

            // An empty property name tells bindings that all properties may have changed.
            OnPropertyChanged(string.Empty);
        }
    }
}
