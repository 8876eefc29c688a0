/*
 * A WPF view model that loads the person list from a server in the background and shows it through
 * a filtered collection view. It tracks unsaved work in three ways: the add list, the remove list
 * and a change counter, and that counter decides whether Save and Cancel are enabled. Save and
 * Refresh send a command on a worker task and poll its state until it finishes or a five-minute
 * timeout ends. Collection and status updates from worker tasks are wrapped in Invoke. While
 * IsWorking is true, the view model blocks Add and Refresh through their can-execute checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Translation;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client
{
    class AssaAbloyPermissionViewModel : AssaAbloyPersonViewModel
    {
        #region Fields
        /// <summary>
        /// Each command pairs an action with a can-execute check. Whenever IsWorking or changeCount
        /// changes, the checks are re-raised by hand.
        /// </summary>
        private readonly RelayCommand refreshCommand;
        private readonly RelayCommand addPersonCommand;
        private readonly RelayCommand removePersonCommand;
        private readonly RelayCommand cancelCommand;
        private readonly RelayCommand saveCommand;

        private bool isWorking;
        private string status;
        /// <summary>
        /// A blank wrapper that is used only as the initial CurrentPerson before anything is
        /// selected.
        /// </summary>
        private PersonWrapper emptyPerson;
        private PersonWrapper currentPerson;

        private string firstNameFilter;
        private string lastNameFilter;
        private string cardNumberFilter;

        private ICollectionView persons;
        private ObservableCollection<PersonWrapper> wrapperCollection;

        private List<string> cardFormats;

        /// <summary>
        /// The number of pending changes. Add and Remove of existing persons raise it, removing a
        /// not-yet-saved person lowers it, and Cancel and a successful Save set it to zero.
        /// </summary>
        private int changeCount;
        /// <summary>
        /// Persons that were removed locally and exist on the server. They stay here, out of the
        /// visible collection, until Save sends them or Cancel puts them back.
        /// </summary>
        private List<PersonWrapper> removeList;
        /// <summary>
        /// Persons created locally since the last save. They are sent as Add actions, and Cancel
        /// removes them from the collection.
        /// </summary>
        private List<PersonWrapper> addList;


        /// <summary>
        /// A running counter that gives new persons distinct default names. It is never reset, so
        /// after two adds the third person gets suffix 3 even if the first two were removed.
        /// </summary>
        private int personNumber;
        private bool isConnected;
        #endregion

        #region Constructor
        public AssaAbloyPermissionViewModel(AssaServer assaServer)
            : base(assaServer)
        {
            this.assaServer = assaServer;

            this.refreshCommand = new RelayCommand(Refresh, CanRefresh);
            this.addPersonCommand = new RelayCommand(AddPerson, CanAddPerson);
            this.removePersonCommand = new RelayCommand(RemovePerson, CanRemovePerson);
            this.cancelCommand = new RelayCommand(Cancel, CanCancel);
            // Save uses CanCancel as its can-execute check. Both commands are therefore enabled
            // only when nothing is running and changeCount is above zero.
            this.saveCommand = new RelayCommand(Save, CanCancel);

            this.emptyPerson = new PersonWrapper(new AssaPerson());

            this.currentPerson = this.emptyPerson;

            this.wrapperCollection = new ObservableCollection<PersonWrapper>();
            // The default view is the one a bound list shows. Its Filter and current-item tracking
            // decide what the user sees and which person is selected.
            this.persons = CollectionViewSource.GetDefaultView(this.wrapperCollection);

            this.persons.Filter = WrapperFilter;

            this.Status = dictionary.Instance["Working"];

            this.persons.CurrentChanged += this.SelectionChanged;
            this.addList = new List<PersonWrapper>();
            this.removeList = new List<PersonWrapper>();

            // IsWorking stays true until Initialize finishes, so Add and Refresh stay disabled
            // while the first load runs.
            this.IsWorking = true;

            // The first load runs on a worker task so the constructor returns at once. Its results
            // reach the collection only through Invoke.
            Task.Factory.StartNew(Initialize);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the status associated with an ongoing task.
        /// </summary>
        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                SetProperty(ref this.status, value);
            }
        }

        /// <summary>
        /// Gets or sets whether view model is working on a task.
        /// </summary>
        public override bool IsWorking
        {
            get
            {
                return this.isWorking;
            }
            set
            {
                SetProperty(ref this.isWorking, value);
            }
        }

        /// <summary>
        /// Gets the command to refresh permission tree.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return this.refreshCommand;
            }
        }

        /// <summary>
        /// Gets the command to add new person.
        /// </summary>
        public ICommand AddPersonCommand
        {
            get
            {
                return this.addPersonCommand;
            }
        }

        /// <summary>
        /// Gets the command to remove currently selected person.
        /// </summary>
        public ICommand RemovePersonCommand
        {
            get
            {
                return this.removePersonCommand;
            }
        }

        /// <summary>
        /// Gets the command to cancel all changes.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand;
            }
        }

        /// <summary>
        /// Gets the command to save all changes.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return this.saveCommand;
            }
        }

        /// <summary>
        /// Gets the collection of persons.
        /// </summary>
        public ICollectionView Persons
        {
            get { return this.persons; }
            private set
            {
                SetProperty(ref this.persons, value);
            }
        }

        /// <summary>
        /// Gets the current selected person.
        /// </summary>
        public PersonWrapper CurrentPerson
        {
            get { return this.currentPerson; }
            private set
            {
                SetProperty(ref this.currentPerson, value);
            }
        }

        /// <summary>
        /// Changing any filter text re-runs WrapperFilter on every item. Setting the same value
        /// again does nothing.
        /// </summary>
        public string FirstNameFilter
        {
            get { return this.firstNameFilter; }
            set
            {
                if (this.firstNameFilter != value)
                {
                    this.firstNameFilter = value;
                    this.persons.Refresh();
                }
            }
        }

        public string LastNameFilter
        {
            get { return this.lastNameFilter; }
            set
            {
                if (this.lastNameFilter != value)
                {
                    this.lastNameFilter = value;
                    this.persons.Refresh();
                }
            }
        }

        public string CardNumberFilter
        {
            get { return this.cardNumberFilter; }
            set
            {
                if (this.cardNumberFilter != value)
                {
                    this.cardNumberFilter = value;
                    this.persons.Refresh();
                }
            }
        }

        /// <summary>
        /// Gets the list of supported card formats.
        /// </summary>
        public List<string> CardFormats
        {
            get { return this.cardFormats; }
            set
            {
                SetProperty(ref this.cardFormats, value);
            }
        }

        /// <summary>
        /// This is set only after the initial load returns data, and it gates AddPerson. Refresh
        /// checks the server's own connection flag instead.
        /// </summary>
        public bool IsConnected
        {
            get { return this.isConnected; }
            set { SetProperty(ref this.isConnected, value); }
        }

        #endregion

        #region System member functions
        /// <summary>
        /// Tells whether a card with this number and format is already in use. It searches the
        /// visible persons and also those pending removal, so a card on a removed person stays
        /// taken until Save clears the remove list. For example, card 1234 in format F on a removed
        /// person still returns true.
        /// </summary>
        protected override bool Contains(long number, string formatName)
        {
            foreach (PersonWrapper person in this.wrapperCollection)
            {
                foreach (AssaCard card in person.Cards)
                {
                    if (card.ACId == number && card.FormatName == formatName)
                    {
                        return true;
                    }
                }
            }

            foreach (PersonWrapper person in this.removeList)
            {
                foreach (AssaCard card in person.Cards)
                {
                    if (card.ACId == number && card.FormatName == formatName)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void SelectionChanged(object sender, EventArgs e)
        {
            // The view's current item can be null after MoveCurrentTo(null) or when no item is
            // selected. Remove is then disabled through CanRemovePerson.
            this.Person = this.persons.CurrentItem as PersonWrapper;
            this.removePersonCommand.RaiseCanExecuteChanged();
        }

        private void AddPerson(object parameter)
        {
            // The counter is incremented first, so the first person added is named with suffix 1.
            this.personNumber++;
            PersonWrapper wrapper = new PersonWrapper(new AssaPerson()
            {
                DeviceId = assaServer.Id,
                FirstName = Texts.FirstName + personNumber.ToString(),
                LastName = Texts.LastName + personNumber.ToString()
            });

            this.wrapperCollection.Add(wrapper);
            // Selecting the new person right away fires SelectionChanged, which makes it the
            // edited Person.
            this.Persons.MoveCurrentTo(wrapper);
            this.addList.Add(wrapper);
            IncreaseChanges();
        }

        private bool CanAddPerson(object parameter)
        {
            return !this.IsWorking && this.IsConnected;
        }

        private void RemovePerson(object parameter)
        {
            PersonWrapper wrapper = this.Person;
            // The selection moves to the previous item before the removal, so the view does not
            // stay pointed at a person that no longer exists.
            this.Persons.MoveCurrentToPrevious();
            this.wrapperCollection.Remove(wrapper);
            // A person that was never saved only needs to be dropped from the add list, so the
            // change count goes back down. An existing person must be sent as a Remove, so it
            // counts as a new change.
            if (wrapper.IsNew)
            {
                this.addList.Remove(wrapper);
                DecreaseChanges();
            }
            else
            {
                IncreaseChanges();
                this.removeList.Add(wrapper);
            }
        }

        private bool CanRemovePerson(object parameter)
        {
            return (this.Person != null);
        }

        /// <summary>
        /// Can-execute is re-raised only when the count goes from 0 to 1, because CanCancel only
        /// asks whether the count is above zero. Going from 2 to 3 does not change the enabled
        /// state.
        /// </summary>
        protected override void IncreaseChanges()
        {
            this.changeCount++;
            if (this.changeCount == 1)
            {
                this.cancelCommand.RaiseCanExecuteChanged();
                this.saveCommand.RaiseCanExecuteChanged();
            }
        }

        private void ResetChanges()
        {
            this.changeCount = 0;
            ResetCommands();
        }

        /// <summary>
        /// All four commands are re-raised because IsWorking, which each of them checks, may have
        /// just changed.
        /// </summary>
        private void ResetCommands()
        {
            this.addPersonCommand.RaiseCanExecuteChanged();
            this.refreshCommand.RaiseCanExecuteChanged();

            this.cancelCommand.RaiseCanExecuteChanged();
            this.saveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// This mirrors IncreaseChanges: Save and Cancel are re-raised only when the count drops
        /// from 1 to 0.
        /// </summary>
        private void DecreaseChanges()
        {
            this.changeCount--;
            if (this.changeCount == 0)
            {
                this.cancelCommand.RaiseCanExecuteChanged();
                this.saveCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Undoes local work without asking the server. Removed persons are added back at the end
        /// of the collection, added ones are dropped, every remaining wrapper is reset, and the
        /// counter is set to zero.
        /// </summary>
        private void Cancel(object parameter)
        {
            foreach (PersonWrapper removed in this.removeList)
            {
                this.wrapperCollection.Add(removed);
            }
            this.removeList.Clear();

            foreach (PersonWrapper added in this.addList)
            {
                this.wrapperCollection.Remove(added);
            }
            this.addList.Clear();

            foreach (PersonWrapper wrapper in this.wrapperCollection)
            {
                wrapper.Reset();
            }

            RefreshPerson();

            ResetChanges();

            // The view is refreshed last so the filter is applied again to the rebuilt collection.
            this.Persons.Refresh();
        }

        private bool CanCancel(object parameter)
        {
            return !this.IsWorking && this.changeCount > 0;
        }

        private void Save(object parameter)
        {
            // проверка на ридонли режим
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
                return;
            }

            this.IsWorking = true;
            this.Status = dictionary.Instance["Working"];
            // The selection is cleared before the worker task starts. On success EditPersons
            // replaces every wrapper, so an old selection would point at an object that is gone.
            this.persons.MoveCurrentTo(null);
            ResetCommands();

            Task.Factory.StartNew(EditPersons);
        }

        private void Refresh(object parameter)
        {
            this.IsWorking = true;
            // The status is cleared here, not set to Working. AskStateOfCommand sets Working while
            // the command is pending.
            this.Status = null;
            this.persons.MoveCurrentTo(null);
            ResetCommands();

            Task.Factory.StartNew(RefreshPersons);
        }

        /// <summary>
        /// Merges fresh server data into the existing wrappers instead of rebuilding them. Local
        /// pending changes are not discarded.
        /// </summary>
        private void RefreshPersons()
        {
            string messageText;
            AssaPersonnelInfo personnelInfo;
            if (UpdatePersonnel(TimeSpan.FromMinutes(5), out personnelInfo, out messageText))
            {
                List<PersonWrapper> removeList;
                List<Tuple<PersonWrapper, AssaPerson>> updateList;
                List<AssaPerson> addList;

                // Split compares the current wrappers with the server list by Id, using the
                // lambda. The local lists declared above hide the fields of the same names inside
                // this method.
                AssaServer.Split(this.wrapperCollection, personnelInfo.Persons, (PersonWrapper wrapper, AssaPerson person) => { return wrapper.Original.Id == person.Id; },
                    out removeList, out addList, out updateList);

                // Wrappers are built on the worker thread. Only the collection changes go through
                // Invoke.
                List<PersonWrapper> addWrappers = CreateWrappers(addList);

                Invoke(() =>
                {
                    RemoveWrappers(removeList);
                    // This uses the field removeList, not the local one. Server persons that the
                    // user has already removed locally are not added back before Save.
                    addWrappers.RemoveAll(added => this.removeList.Exists(removed => removed.Original.Id == added.Original.Id));
                    AddWrappers(addWrappers);
                    UpdateWrappers(updateList);

                    this.Status = messageText;
                    this.IsWorking = false;
                    this.addPersonCommand.RaiseCanExecuteChanged();
                    this.refreshCommand.RaiseCanExecuteChanged();
                });
            }
            else
            {
                Invoke(() =>
                {
                    this.Status = messageText;
                    this.IsWorking = false;
                    this.addPersonCommand.RaiseCanExecuteChanged();
                    this.refreshCommand.RaiseCanExecuteChanged();
                });
            }
        }

        /// <summary>
        /// Sends all pending changes as one edit command. On success the server's returned list
        /// replaces the whole collection and the counter is reset.
        /// </summary>
        private void EditPersons()
        {
            string messageText;
            AssaPersonnelInfo personnelInfo;

            AssaEditPersonnelInfo editInfo = GetPersonnelInfo();

            if (EditPersonnel(TimeSpan.FromMinutes(5), editInfo, out personnelInfo, out messageText))
            {
                List<PersonWrapper> wrappers = CreateWrappers(personnelInfo.Persons);

                // The pending lists are cleared on the worker thread only after a successful
                // reply, because the server's list now includes those changes.
                this.addList.Clear();
                this.removeList.Clear();

                Invoke(() =>
                {
                    this.wrapperCollection.Clear();
                    AddWrappers(wrappers);
                    this.Status = messageText;
                    this.IsWorking = false;
                    ResetChanges();
                });
            }
            else
            {
                // On failure the pending lists and the change count stay as they were. The user
                // can still retry Save or Cancel.
                Invoke(() =>
                {
                    this.Status = messageText;
                    this.IsWorking = false;
                    ResetCommands();
                });
            }
        }

        /// <summary>
        /// Builds one request listing adds first, then removes, then edits. An edit is any
        /// remaining wrapper not in the add list whose Version is above 0. A person added and then
        /// edited before saving is therefore sent only once, as an Add.
        /// </summary>
        private AssaEditPersonnelInfo GetPersonnelInfo()
        {
            AssaEditPersonnelInfo editInfo = new AssaEditPersonnelInfo(assaServer.Id, new List<AssaEditPersonInfo>());

            foreach (PersonWrapper wrapper in this.addList)
            {
                AssaEditPersonInfo personInfo = CreateEditInfo(AssaEditPersonInfo.Action.Add, wrapper);
                editInfo.EditInfos.Add(personInfo);
            }

            foreach (PersonWrapper wrapper in this.removeList)
            {
                AssaEditPersonInfo personInfo = CreateEditInfo(AssaEditPersonInfo.Action.Remove, wrapper);
                editInfo.EditInfos.Add(personInfo);
            }

            foreach (PersonWrapper wrapper in this.wrapperCollection)
            {
                if (!this.addList.Contains(wrapper))
                {
                    if (wrapper.Version > 0)
                    {
                        AssaEditPersonInfo personInfo = CreateEditInfo(AssaEditPersonInfo.Action.Edit, wrapper);
                        editInfo.EditInfos.Add(personInfo);
                    }
                }
            }

            return editInfo;
        }

        /// <summary>
        /// A picture action is set only if the image was loaded and the current image is not the
        /// original object, and never for a Remove. A null original means Add, a null current image
        /// means Remove, and anything else means Edit. Add and Edit carry the image as JPEG bytes.
        /// </summary>
        private AssaEditPersonInfo CreateEditInfo(AssaEditPersonInfo.Action personAction, PersonWrapper wrapper)
        {
            AssaEditPersonInfo personInfo = new AssaEditPersonInfo(personAction, wrapper.Create());

            if (wrapper.IsImageInitialized && wrapper.OriginalImage != wrapper.Image && personAction != AssaEditPersonInfo.Action.Remove)
            {
                if (wrapper.OriginalImage == null)
                {
                    personInfo.PictureAction = AssaEditPersonInfo.Action.Add;
                    personInfo.Picture = GetBitmapData(wrapper.Image);
                }
                else if (wrapper.Image == null)
                {
                    personInfo.PictureAction = AssaEditPersonInfo.Action.Remove;
                }
                else
                {
                    personInfo.PictureAction = AssaEditPersonInfo.Action.Edit;
                    personInfo.Picture = GetBitmapData(wrapper.Image);
                }
            }

            return personInfo;
        }

        /// <summary>
        /// Encodes the image as a single JPEG frame in a memory stream and returns the bytes.
        /// </summary>
        private static byte[] GetBitmapData(BitmapSource image)
        {
            byte[] bytes = null;
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));

            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                bytes = stream.ToArray();
            }

            return bytes;
        }

        /// <summary>
        /// Sends the refresh command. It polls for the result only when the first reply is
        /// InProcess. Any other first reply, or a failed poll, returns false with a null personnel
        /// info and a null message.
        /// </summary>
        private bool UpdatePersonnel(TimeSpan timeout, out AssaPersonnelInfo personnelInfo, out string messageText)
        {
            MessageTransfer message = MessagesSender.Instance.SetCommandRefreshAssaPersonnel(assaServer.Id);

            if (message != null)
            {
                if (message.commandResult == CommandResult.InProcess)
                {
                    int commandId = message.id;
                    if (AskStateOfCommand(commandId, timeout, CommandType.RefreshAssaPersonnel, out object assaPersonnelInfo, out messageText))
                    {
                        personnelInfo = (AssaPersonnelInfo)assaPersonnelInfo;
                        return true;
                    }
                }
            }

            personnelInfo = null;
            messageText = null;
            return false;
        }

        /// <summary>
        /// Same flow as UpdatePersonnel, but it sends the edit request built by GetPersonnelInfo.
        /// </summary>
        private bool EditPersonnel(TimeSpan timeout, AssaEditPersonnelInfo editInfo, out AssaPersonnelInfo personnelInfo, out string messageText)
        {
            MessageTransfer message = MessagesSender.Instance.SetCommandEditAssaPersonnel(editInfo);

            if (message != null)
            {
                if (message.commandResult == CommandResult.InProcess)
                {
                    int commandId = message.id;
                    if (AskStateOfCommand(commandId, timeout, CommandType.EditAssaPersonnel, out object assaPersonnelInfo, out messageText))
                    {
                        personnelInfo = (AssaPersonnelInfo)assaPersonnelInfo;
                        return true;
                    }
                }
            }

            personnelInfo = null;
            messageText = null;
            return false;
        }

        /// <summary>
        /// Polls the server for the state of command id until the timeout ends. At 500 ms per
        /// pending poll, five minutes allows about 600 polls.
        /// </summary>
        private bool AskStateOfCommand(int id, TimeSpan timeout, CommandType commandType, out object result, out string messageText)
        {
            result = null;
            messageText = null;

            DateTime startDate = DateTime.Now;

            while (DateTime.Now - startDate < timeout)
            {
                MessageTransfer message = MessagesSender.Instance.AskCommandState(id);

                // A missing reply, or a reply for a different command id, ends polling at once
                // with a communication error.
                if (message != null && message.id == id)
                {
                    if (message.commandResult == CommandResult.InProcess || message.commandResult == CommandResult.Queued)
                    {
                        Invoke(() =>
                        {
                            this.Status = dictionary.Instance["Working"];
                        });
                        Thread.Sleep(500);
                    }
                    else if (message.commandResult == CommandResult.Performed)
                    {
                        // A Performed reply of another command type is skipped and the loop polls
                        // again, without the 500 ms wait.
                        if (message.commandType != commandType)
                        {
                            continue;
                        }

                        messageText = dictionary.Instance["Press refresh button, to have actual data"];
                        result = message.result;
                        return true;
                    }
                    else if (message.commandResult == CommandResult.Error)
                    {
                        // On Error the server's result is used as the message text when it is a
                        // string, and null otherwise.
                        messageText = message.result as string;
                        break;
                    }
                }
                else
                {
                    messageText = dictionary.Instance["Communication error"];
                    break;
                }
            }

            return false;
        }

        private bool CanRefresh(object parameter)
        {
            return assaServer.IsConnected && !this.IsWorking;
        }

        /// <summary>
        /// Fetches the personnel with one synchronous request. If it returns null, the list stays
        /// empty, IsConnected stays false and Add stays disabled. The status and IsWorking are
        /// still updated so the view leaves its busy state.
        /// </summary>
        private void Initialize()
        {
            AssaPersonnelInfo personnelInfo = MessagesSender.Instance.GetAssaPersonnel(assaServer.Id);

            List<PersonWrapper> wrappers = null;
            if (personnelInfo != null)
            {
                wrappers = CreateWrappers(personnelInfo.Persons);
            }

            Invoke(() =>
            {
                if (personnelInfo != null)
                {
                    AddWrappers(wrappers);
                    this.Categories = personnelInfo.Categories;
                    this.CardFormats = personnelInfo.CardFormats;
                    this.IsConnected = true;
                }
                this.Status = dictionary.Instance["Press refresh button, to have actual data"];
                this.IsWorking = false;
                this.refreshCommand.RaiseCanExecuteChanged();
                this.addPersonCommand.RaiseCanExecuteChanged();
            });

        }

        private void AddWrappers(List<PersonWrapper> addList)
        {
            foreach (PersonWrapper wrapper in addList)
            {
                this.wrapperCollection.Add(wrapper);
            }
        }

        private void RemoveWrappers(List<PersonWrapper> removeList)
        {
            foreach (PersonWrapper wrapper in removeList)
            {
                this.wrapperCollection.Remove(wrapper);
            }
        }

        /// <summary>
        /// Each matched wrapper takes the new server record as its Original. Its image is cleared
        /// and marked as not loaded, so the old picture is not kept next to new data.
        /// </summary>
        private void UpdateWrappers(List<Tuple<PersonWrapper, AssaPerson>> updateList)
        {
            foreach (Tuple<PersonWrapper, AssaPerson> item in updateList)
            {
                item.Item1.Image = null;
                item.Item1.IsImageInitialized = false;
                item.Item1.Original = item.Item2;
            }
        }

        /// <summary>
        /// Returns null for a null input, not an empty list. Callers pass the result to
        /// AddWrappers, which loops over it.
        /// </summary>
        private static List<PersonWrapper> CreateWrappers(List<AssaPerson> personnel)
        {
            if (personnel == null)
            {
                return null;
            }

            List<PersonWrapper> wrappers = new List<PersonWrapper>(personnel.Count);
            foreach (AssaPerson person in personnel)
            {
                wrappers.Add(new PersonWrapper(person));
            }

            return wrappers;
        }

        /// <summary>
        /// An item is shown only if it passes every non-empty filter (AND). The name filters match
        /// a case-insensitive substring, so "an" matches "Anna". A person with an empty name fails
        /// any non-empty name filter.
        /// </summary>
        private bool WrapperFilter(object item)
        {
            if (!(item is PersonWrapper))
            {
                return false;
            }

            PersonWrapper wrapper = (PersonWrapper)item;

            if (!String.IsNullOrEmpty(this.FirstNameFilter))
            {
                if (String.IsNullOrEmpty(wrapper.FirstName))
                {
                    return false;
                }
                if (wrapper.FirstName.IndexOf(this.FirstNameFilter, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    return false;
                }
            }

            if (!String.IsNullOrEmpty(this.LastNameFilter))
            {
                if (String.IsNullOrEmpty(wrapper.LastName))
                {
                    return false;
                }
                if (wrapper.LastName.IndexOf(this.LastNameFilter, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    return false;
                }
            }

            // The card filter passes if any one of the person's card numbers contains the text. A
            // person with no cards fails a non-empty card filter.
            if (!String.IsNullOrEmpty(this.CardNumberFilter))
            {
                bool isCorrect = false;
                foreach (AssaCard card in wrapper.Cards)
                {
                    if (card.CardNb.IndexOf(this.CardNumberFilter, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        isCorrect = true;
                        break;
                    }
                }

                if (!isCorrect)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
