/*
 * View model for editing the persons and cards of one server in a tree, with search filtering. The
 * constructor loads the card format and the saved reader list, builds the commands and starts a
 * refresh. A refresh sends a request through MessagesSender, and AskStateOfCommand then polls that
 * command on a worker thread until it ends. On success, ReloadPersons rebuilds the person and card
 * view models on the UI thread from clones of the server list. Edits flag persons as Added,
 * Changed or Deleted, and SaveCards compares each person with its original, sends the modified and
 * removed ones, then reloads. UsersEnabled, ButtonSaveEnabled, the error state and the selection
 * decide which commands can run, so each change to them is followed by RaiseCanExecuteChanged
 * calls.
 */
using Seldelor.Utilities.Bindable;
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Utilities;
using Door = Calsavex.NIS.Common.Door;

namespace Calsavex.NIS.Client.Permissions.KantechRestNew
{
    /// <summary>
    /// Holds the person list in OKantechRestPersons, from the base class, and wires every person
    /// and card view model it creates to OnPropChanged and OnErrorsChanged.
    /// </summary>
    class KantechRestPersonsViewModel : KantechRestBaseViewModel
    {
        #region Command
        public RelayCommand RefreshUsersAndCardsCommand { get; set; }
        public RelayCommand AddNewUserCommand { get; set; }
        public RelayCommand GetReadersCommand { get; set; }
        public RelayCommand RemoveUser { get; set; }
        public RelayCommand RemoveCard { get; set; }
        public RelayCommand AddCard { get; set; }
        public RelayCommand SetCardFormat { get; set; }
        public RelayCommand SaveCardsCommand { get; set; }
        #endregion

        /// <summary>
        /// Either a KantechRestPersonViewModel or a KantechRestCardViewModel; IsPersonSelected and
        /// IsCardSelected tell which.
        /// </summary>
        private KantechRestBaseTreeItemViewModel _selectedElement;
        /// <summary>
        /// The server's persons exactly as received; the view models work on clones, so SaveCards
        /// can match each edited person against these by Id.
        /// </summary>
        private List<KantechRestPerson> _oldPersons;
        /// <summary>
        /// Persons that existed on the server and were removed in the editor; their view models
        /// leave OKantechRestPersons, so SaveCards appends them from here. ReloadPersons clears
        /// this list.
        /// </summary>
        private List<KantechRestPerson> _removedPersons;

        /// <summary>
        /// Set by ReloadPersons; only persons whose UserType equals some entry's sNb are shown.
        /// </summary>
        public List<CardSettings> CardTypes;
        public List<CardSettings> CardAccessGroups;
        private bool _progressBarVisibility;
        private bool _buttonSaveEnabled;
        /// <summary>
        /// Shared by CanSaveCards and CanRefresh so the read-only message appears once per view
        /// model, not on every CanExecute query.
        /// </summary>
        private bool readOnlyMessageShown;
        /// <summary>
        /// Set false while a save or refresh is running; most CanExecute methods return false while
        /// it is false.
        /// </summary>
        private bool _usersEnabled;
        private string _findUser = "";
        private string _findCardNb = "";

        /// <summary>
        /// Taken from the server's IsConnected in the constructor and passed to every person and
        /// card view model.
        /// </summary>
        private bool isOffline;
        private ICollectionView usersAndCardsCollection;

        private KantechXmlOperator _operator;

        /// <summary>
        /// Ends the polling loop in AskStateOfCommand; set through StopReloadCards.
        /// </summary>
        private bool stop;

        public string ChangesErrorText = Translation.dictionary.Instance["Fill required fields"];

        /// <summary>
        /// Reader selection persisted in Readers.xml in the configuration directory; a missing or
        /// unreadable file leaves an empty list.
        /// </summary>
        public List<Door> readers = new List<Door>();

        public bool ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set { SetProperty(ref _progressBarVisibility, value); }
        }

        public bool ButtonSaveEnabled
        {
            get { return _buttonSaveEnabled; }
            set { SetProperty(ref _buttonSaveEnabled, value); }
        }

        public bool UsersEnabled
        {
            get { return _usersEnabled; }
            set { SetProperty(ref _usersEnabled, value); }
        }

        /// <summary>
        /// True while either search box holds text; used to clear the search before the list is
        /// rebuilt or a person is removed.
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return !string.IsNullOrEmpty(FindUser) || !string.IsNullOrEmpty(FindCardNb);
            }
        }

        public string FindUser
        {
            get => _findUser;
            set
            {
                // SetProperty returns true only when the text really changed, and Refresh then
                // reruns PersonsFilter on each item.
                if (SetProperty(ref _findUser, value))
                {
                    usersAndCardsCollection.Refresh();
                }
            }
        }

        public string FindCardNb
        {
            get => _findCardNb;
            set
            {
                if (SetProperty(ref _findCardNb, value))
                {
                    usersAndCardsCollection.Refresh();
                }
            }
        }
        public ICollectionView UsersAndCardsCollection
        {
            get
            {
                return usersAndCardsCollection;
            }
            private set
            {
                SetProperty(ref usersAndCardsCollection, value);
            }
        }

        /// <summary>
        /// Label and button texts are looked up in the translation dictionary on each read rather
        /// than stored.
        /// </summary>
        public string LabelCardNumber
        {
            get { return Translation.dictionary.Instance["Card number"]; }
        }

        public string LabelName
        {
            get { return Translation.dictionary.Instance["User name."]; }
        }

        public string ButtonContentAddUser
        {
            get { return Translation.dictionary.Instance["Add user"]; }
        }

        public string ButtonContentRemoveUser
        {
            get { return Translation.dictionary.Instance["Remove user"]; }
        }

        public string ButtonContentAddCard
        {
            get { return Translation.dictionary.Instance["Add card"]; }
        }

        public string ButtonContentRemoveCard
        {
            get { return Translation.dictionary.Instance["Remove card"]; }
        }

        public string ButtonContentReaders
        {
            get { return Translation.dictionary.Instance["Readers"]; }
        }

        public string ButtonContentRefresh
        {
            get { return Translation.dictionary.Instance["Refresh"]; }
        }

        public string ButtonContentCardFormats
        {
            get { return Translation.dictionary.Instance["Card formats"]; }
        }

        /// <summary>
        /// Items that are not KantechRestBaseViewModel are hidden, and non-person items always
        /// pass. A person is hidden when flagged Deleted, when its name lacks FindUser, or when no
        /// card number or converted card number contains FindCardNb. Both matches ignore case, so
        /// FindUser "ann" keeps "Joanna".
        /// </summary>
        private bool PersonsFilter(object item)
        {
            if (item is KantechRestBaseViewModel == false)
            {
                return false;
            }

            if (item is KantechRestPersonViewModel)
            {
                var personVM = (KantechRestPersonViewModel)item;
                if (personVM.Person.Changed == KantechRestPersonModified.Deleted)
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(FindUser))
                {
                    if (string.IsNullOrEmpty(personVM.Name) || (personVM.Name.IndexOf(FindUser, StringComparison.OrdinalIgnoreCase) == -1))
                        return false;
                }

                if (!string.IsNullOrEmpty(FindCardNb))
                {
                    // A person with no cards is hidden whenever FindCardNb is set, since found
                    // stays false.
                    bool found = false;
                    foreach (var cardVM in personVM.Cards)
                    {
                        if (cardVM.CardNumber.IndexOf(FindCardNb, StringComparison.OrdinalIgnoreCase) >= 0 ||
                            cardVM.ConvertedCardNumber.IndexOf(FindCardNb, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        return false;
                }
            }
            return true;

        }
        /// <summary>
        /// Receives property changes from this view model and from every person and card view
        /// model. Validation always runs on SelectedElement, whichever object sent the event, and
        /// the command states are refreshed afterwards.
        /// </summary>
        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsPersonSelected)
            {
                if (e.PropertyName == "Name")
                    SelectedElement.Validate("Name");
                if (e.PropertyName == "Email")
                    SelectedElement.Validate("Email");
                // The PIN rule depends on both the PIN and its length, so a change to either
                // revalidates it.
                if (e.PropertyName == "PIN" || e.PropertyName == "PinLength")
                    SelectedElement.Validate("PIN");
                AddNewUserCommand.RaiseCanExecuteChanged();
                AddCard.RaiseCanExecuteChanged();
                RemoveCard.RaiseCanExecuteChanged();
            }
            if (IsCardSelected)
            {
                if (e.PropertyName == "CardNumber")
                    SelectedElement.Validate("CardNumber");
                if (e.PropertyName == "ConvertedCardNumber")
                    SelectedElement.Validate("ConvertedCardNumber");
                if (e.PropertyName == "CardDescription")
                    SelectedElement.Validate("CardDescription");
                AddCard.RaiseCanExecuteChanged();
                AddNewUserCommand.RaiseCanExecuteChanged();
                RemoveUser.RaiseCanExecuteChanged();
            }
            SetCardFormat.RaiseCanExecuteChanged();
            GetReadersCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Besides the read-only check, saving needs pending changes (ButtonSaveEnabled) and a
        /// connected server.
        /// </summary>
        private bool CanSaveCards(object obj)
        {
            // In read-only mode the read-only message is shown once.
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                if (!readOnlyMessageShown)
                {
                    readOnlyMessageShown = true;
                    ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                }
                return false;
            }
            return ButtonSaveEnabled && !isOffline;
        }
        /// <summary>
        /// Locks editing, collects the persons to send, saves them and reloads. When changes were
        /// sent, the buttons stay off until the reload's polling ends; with nothing to send they
        /// are turned back on at once.
        /// </summary>
        private void SaveCards(object obj)
        {
            try
            {
                UsersEnabled = false;
                ButtonSaveEnabled = false;
                GetReadersCommand.RaiseCanExecuteChanged();
                RefreshUsersAndCardsCommand.RaiseCanExecuteChanged();
                var modifiedPersons = new List<KantechRestPerson>();

                foreach (KantechRestPersonViewModel sp in OKantechRestPersons)
                {
                    // Persons added since the last load have no original with their Id, so
                    // oldPerson is null for them; their Added flag still puts them in the list.
                    var oldPerson = _oldPersons.Find(x => x.Id == sp.Person.Id);
                    // A CompareTo result of 1 means the person differs from its original; Added
                    // and Deleted flags set elsewhere are kept as they are.
                    if (sp.Person.CompareTo(oldPerson) == 1)
                    {
                        sp.Person.Changed = KantechRestPersonModified.Changed;
                    }
                    if (sp.Person.Changed != KantechRestPersonModified.Unchanged)
                    {
                        modifiedPersons.Add(sp.Person);
                    }
                }
                // Removed persons are no longer in OKantechRestPersons, so they are appended here.
                modifiedPersons.AddRange(_removedPersons);
                if (modifiedPersons.Count > 0)
                {
                    var res = MessagesSender.Instance.SaveModifiedKantechRestPersons(modifiedPersons);
                    // A non-empty reply is shown as an error text; the reload still runs so the
                    // list reflects the server again.
                    if (!string.IsNullOrEmpty(res))
                    {
                        ShowError(res);
                    }
                    ReloadCards(null);
                }
                if (modifiedPersons.Count == 0)
                {
                    UsersEnabled = true;
                    ButtonSaveEnabled = true;
                }
                else
                {
                    // The list is about to be rebuilt by the reload, so the selection is dropped.
                    SelectedElement = null;
                }
                GetReadersCommand.RaiseCanExecuteChanged();
                RefreshUsersAndCardsCommand.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                // Turns editing back on so the user can retry after an exception.
                ButtonSaveEnabled = true;
                UsersEnabled = true;
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestPersonsViewModel SaveCards: ", ex);
            }
        }
        private bool CanRemoveSelectedCard(object obj)
        {
            return IsCardSelected && !isOffline;
        }
        /// <summary>
        /// Finds the owning person through the card view model's CardId, then finds the model card
        /// by card number. That card is flagged Deleted but stays in Person.Cards, while its view
        /// model is removed from the tree.
        /// </summary>
        private void RemoveSelectedCard(object obj)
        {
            if (IsCardSelected)
            {
                var parPerson = OKantechRestPersons.Where(x => x.Cards.Any(c => c.CardId == ((KantechRestCardViewModel)SelectedElement).CardId)).FirstOrDefault();
                if (parPerson != null)
                {
                    var removedCard = parPerson.Person.Cards.Where(x => x.CardNb == ((KantechRestCardViewModel)SelectedElement).CardNumber).FirstOrDefault() as KantechRestACCard;
                    if (removedCard != null)
                    {
                        removedCard.Changed = KantechRestPersonModified.Deleted;
                    }
                    parPerson.Cards.Remove((KantechRestCardViewModel)SelectedElement);
                }
            }
        }
        /// <summary>
        /// Creates a card for the selected person, with a fresh local Id from Kernel.GetNewId, the
        /// person's PersonId, state VALID and the Added flag. A non-null obj becomes the card
        /// number, which is how AddNewUser passes a first card through.
        /// </summary>
        private void AddNewCard(object obj)
        {
            if (IsPersonSelected)
            {
                var newCard = new KantechRestACCard
                {
                    Id = Kernel.GetNewId(),
                    ACParentId = SelectedElement.ServerId,
                    ACId = SelectedElement.Person.PersonId,
                    Changed = KantechRestPersonModified.Added,
                    CardTrace = false,
                    CardState = "VALID",
                };
                // CalculateAdditionalNumber supplies the card's additional ordinal number within
                // this person.
                var cardVM = new KantechRestCardViewModel(Navigator, newCard, isOffline, SelectedElement.Person, SelectedElement.CardPINFormat, ((KantechRestPersonViewModel)SelectedElement).CalculateAdditionalNumber());
                if (obj != null)
                {
                    cardVM.CardNumber = (string)obj;
                }
                cardVM.OKantechRestPersons = OKantechRestPersons;
                cardVM.ServerId = SelectedElement.ServerId;
                cardVM.LoggedOperator = SelectedElement.LoggedOperator;
                cardVM.PropertyChanged += OnPropChanged;
                cardVM.ErrorsChanged += OnErrorsChanged;
                ((KantechRestPersonViewModel)SelectedElement).IsExpanded = true;
                ((KantechRestPersonViewModel)SelectedElement).AddCard(cardVM);
                // Moves the selection to the new card, so the card commands apply to it next.
                SelectedElement = cardVM;
            };
            SaveCardsCommand.RaiseCanExecuteChanged();
            AddCard.RaiseCanExecuteChanged();
            RemoveCard.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Needs a selected person, no errors and the person's own CanAddCards.
        /// </summary>
        private bool CanAddNewCard(object obj)
        {
            if (HasAnyError && !UsersEnabled)
            {
                return false;
            }

            return IsPersonSelected && !HasAnyError && ((KantechRestPersonViewModel)SelectedElement).CanAddCards;
        }
        /// <summary>
        /// True only while editing is enabled and no errors exist.
        /// </summary>
        private bool CanSetCardFormat(object obj)
        {
            if (HasAnyError && !UsersEnabled)
            {
                return false;
            }
            if (!UsersEnabled)
            {
                return false;
            }
            return !HasAnyError;
        }

        /// <summary>
        /// Copies only these three format members into destVar; any other member of destVar keeps
        /// its value.
        /// </summary>
        private void SetCardFormatVariables(MyKantechRestCardNumberPINFormat sourceVar, ref MyKantechRestCardNumberPINFormat destVar)
        {
            destVar.AdditionalCardFormats = sourceVar.AdditionalCardFormats;
            destVar.StrPINFormat = sourceVar.StrPINFormat;
            destVar.GlobalCardFormat = sourceVar.GlobalCardFormat;
        }

        public MyKantechRestCardNumberPINFormat CardPINFormat { get; set; }
        /// <summary>
        /// Opens the format dialog preloaded with the current format. On OK, the new format is
        /// built on a clone of the current one, so members the dialog does not edit carry over, and
        /// that one object becomes CardPINFormat for this view model, every person and each of
        /// their cards. Exceptions are only logged.
        /// </summary>
        private void SetFormat(object obj)
        {
            try
            {
                var formatCardDlg = new KantechRestFormatCard();
                SetCardFormatVariables(CardPINFormat, ref formatCardDlg.myCardsFormat);
                var result = formatCardDlg.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    MyKantechRestCardNumberPINFormat frmt = Cloner.CloneObject<MyKantechRestCardNumberPINFormat>(CardPINFormat);
                    SetCardFormatVariables(formatCardDlg.myCardsFormat, ref frmt);
                    CardPINFormat = frmt;
                    foreach (var person in OKantechRestPersons)
                    {
                        person.CardPINFormat = frmt;
                        // For persons waiting for keypad input, PinLength follows the PIN format;
                        // a StrPINFormat of "00000" gives PinLength 5.
                        if (person.WaitForKeypad)
                        {
                            if (!string.IsNullOrEmpty(person.PIN) && person.PIN == frmt.StrPINFormat)
                            {
                                person.PIN = frmt.StrPINFormat;
                            }
                            person.PinLength = frmt.StrPINFormat.Length;
                        }
                        for (int i = 0; i < person.Cards.Count; i++)
                        {
                            person.Cards[i].CardPINFormat = person.CardPINFormat;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("error on SetFormat ", ex);
            }
        }
        /// <summary>
        /// Creates a person on this server with the translated default name, StartDate today and
        /// EndDate one day later with UseEndDate false, flagged Added. The new person is selected
        /// and saving is enabled. A non-null obj is passed on to AddCard as the first card's
        /// number.
        /// </summary>
        private void AddNewUser(object obj)
        {
            var newPerson = new KantechRestPerson
            {
                DeviceId = ServerId,
                Name = Translation.dictionary.Instance["New User"],
                Changed = KantechRestPersonModified.Added,
                StartDate = DateTime.Now.Date,
                EndDate = DateTime.Now.Date.AddDays(1),
                UseEndDate = false,
                HasCardAccesGroupEnabled = false,
            };

            var newPersonVM = new KantechRestPersonViewModel(Navigator, newPerson, isOffline, CardTypes, CardAccessGroups, CardPINFormat);
            newPersonVM.ServerId = newPerson.DeviceId;
            newPersonVM.LoggedOperator = LoggedOperator;
            newPersonVM.PropertyChanged += OnPropChanged;
            newPersonVM.ErrorsChanged += OnErrorsChanged;
            OKantechRestPersons.Add(newPersonVM);
            newPersonVM.OKantechRestPersons = OKantechRestPersons;
            SelectedElement = newPersonVM;
            ButtonSaveEnabled = true;
            SaveCardsCommand.RaiseCanExecuteChanged();
            SelectedElement = newPersonVM;
            if (obj != null)
            {
                AddCard.Execute(obj);
            }
        }

        /// <summary>
        /// Counts errors on this view model and on the selected element only, not on unselected
        /// items.
        /// </summary>
        public override bool HasAnyError
        {
            get
            {
                return (HasErrors || (SelectedElement != null && SelectedElement.HasErrors));
            }
        }

        /// <summary>
        /// Any error turns off both saving and editing; when errors clear, both are turned on
        /// again, even if nothing else changed.
        /// </summary>
        public override void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ButtonSaveEnabled = !HasAnyError;
            UsersEnabled = ButtonSaveEnabled;
            SaveCardsCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Needs editing enabled, a connected server and no errors.
        /// </summary>
        private bool CanAddNewUser(object obj)
        {
            if (HasAnyError && !UsersEnabled)
            {
                return false;
            }
            if (!UsersEnabled)
            {
                return false;
            }
            return !isOffline && !HasAnyError;
        }
        /// <summary>
        /// Needs editing enabled and no errors; unlike the other editing commands, it does not
        /// check isOffline.
        /// </summary>
        private bool CanGetReaders(object obj)
        {
            if (HasAnyError && !UsersEnabled)
            {
                return false;
            }
            if (!UsersEnabled)
            {
                return false;
            }
            return !HasAnyError;
        }
        /// <summary>
        /// Reloads the saved reader selection, gathers every KantechRestDoor among the current app
        /// objects as the available readers, and shows both lists in ReaderListWindow. The readers
        /// list is then saved back, whatever the dialog returned. With no app objects, no window is
        /// shown and nothing is saved.
        /// </summary>
        private void GetReaders(object obj)
        {
            try
            {
                var readerList = new List<Door>();
                readers = Loader.Load<List<Door>>(Loader.ConfigurationDirectory + "Readers.xml");
                if (readers == null)
                {
                    readers = new List<Door>();
                }
                var appDevice = ClientSide.Instance.CurrentAppObjects;
                if (appDevice != null)
                {
                    foreach (var key in appDevice)
                    {
                        if (key is KantechRestDoor)
                        {
                            readerList.Add(key as Door);
                        }
                    }
                    var readerListWindow = new ReaderListWindow(readerList, readers);
                    readerListWindow.ShowDialog();
                    if (readers != null)
                    {
                        Loader.Save(Loader.ConfigurationDirectory + "Readers.xml", readers);
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Error on GetReaders ", ex);
            }
        }
        /// <summary>
        /// In read-only mode it shows the message once and returns false. Otherwise it needs a
        /// nonzero ServerId, editing enabled, a connected server and no errors; with ServerId 0 it
        /// always returns false.
        /// </summary>
        private bool CanRefresh(object obj)
        {
            bool serverDefined = false;
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                if (!readOnlyMessageShown)
                {
                    readOnlyMessageShown = true;
                    ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                }
                return false;
            }

            if (ServerId != 0)
                serverDefined = true;

            if (HasAnyError && !UsersEnabled)
            {
                return false;
            }
            if (!UsersEnabled)
            {
                return false;
            }

            return !isOffline && serverDefined && !HasAnyError;
        }
        /// <summary>
        /// Locks editing, clears the selection and asks the server to refresh this server's
        /// personnel. The result arrives later through HandleCommand and AskStateOfCommand, which
        /// turn editing back on.
        /// </summary>
        private void ReloadCards(object obj)
        {
            try
            {
                UsersEnabled = false;
                ButtonSaveEnabled = false;
                SelectedElement = null;
                GetReadersCommand.RaiseCanExecuteChanged();
                RefreshUsersAndCardsCommand.RaiseCanExecuteChanged();
                var msgTransfer = MessagesSender.Instance.SetRefreshKantechRestPersonelPersonel(ServerId);
                HandleCommand(msgTransfer);
            }
            catch (Exception ex)
            {
                UsersEnabled = true;
                ButtonSaveEnabled = true;
                GetReadersCommand.RaiseCanExecuteChanged();
                RefreshUsersAndCardsCommand.RaiseCanExecuteChanged();
                SelectedElement = null;
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestPersonsViewModel ReloadCards: ", ex);
            }
        }

        private void HandleCommand(MessageTransfer msgTransfer)
        {
            // Only a Confirmed reply starts polling; the command id is captured before the task
            // starts, and ProgressBarVisibility is set back to true when polling ends.
            if (msgTransfer != null && msgTransfer.commandResult == CommandResult.Confirmed)
            {
                ProgressBarVisibility = false;
                var commandId = msgTransfer.id;
                Task.Factory.StartNew(() => AskStateOfCommand(commandId));
            }
        }
        public bool IsPersonSelected
        {
            get { return SelectedElement != null && SelectedElement is KantechRestPersonViewModel; }
        }
        public bool IsCardSelected
        {
            get { return SelectedElement != null && SelectedElement is KantechRestCardViewModel; }
        }
        /// <summary>
        /// Setting null skips Load, the photo fetch and IsSelected, but still refreshes the command
        /// states.
        /// </summary>
        public KantechRestBaseTreeItemViewModel SelectedElement
        {
            get { return _selectedElement; }
            set
            {
                SetProperty(ref _selectedElement, value);
                OnPropertyChanged("IsPersonSelected");
                OnPropertyChanged("IsCardSelected");

                if (IsPersonSelected || IsCardSelected)
                {
                    // Load runs on the UI thread, while the photo of a selected person is fetched
                    // on a background task.
                    SelectedElement.Load();
                }

                if (IsPersonSelected)
                {
                    Task.Factory.StartNew(() => ((KantechRestPersonViewModel)SelectedElement).GetPhoto());
                }

                if (SelectedElement != null)
                {
                    SelectedElement.IsSelected = IsPersonSelected || IsCardSelected;
                }
                AddCard.RaiseCanExecuteChanged();
                RemoveCard.RaiseCanExecuteChanged();
                RemoveUser.RaiseCanExecuteChanged();
                SetCardFormat.RaiseCanExecuteChanged();
                AddNewUserCommand.RaiseCanExecuteChanged();
            }
        }
        public KantechXmlOperator LoggedOperator
        {
            get { return _operator; }
            set { SetProperty(ref _operator, value); }
        }
        /// <summary>
        /// Runs on the UI thread through the Dispatcher in AskStateOfCommand. It clears the search,
        /// picks the card types, detaches the old view models and rebuilds the tree from clones of
        /// the server persons. It then restores the previous selection by person Id, installs the
        /// filter and resets the buttons for an unmodified list.
        /// </summary>
        private void ReloadPersons(KantechRestPersonnelInfo personelInfo)
        {
            LoggedOperator = personelInfo.LoggedOperator;
            if (IsSearching)
            {
                FindCardNb = "";
                FindUser = "";
            }
            LoggedUser loggedUser = LoggedUser.Instance;
            // A logged user of type User keeps its own card types; other user types take the
            // server's list.
            if (loggedUser.Type == UserType.User)
            {
                CardTypes = loggedUser.CardTypes;
            }
            else
            {
                CardTypes = personelInfo.CardTypes;
            }
            CardAccessGroups = personelInfo.CardAccessGroups;
            // Remembers the selected person's Id; 0 means nothing is restored after the rebuild.
            long selectedID = SelectedElement != null ? SelectedElement.Person.Id : 0;
            foreach (KantechRestPersonViewModel person in OKantechRestPersons)
            {
                // Detaches the old view models so they no longer raise OnPropChanged after the
                // list is cleared.
                person.PropertyChanged -= OnPropChanged;
            }

            OKantechRestPersons.Clear();

            _removedPersons.Clear();
            _oldPersons = personelInfo.Persons;
            if (_oldPersons.Count > 0)
            {
                foreach (KantechRestPerson person in _oldPersons)
                {
                    // Each view model edits a clone, so _oldPersons keeps the server values for
                    // comparison in SaveCards.
                    var tempPerson = Cloner.CloneObject<KantechRestPerson>(person);
                    var personVM = new KantechRestPersonViewModel(Navigator, tempPerson, isOffline, CardTypes, CardAccessGroups, CardPINFormat);
                    personVM.LoggedOperator = LoggedOperator;
                    personVM.ServerId = ServerId;

                    if (personVM.Person.Cards != null)
                    {
                        foreach (var card in personVM.Person.Cards)
                        {
                            var tempCard = new KantechRestCardViewModel(Navigator, card as KantechRestACCard, isOffline, personVM.Person, CardPINFormat, card.AdditionalCardOrdinalNumber);
                            tempCard.PropertyChanged += OnPropChanged;
                            tempCard.ErrorsChanged += OnErrorsChanged;
                            tempCard.LoggedOperator = personVM.LoggedOperator;
                            tempCard.OKantechRestPersons = OKantechRestPersons;
                            tempCard.ServerId = personVM.ServerId;
                            tempCard.CardPINFormat = CardPINFormat;
                            tempCard.Load();
                            personVM.Cards.Add(tempCard);
                        }
                    }

                    personVM.IsExpanded = true;
                    personVM.PropertyChanged += OnPropChanged;
                    personVM.OKantechRestPersons = OKantechRestPersons;
                    personVM.ErrorsChanged += OnErrorsChanged;
                    personVM.Load();

                    // Persons whose UserType matches no card type are built but never added, so
                    // they are neither shown nor sent by SaveCards.
                    if (CardTypes.Any(x => x.sNb == person.UserType))
                    {
                        OKantechRestPersons.Add(personVM);
                    }
                }
            }
            if (selectedID != 0)
                SelectedElement = OKantechRestPersons.Where(x => x.Person.Id == selectedID).FirstOrDefault();
            // Fetches the default view of OKantechRestPersons and assigns PersonsFilter again on
            // each reload.
            UsersAndCardsCollection = CollectionViewSource.GetDefaultView(OKantechRestPersons);
            UsersAndCardsCollection.Filter = PersonsFilter;
            // A freshly loaded list has nothing to save yet, while editing is turned back on.
            ButtonSaveEnabled = false;
            UsersEnabled = true;
            SaveCardsCommand.RaiseCanExecuteChanged();
            SetCardFormat.RaiseCanExecuteChanged();
            AddNewUserCommand.RaiseCanExecuteChanged();
            GetReadersCommand.RaiseCanExecuteChanged();
            RefreshUsersAndCardsCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// The polling loop checks this flag before each request and again after each reply, so it
        /// stops at its next check.
        /// </summary>
        public void StopReloadCards()
        {
            stop = true;
        }

        /// <summary>
        /// Runs on a worker thread and asks for the state of command id. InProgress or Confirmed
        /// waits 500 ms and asks again, so a refresh taking 2 seconds is polled about four or five
        /// times. Any other result, a null reply or a reply for another id ends the loop. UI work
        /// goes through Application.Current.Dispatcher.
        /// </summary>
        private void AskStateOfCommand(int id)
        {
            // Cleared at the start, so a StopReloadCards call made before this task begins has no
            // effect.
            stop = false;
            try
            {
                while (!stop)
                {
                    if (stop)
                        break;
                    var msgTransfer = MessagesSender.Instance.AskCommandState(id);
                    if (msgTransfer != null && msgTransfer != null && msgTransfer.id == id)
                    {
                        if (stop)
                            break;

                        if (msgTransfer.commandResult == CommandResult.Inprogress || msgTransfer.commandResult == CommandResult.Confirmed)
                        {
                            Thread.Sleep(500);
                        }
                        else
                        {
                            // A Succeeded result for another command type shows nothing, but still
                            // ends the loop.
                            if (msgTransfer.commandResult == CommandResult.Succeded && msgTransfer.commandType == CommandType.RefreshKantechRestPersonel)
                            {
                                if (msgTransfer.result is KantechRestPersonnelInfo)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        ReloadPersons(msgTransfer.result as KantechRestPersonnelInfo);
                                    });
                                }
                                else
                                {
                                    // A successful refresh whose result is not personnel info
                                    // carries a text, shown as an error.
                                    var message = msgTransfer.result as string;
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MessageWindow.Show("KantechRest " + message, Translation.dictionary.Instance["Error"], MessageBoxButton.OK);
                                    });
                                }
                            }
                            if (msgTransfer.commandResult == CommandResult.Failed)
                            {
                                var message = msgTransfer.result as string;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    MessageWindow.Show(message, MessageBoxButton.OK);
                                });
                            }
                            StopReloadCards();
                        }
                    }
                    else
                    {
                        // A null reply or a reply for a different command id is reported as a
                        // communication error.
                        StopReloadCards();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageWindow.Show(Translation.dictionary.Instance["Communication error"], MessageBoxButton.OK);
                        });

                    }
                }
                // ProgressBarVisibility is set through the Dispatcher because it is bound on the
                // UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProgressBarVisibility = true;
                });
                UsersEnabled = true;
                ButtonSaveEnabled = true;
            }
            catch (Exception ex)
            {
                // Besides logging, an exception also clears the selection and turns editing back
                // on.
                LogsTools.AddErrorToFileWithInnerExceptions("KantechRestPersonsViewModel ReloadPersons: ", ex);
                UsersEnabled = true;
                ButtonSaveEnabled = true;
                SelectedElement = null;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ProgressBarVisibility = true;
                });

            }
        }

        /// <summary>
        /// Card format, readers and lists are set up before any command exists. All commands are
        /// created before the closing refresh, because ReloadCards changes properties whose
        /// notifications reach OnPropChanged, which calls RaiseCanExecuteChanged on SetCardFormat
        /// and GetReadersCommand.
        /// </summary>
        public KantechRestPersonsViewModel(KantechRestServer s, INavigator navigator) : base(navigator)
        {
            ServerId = s.Id;
            PropertyChanged += OnPropChanged;
            CardPINFormat = MessagesSender.Instance.GetKantechRestCardFormat();
            if (CardPINFormat == null)
            {
                // When the server has no card format yet, this default is built and saved to the
                // server, so later loads find it.
                CardPINFormat = new MyKantechRestCardNumberPINFormat("00000", "0000000000", CardsPINFormats.PC, GlobalCardsFormats.Hexa);
                MessagesSender.Instance.SaveKantechRestCardFormat(CardPINFormat);
            }
            readers = Loader.Load<List<Door>>(Loader.ConfigurationDirectory + "Readers.xml");
            if (readers == null)
            {
                readers = new List<Door>();
            }
            CardTypes = new List<CardSettings>();
            CardAccessGroups = new List<CardSettings>();
            _removedPersons = new List<KantechRestPerson>();

            // isOffline stays false when the lookup does not return a KantechRestServer.
            var server = MessagesSender.Instance.GetAppObject(s.Id) as KantechRestServer;
            if (server != null)
                isOffline = !server.IsConnected;

            RefreshUsersAndCardsCommand = new RelayCommand(ReloadCards, CanRefresh);
            RemoveUser = new RelayCommand(RemoveUserFromList, CanRemoveUserFromList);
            GetReadersCommand = new RelayCommand(GetReaders, CanGetReaders);
            AddNewUserCommand = new RelayCommand(AddNewUser, CanAddNewUser);
            AddNewUserCommand.RaiseCanExecuteChanged();
            RemoveUser.RaiseCanExecuteChanged();
            SetCardFormat = new RelayCommand(SetFormat, CanSetCardFormat);
            AddCard = new RelayCommand(AddNewCard, CanAddNewCard);
            SaveCardsCommand = new RelayCommand(SaveCards, CanSaveCards);
            RemoveCard = new RelayCommand(RemoveSelectedCard, CanRemoveSelectedCard);
            AddCard.RaiseCanExecuteChanged();
            RemoveCard.RaiseCanExecuteChanged();
            RefreshUsersAndCardsCommand.Execute(null);
        }

        /// <summary>
        /// A person that already exists on the server is flagged Deleted and kept in
        /// _removedPersons for SaveCards. A person Added in this session is simply dropped, since
        /// the server never had it.
        /// </summary>
        private void RemoveUserFromList(object obj)
        {
            if (SelectedElement.Person.Changed != KantechRestPersonModified.Added)
            {
                SelectedElement.Person.Changed = KantechRestPersonModified.Deleted;
                _removedPersons.Add(SelectedElement.Person);
                SelectedElement.PropertyChanged -= OnPropChanged;
            }
            // The search is cleared before removal so the full list shows again.
            if (IsSearching)
            {
                FindCardNb = "";
                FindUser = "";
            }
            if (IsPersonSelected)
            {
                OKantechRestPersons.Remove(SelectedElement as KantechRestPersonViewModel);
            }
            ButtonSaveEnabled = true;
            SaveCardsCommand.RaiseCanExecuteChanged();
            // The selection is cleared only when the list becomes empty; otherwise it is left as
            // it is.
            if (OKantechRestPersons.Count == 0)
            {
                SelectedElement = null;
            }
        }

        /// <summary>
        /// Needs a selected person and a connected server.
        /// </summary>
        private bool CanRemoveUserFromList(object obj)
        {
            return IsPersonSelected && !isOffline;
        }
    }
}
