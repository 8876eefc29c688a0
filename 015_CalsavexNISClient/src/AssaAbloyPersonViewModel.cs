/*
 * A view model for editing one person's name, PIN code, photo, access cards and access categories.
 * It works on a PersonWrapper that holds editable copies of that person's data. Setting Person
 * starts a background load of the photo and raises change notifications for every bound field.
 * Card and category commands open a modal dialog with this object as its DataContext and read the
 * edited values back from its properties. Only a confirmed dialog changes the wrapper.
 * CheckVersion calls the subclass's IncreaseChanges on the first edit after the wrapper was reset.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using Calsavex.NIS.Common.ClientSide;
using DorsaTor.CachedBitmapImages;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using Utilities.ExtensionMethods;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Subclasses supply IsWorking, the duplicate-card check and change counting. They may also
    /// fill Categories with the full set of assignable categories.
    /// </summary>
    internal abstract class AssaAbloyPersonViewModel : ViewModelBase
    {
        protected AssaServer assaServer;
        /// <summary>
        /// The person being edited. Every command and pass-through property reads and writes this
        /// wrapper, so most of them do nothing or are disabled while it is null.
        /// </summary>
        protected PersonWrapper person;

        /// <summary>
        /// Each command pairs an action with a can-execute predicate. Its Raise call must follow
        /// any state change that predicate depends on, or the bound control keeps its old enabled
        /// state.
        /// </summary>
        protected RelayCommand<object> loadPhotoCommand;
        protected RelayCommand<object> unloadPhotoCommand;
        protected RelayCommand<object> addCardCommand;
        protected RelayCommand<object> editCardCommand;
        protected RelayCommand<object> removeCardCommand;
        protected RelayCommand<object> cancelCardCommand;
        protected RelayCommand<object> saveCardCommand;
        protected RelayCommand<object> addCategoryCommand;
        protected RelayCommand<object> editCategoryCommand;
        protected RelayCommand<object> removeCategoryCommand;
        protected RelayCommand<object> cancelCategoryCommand;
        protected RelayCommand<object> saveCategoryCommand;

        /// <summary>
        /// Buffers the open category or card dialog binds to. They hold the values being edited and
        /// are only copied into the wrapper after the dialog returns true.
        /// </summary>
        private DateTime categoryStartDate;
        private DateTime categoryEndDate;
        private AccessCategory currentCategory;
        private string cardNumber;
        private string cardFormat;
        protected AssaCard card;
        protected AccessCategory category;
        /// <summary>
        /// The modal window currently shown. The Save and Cancel commands close it by setting its
        /// DialogResult, which ends the ShowDialog call in the method that opened it.
        /// </summary>
        protected ToolWindowBase dialog;

        /// <summary>
        /// While true, CanEdit is false, which disables every edit command that checks it.
        /// </summary>
        public abstract bool IsWorking { get; set; }

        /// <summary>
        /// Every command is created once here and bound through the read-only ICommand properties
        /// below.
        /// </summary>
        protected AssaAbloyPersonViewModel(AssaServer assaServer)
        {
            this.assaServer = assaServer;

            loadPhotoCommand = new RelayCommand<object>(LoadPhoto, CanLoadPhoto);
            unloadPhotoCommand = new RelayCommand<object>(UnloadPhoto, CanUnloadPhoto);
            addCardCommand = new RelayCommand<object>(AddCard, CanAddCard);
            editCardCommand = new RelayCommand<object>(EditCard, CanEditCard);
            removeCardCommand = new RelayCommand<object>(RemoveCard, CanRemoveCard);
            cancelCardCommand = new RelayCommand<object>(CancelDialog);
            saveCardCommand = new RelayCommand<object>(SaveCard, CanSaveCard);
            removeCategoryCommand = new RelayCommand<object>(RemoveCard, CanRemoveCard);
            editCardCommand = new RelayCommand<object>(EditCard, CanEditCard);
            addCategoryCommand = new RelayCommand<object>(AddCategory, CanAddCategory);
            editCategoryCommand = new RelayCommand<object>(EditCategory, CanEditCategory);
            removeCategoryCommand = new RelayCommand<object>(RemoveCategory, CanRemoveCategory);
            cancelCategoryCommand = new RelayCommand<object>(CancelDialog);
            saveCategoryCommand = new RelayCommand<object>(SaveCategory, CanSaveCategory);
        }

        public AssaCard Card
        {
            get
            {
                return card;
            }
            set
            {
                // SetProperty's result is used so that the remove command is only re-queried when
                // the selected card actually changes.
                if (SetProperty(ref card, value, "Card"))
                {
                    removeCardCommand.RaiseCanExecuteChanged();
                }
            }
        }
        public AccessCategory Category
        {
            get
            {
                return category;
            }
            set
            {
                if (SetProperty(ref category, value, "Category"))
                {
                    removeCategoryCommand.RaiseCanExecuteChanged();
                }
            }
        }
        protected PersonWrapper Person
        {
            get
            {
                return person;
            }
            set
            {
                // Switching to a person who has not started loading a photo marks the load as
                // started and loads it in the background. Returning to that person later therefore
                // reuses the photo already in the wrapper.
                if (person != value)
                {
                    person = value;

                    if (person != null)
                    {
                        if (!person.IsImageInitialized)
                        {
                            ImageStatus = Translation.dictionary.Instance["Working"];
                            person.IsImageInitialized = true;

                            // Captured in a local so the task keeps working on the person selected
                            // now, even if Person changes before it finishes.
                            PersonWrapper loadingPerson = person;
                            Task.Factory.StartNew(() => LoadImage(loadingPerson));
                        }
                    }

                    // Runs for every change, including a change to null, so all bound fields and
                    // command states follow the new person.
                    RefreshPerson();
                }
            }
        }

        public string FirstName
        {
            get
            {
                return Person == null ? null : Person.FirstName;
            }
            set
            {
                if (Person != null && Person.FirstName != value)
                {
                    Person.FirstName = value;
                    // The wrapper setter has already raised its version, so CheckVersion sees the
                    // new count.
                    CheckVersion();
                    OnPropertyChanged("FirstName");
                }
            }
        }
        public string LastName
        {
            get
            {
                return Person == null ? null : Person.LastName;
            }
            set
            {
                if (Person != null && Person.LastName != value)
                {
                    Person.LastName = value;
                    CheckVersion();
                    OnPropertyChanged("LastName");
                }
            }
        }
        public string PinCode
        {
            get
            {
                return Person == null ? null : Person.PinCode;
            }
            set
            {
                // A value that fails ValidatePinCode is silently dropped, so the wrapper keeps its
                // previous code.
                if (Person != null && Person.PinCode != value && ValidatePinCode(value))
                {
                    Person.PinCode = value;
                    CheckVersion();
                    OnPropertyChanged("PinCode");
                }
            }
        }
        public BitmapSource Image
        {
            get
            {
                return Person == null ? null : Person.Image;
            }
            set
            {
                // Unlike the text setters, this one does not compare with the current value.
                // Assigning the same image still calls CheckVersion and raises the notifications.
                if (Person != null)
                {
                    Person.Image = value;
                    CheckVersion();
                    OnPropertyChanged("Image");
                    unloadPhotoCommand.RaiseCanExecuteChanged();
                }
            }
        }
        public string ImageStatus
        {
            get
            {
                return Person == null ? null : Person.ImageStatus;
            }
            // The status is only display text. Setting it does not call CheckVersion, so it is not
            // counted as an edit.
            set
            {
                if (Person != null && Person.ImageStatus != value)
                {
                    Person.ImageStatus = value;
                    OnPropertyChanged("ImageStatus");
                }
            }
        }
        /// <summary>
        /// Hands out the wrapper's own collection, so cards added to or removed from the wrapper
        /// appear in bound lists without a new notification.
        /// </summary>
        public ObservableCollection<AssaCard> Cards
        {
            get
            {
                return Person == null ? null : Person.Cards;
            }
        }
        public ObservableCollection<AccessCategory> AccessCategories
        {
            get
            {
                return Person == null ? null : Person.AccessCategories;
            }
        }
        public DateTime CategoryStartDate
        {
            get 
            {
                return categoryStartDate;
            }
            set 
            {
                // No property notification is raised here. Only the save command is re-queried,
                // because CanSaveCategory compares both dates.
                if (categoryStartDate != value)
                {
                    categoryStartDate = value;
                    saveCategoryCommand.RaiseCanExecuteChanged();
                }
            }
        }
        public DateTime CategoryEndDate 
        {
            get 
            {
                return categoryEndDate;
            }
            set 
            {
                if (categoryEndDate != value)
                {
                    categoryEndDate = value;
                    saveCategoryCommand.RaiseCanExecuteChanged();
                }
            }
        }
        public AccessCategory CurrentCategory
        {
            get 
            {
                return currentCategory;
            }
            set 
            {
                if (currentCategory != value)
                {
                    AccessCategory oldValue = currentCategory;
                    currentCategory = value;
                    // CanSaveCategory only checks whether a category is selected. The command is
                    // therefore re-queried only when the selection goes to or from null.
                    if (oldValue == null || currentCategory == null)
                    {
                        saveCategoryCommand.RaiseCanExecuteChanged();
                    }
                }
            }
        }
        public string CardNumber
        {
            get
            {
                return cardNumber;
            }
            set
            {
                if (cardNumber != value)
                {
                    cardNumber = value;
                    // CardNumber can also be set by the CardNumberChanged handler while the card
                    // dialog is open. This notification lets a bound view see that change.
                    OnPropertyChanged("CardNumber");
                    saveCardCommand.RaiseCanExecuteChanged();
                }
            }
        }
        public string CardFormat
        {
            get
            {
                return cardFormat;
            }
            set
            {
                if (cardFormat != value)
                {
                    cardFormat = value;
                    saveCardCommand.RaiseCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Plain properties without notification. AddMode selects which branch of CanSaveCard
        /// applies and is set before each dialog opens.
        /// </summary>
        public bool CardInhibited { get; set; }
        public bool AddMode { get; set; }

        public ICommand LoadPhotoCommand
        {
            get
            {
                return loadPhotoCommand;
            }
        }

        public ICommand UnloadPhotoCommand
        {
            get
            {
                return unloadPhotoCommand;
            }
        }

        public ICommand AddCardCommand
        {
            get
            {
                return addCardCommand;
            }
        }

        public ICommand EditCardCommand
        {
            get
            {
                return editCardCommand;
            }
        }

        public ICommand RemoveCardCommand
        {
            get
            {
                return removeCardCommand;
            }

        }
        public ICommand CancelCardCommand
        {
            get
            {
                return cancelCardCommand;
            }
        }
        public ICommand SaveCardCommand 
        {
            get
            {
                return saveCardCommand;
            }
        }
        public ICommand AddCategoryCommand
        {
            get
            {
                return addCategoryCommand;
            }
        }
        public ICommand EditCategoryCommand
        {
            get
            {
                return editCategoryCommand;
            }
        }
        public ICommand RemoveCategoryCommand
        {
            get 
            {
                return removeCategoryCommand;
            }
        }
        public ICommand CancelCategoryCommand 
        {
            get 
            {
                return cancelCategoryCommand;
            }
        }
        public ICommand SaveCategoryCommand
        {
            get 
            {
                return saveCategoryCommand;
            }
        }

        /// <summary>
        /// Shared gate for the load, unload, add, edit and remove predicates: false while IsWorking
        /// or while no person is selected.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return !IsWorking && Person != null;
            }
        }
        /// <summary>
        /// The categories offered in the category dialog. PrepareCategories fills it for adding,
        /// and EditCategory fills it with only the category being edited.
        /// </summary>
        public List<AccessCategory> AvailableCategories { get; private set; }
        /// <summary>
        /// The full set of categories that can be assigned. While it is null, CanAddCategory
        /// returns false.
        /// </summary>
        protected List<AccessCategory> Categories { get; set; }

        /// <summary>
        /// Notifies every person-dependent property and re-queries the commands whose predicates
        /// read Person. The edit and save commands are not re-queried here.
        /// </summary>
        protected void RefreshPerson()
        {
            OnPropertyChanged("CanEdit");
            OnPropertyChanged("FirstName");
            OnPropertyChanged("LastName");
            OnPropertyChanged("PinCode");
            OnPropertyChanged("Image");
            OnPropertyChanged("ImageStatus");
            OnPropertyChanged("CanEdit");
            OnPropertyChanged("Cards");
            OnPropertyChanged("AccessCategories");

            loadPhotoCommand.RaiseCanExecuteChanged();
            unloadPhotoCommand.RaiseCanExecuteChanged();
            addCardCommand.RaiseCanExecuteChanged();
            removeCardCommand.RaiseCanExecuteChanged();
            addCategoryCommand.RaiseCanExecuteChanged();
            removeCategoryCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Used by CanSaveCard in add mode to reject a card number and format pair that already
        /// exists.
        /// </summary>
        protected abstract bool Contains(long number, string formatName);
        /// <summary>
        /// Called once per person, on the first edit after the wrapper was reset, through
        /// CheckVersion.
        /// </summary>
        protected abstract void IncreaseChanges();

        #region Operations
        /// <summary>
        /// Closes the open dialog as cancelled, so the opening method skips its apply step.
        /// </summary>
        private void CancelDialog(object parameter)
        {
            if (dialog != null)
            {
                dialog.DialogResult = false;
            }
        }
        private void SaveDialog(object parameter)
        {
            if (dialog != null)
            {
                dialog.DialogResult = true;
            }
        }

        /// <summary>
        /// If the user cancels, the photo is left unchanged. A file that fails to decode sets Image
        /// to null, which clears the current photo instead of keeping it.
        /// </summary>
        private void LoadPhoto(object parameter)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".jpg";
            dlg.Filter = Translation.dictionary.Instance["Photo"] + " (.bmp;.gif;.jpg;.png;.tif)|*.bmp;*.gif;*.jpg;*.png;*.tif";
            bool? result = dlg.ShowDialog();

            BitmapImage image = null;
            if (result.HasValue && result.Value && !string.IsNullOrEmpty(dlg.FileName))
            {
                try
                {
                    image = CachedBitmapImages.FromFile(dlg.FileName);
                }
                catch (Exception)
                {
                    image = null;
                }
                Image = image;
            }
        }
        /// <summary>
        /// Loading a photo is only allowed once the background load has been started for this
        /// person.
        /// </summary>
        private bool CanLoadPhoto(object parameter)
        {
            if (!CanEdit)
            {
                return false;
            }

            return Person.IsImageInitialized;
        }
        /// <summary>
        /// Clears the photo through the Image setter, which counts the change and re-queries this
        /// command.
        /// </summary>
        private void UnloadPhoto(object parameter)
        {
            Image = null;
            unloadPhotoCommand.RaiseCanExecuteChanged();
        }
        private bool CanUnloadPhoto(object parameter)
        {
            if (!CanEdit)
            {
                return false;
            }

            return Person.IsImageInitialized && Image != null;
        }
        /// <summary>
        /// Clears the dialog buffers and sets add mode, so CanSaveCard checks the number for
        /// format, parse and duplicates.
        /// </summary>
        private void AddCard(object parameter)
        {
            CardNumber = null;
            CardFormat = null;
            CardInhibited = false;
            AddMode = true;
            dialog = new AssaAbloyCard();
            dialog.DataContext = this;

            // Subscribed only while the modal dialog is open. A card number raised by this event
            // during that time fills CardNumber.
            Visualization.Instance.CardNumberChanged += CardNumberChanged;

            bool? result = dialog.ShowDialog();

            // Unsubscribes as soon as ShowDialog returns, so later events do not overwrite
            // CardNumber.
            Visualization.Instance.CardNumberChanged -= CardNumberChanged;

            if (result.HasValue && result.Value)
            {
                // A new card gets id 0, no second argument, this server's Id and an unset date,
                // together with the number, format and inhibited flag from the dialog.
                AssaCard card = new AssaCard(0, null, CardNumber, assaServer.Id, new DateTime(), CardFormat, CardInhibited);
                Person.AddCard(card);
                CheckVersion();
            }
        }

        /// <summary>
        /// Copies the number from the event source into CardNumber, which re-queries the save
        /// command.
        /// </summary>
        private void CardNumberChanged(object sender, EventArgs e)
        {
            CardNumber = Visualization.Instance.sCardNumber;
        }
        private bool CanAddCard(object parameter)
        {
            if (!CanEdit)
            {
                return false;
            }
            return true;
        }
        private void SaveCard(object parameter)
        {
            if (dialog != null)
            {
                dialog.DialogResult = true;
            }
        }
        /// <summary>
        /// Add mode needs a non-empty number that parses as a long, a format, and no existing card
        /// with that pair. For example, "12a" fails the parse, and "123" with a format already used
        /// by card 123 fails Contains. Edit mode skips these checks and only refuses while the
        /// server is read-only.
        /// </summary>
        private bool CanSaveCard(object paramater)
        {
            if (AddMode)
            {
                if (string.IsNullOrEmpty(CardNumber) || CardFormat == null)
                {
                    return false;
                }
                long number = 0;
                if (!long.TryParse(CardNumber, out number))
                {
                    return false;
                }

                return !Contains(number, CardFormat);
            }
            else
            {
                if (ClientMethods.CheckServerReadOnlyMode())
                {
                    // The read-only message is shown once per view model. The flag is never
                    // cleared, so later checks return false without showing it again.
                    if (!readOnlyMessageShown)
                    {
                        readOnlyMessageShown = true;
                        ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                    }
                    return false;
                }
            }
            return true;
        }
        private bool readOnlyMessageShown;
        /// <summary>
        /// Editing needs a selected card as well as CanEdit.
        /// </summary>
        private bool CanEditCard(object parameter)
        {
            if (!CanEdit || Card == null)
            {
                return false;
            }
            
            return true;
        }
        /// <summary>
        /// Fills the buffers from the selected card and clears add mode before opening the same
        /// card dialog used for adding.
        /// </summary>
        private void EditCard(object parameter)
        {
            CardNumber = Card.CardNb;
            CardFormat = Card.FormatName;
            CardInhibited = Card.Inhibited;
            AddMode = false;
            dialog = new AssaAbloyCard();
            dialog.DataContext = this;

            bool? result = dialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                // The edits go into a copy of the selected card. ReplaceCard only swaps it in, and
                // counts a version, when the copy no longer equals the original.
                AssaCard card = new AssaCard(Card);
                card.FormatName = CardFormat;
                card.Inhibited = CardInhibited;
                card.SetCardNumber(CardNumber);
                Person.ReplaceCard(Card, card);
                CheckVersion();
            }
        }

        /// <summary>
        /// Relies on CanRemoveCard having checked that a card is selected.
        /// </summary>
        private void RemoveCard(object parameter)
        {
            Person.RemoveCard(Card);
            CheckVersion();
        }
        /// <summary>
        /// When the server is in read-only mode, this check shows the read-only message every time
        /// it runs and returns false.
        /// </summary>
        private bool CanRemoveCard(object parameter)
        {
            if (!CanEdit)
            {
                return false;
            }

            if (ClientMethods.CheckServerReadOnlyMode())
            {
                ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                return false;
            }

            return Card != null;
        }
        /// <summary>
        /// Starts with no category selected and unset dates. CanSaveCategory treats two unset dates
        /// as a valid entry with no date range.
        /// </summary>
        private void AddCategory(object parameter)
        {
            CurrentCategory = null;
            CategoryStartDate = new DateTime();
            CategoryEndDate = new DateTime();
            AddMode = true;
            // Must run before the dialog opens, so the list it binds to leaves out categories the
            // person already has.
            PrepareCategories();
            dialog = new AssaAbloyCategory();
            dialog.DataContext = this;

            bool? result = dialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                // The new entry takes only the name from the selected category, plus the dates
                // from the dialog.
                Person.AddCategory(new AccessCategory(CurrentCategory.Name, CategoryStartDate, CategoryEndDate));
                CheckVersion();
               
                // When the person now holds as many categories as exist, the add command is
                // re-queried so it turns off.
                if (Person.AccessCategories.Count == Categories.Count)
                {
                    addCategoryCommand.RaiseCanExecuteChanged();
                }
               
            }
        }
        /// <summary>
        /// Adding is possible only while the person holds fewer categories than the full list.
        /// </summary>
        private bool CanAddCategory(object parameter)
        {
            if (!CanEdit || Categories==null)
            {
                return false;
            }

            return Person.AccessCategories.Count < Categories.Count;
        }
        private void SaveCategory(object parameter)
        {
            if (dialog != null)
            {
                dialog.DialogResult = true;
            }
        }
        /// <summary>
        /// A category must be selected. Both dates unset is valid. Both set is valid if start is
        /// not after end. Only one date set is refused, as is a start later than the end.
        /// </summary>
        private bool CanSaveCategory(object parameter)
        {
            if (CurrentCategory != null)
            {
                if (CategoryStartDate == new DateTime() && CategoryEndDate == new DateTime())
                {
                    return true;
                }
                if (CategoryStartDate != new DateTime() && CategoryEndDate != new DateTime())
                {
                    return CategoryStartDate <= CategoryEndDate;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        private bool CanEditCategory(object parameter)
        {
            if (!CanEdit || Category == null)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The dialog is limited to the category being edited, so only its dates can change.
        /// </summary>
        private void EditCategory(object parameter)
        {
            CategoryStartDate = Category.StartDate;
            CategoryEndDate = Category.EndDate;
            CurrentCategory = Category;
            AvailableCategories = new List<AccessCategory>();
            AvailableCategories.Add(Category);
            AddMode = false;
            dialog = new AssaAbloyCategory();
            dialog.DataContext = this;


            bool? result = dialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                // Changes a copy of the selected category. ReplaceCategory only counts a version
                // if the copy differs from the original.
                AccessCategory category = new AccessCategory(Category);
                category.StartDate = CategoryStartDate;
                category.EndDate = CategoryEndDate;
                Person.ReplaceCategory(Category, category);
                CheckVersion();
            }
        }
        private void RemoveCategory(object parameter)
        {
            Person.RemoveCategory(Category);
            CheckVersion();
            // A count one below the full list means the person was just at the limit. The add
            // command is re-queried so it turns back on.
            if (Categories != null && AccessCategories.Count + 1 == Categories.Count)
            {
                addCategoryCommand.RaiseCanExecuteChanged();
            }
        }
        private bool CanRemoveCategory(object parameter)
        {
            if (!CanEdit)
            {
                return false;
            }
            return Category != null;
        }
        /// <summary>
        /// The wrapper raises Version by one per edit, starting from 0 after Reset. Checking for
        /// exactly 1 reports only the first edit. For example, three edits raise the version to 1,
        /// 2 and 3, but IncreaseChanges runs only at 1.
        /// </summary>
        private void CheckVersion()
        {
            if (Person.Version == 1)
            {
                IncreaseChanges();
            }
        }
        #endregion

        /// <summary>
        /// Runs on the task started by the Person setter. The image is read there, and the wrapper
        /// update and notifications are passed to Invoke.
        /// </summary>
        void LoadImage(PersonWrapper person)
        {
            BitmapSource image = GetImage(person);
            Invoke(() =>
                {
                    person.ImageStatus = Translation.Texts.LoadPhoto;
                    // Through OriginalImage this sets both the reference and the shown image,
                    // without counting a version.
                    person.OriginalImage = image;
                    // Notifications are only raised if this person is still selected. For any
                    // other person, only the wrapper is updated.
                    if (Person == person)
                    {
                        OnPropertyChanged("Image");
                        OnPropertyChanged("ImageStatus");
                        loadPhotoCommand.RaiseCanExecuteChanged();
                        unloadPhotoCommand.RaiseCanExecuteChanged();
                    }
                });
        }

        /// <summary>
        /// If there is no full list, the list is empty, or the person has no categories, the full
        /// list is offered as it is. Otherwise the categories are matched by name. For example,
        /// full list {A, B, C} with the person holding B gives {A, C}.
        /// </summary>
        void PrepareCategories()
        {
            if (Categories == null || Categories.Count == 0 || Person.AccessCategories.Count == 0)
            {
                AvailableCategories = Categories;
                return;
            }
            AvailableCategories = new List<AccessCategory>();
            foreach (var category in Categories)
            {
                if (Person.AccessCategories.FirstOrDefault(personCategory => personCategory.Name == category.Name) == null)
                {
                    AvailableCategories.Add(category);
                }
            }
        }

        /// <summary>
        /// Empty or null is accepted so the PIN can be cleared. Otherwise exactly four characters
        /// are required, so "12345" is rejected. The characters themselves are not checked.
        /// </summary>
        static bool ValidatePinCode(string number)
        {
            if (number == null || number.Length == 0)
            {
                return true;
            }
            return number.Length == 4;
        }
        /// <summary>
        /// Photos are kept as &lt;person Id&gt;.jpg in a Panels folder under the application base
        /// directory, and fetched from the server by the relative path.
        /// </summary>
        static BitmapSource GetImage(PersonWrapper person)
        {
            string location = AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + person.Original.Id + ".jpg";
            string wholePath = "Panels\\" + person.Original.Id + ".jpg";
            BitmapSource result = null;
            try
            {
                if (File.Exists(location))
                {
                    
                    // A cached file is fetched again when the person has no cards, so UpdateTime
                    // is unset, or when the first card's update time is later than the date read
                    // from the file.
                    if (person.UpdateTime == new DateTime() || person.UpdateTime > location.GetDateFromFile())
                    {
                        
                        File.Delete(location);

                        // If the fetch fails, location is cleared, so no image is read and the
                        // result stays null.
                        if (!Panel.TryToGetFileFromServer(wholePath))
                        {
                            location = null;
                        }
                    }
                }
                else
                {
                    // The Panels folder is created before the first fetch, so the fetched file has
                    // a place to go.
                    string path = AppDomain.CurrentDomain.BaseDirectory + "Panels\\";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    if (!Panel.TryToGetFileFromServer(wholePath))
                    {
                        location = null;
                    }

                }

                if (location != null)
                {
                    using (FileStream stream = File.OpenRead(location))
                    {
                        // OnLoad decodes the whole image before the stream is closed. Freeze makes
                        // the bitmap usable from a thread other than the one that loaded it.
                        result = BitmapFrame.Create(stream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
                        result.Freeze();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while deleting, fetching or decoding results in no photo.
                result = null;
            }

            return result;
        }
    }
}
