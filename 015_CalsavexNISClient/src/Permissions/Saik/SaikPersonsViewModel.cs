/*
 * Backs the view that lists and edits the persons of one Saik server. ReloadPersons sends a
 * refresh request, OnCommandResult takes a successful RefreshSaikPersonnel result, and FillPersons
 * rebuilds OSaikPersons from it while keeping the received persons in _oldPersons. Adding, editing
 * and removing only change local state. SavePersons then compares each person with its _oldPersons
 * entry, sends the changed and removed ones in one call, and reloads. The groups, timezones and
 * keys dialogs share OSaikPersons and the server lists with this view model. UsersEnabled,
 * ButtonSaveEnabled, isOffline, HasAnyError and the read-only mode together decide which commands
 * are enabled.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.Permissions.Saik;
using Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones;
using Calsavex.NIS.Client.Permissions.Saik.SaikKeyPermissions;
using Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Translation;
using Utilities;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.Saik
{
    /// <summary>
    /// Responsible for handling the view and business operations of Saik Persons in the system.
    /// </summary>
    internal class SaikPersonsViewModel : SaikBaseViewModel
    {
        #region Properties

        private RelayCommand _savePersonCommand;
        private RelayCommand _manageKeysCommand;
        /// <summary>
        /// Persons exactly as FillPersons received them. The view models are built from
        /// Cloner.CloneObject of each entry, and SavePersons looks up each person here by Id to
        /// compare against it. The key dialog and new permission view models also receive this
        /// list.
        /// </summary>
        private List<SaikPerson> _oldPersons;
        /// <summary>
        /// Persons that already existed on the server and were removed from the list, each marked
        /// Removed. They are appended to the next save batch, and the list is cleared after a save
        /// and on every refill.
        /// </summary>
        private List<SaikPerson> _removedPersons;
        /// <summary>
        /// Card settings passed to every employee view model. FillPersons also uses them as a gate:
        /// an employee is listed only if some entry's sNb equals its AccessLevel as text.
        /// </summary>
        public List<CardSettings> Types;
        /// <summary>
        /// False while a load or save is running. CanRefresh, CanManageKeys, CanShowGroups,
        /// CanShowTimezones and CanAddNewEmployee all require it to be true.
        /// </summary>
        private bool _usersEnabled;
        public RelayCommand SavePersonCommand
        {
            get
            {
                return _savePersonCommand;
            }
            set
            {
                _savePersonCommand = value;
            }
        }
        public RelayCommand ManageKeysCommand
        {
            get
            {
                return _manageKeysCommand;
            }
            set
            {
                _manageKeysCommand = value;
            }
        }
        public bool UsersEnabled
        {
            get
            {
                return _usersEnabled;
            }
            set
            {
                SetProperty(ref _usersEnabled, value, () => UsersEnabled);
            }
        }

        /// <summary>
        /// Set once in the constructor from the registered server's IsConnected. Each Can method
        /// returns false while it is true. It stays false if MessagesSender holds no SaikServer for
        /// the id.
        /// </summary>
        private bool isOffline;

        /// <summary>
        /// Default view over OSaikPersons with PersonsFilter attached. FillPersons replaces it on
        /// every fill, and the search setters call Refresh so the filter runs again.
        /// </summary>
        private ICollectionView personsCollection;
        public ICollectionView PersonsCollection
        {
            get
            {
                return personsCollection;
            }
            private set
            {
                SetProperty(ref personsCollection, value, () => PersonsCollection);
            }
        }

        private RelayCommand _removeEmploee;

        public RelayCommand RemoveEmployee
        {
            get
            {
                return _removeEmploee;
            }
            set
            {
                _removeEmploee = value;
            }
        }

        private RelayCommand refreshPersons;
        private RelayCommand addNewEmployee;

        public RelayCommand AddNewEmployeeCommand
        {
            get
            {
                return addNewEmployee;
            }
            set
            {
                addNewEmployee = value;
            }
        }
        private RelayCommand addNewGuest;

        public RelayCommand AddNewGuestCommand
        {
            get
            {
                return addNewGuest;
            }
            set
            {
                addNewGuest = value;
            }
        }
        private RelayCommand manageGroups;

        public RelayCommand ManageGroupsCommand
        {
            get
            {
                return manageGroups;
            }
            set
            {
                manageGroups = value;
            }
        }

        private RelayCommand manageTimezones;

        public RelayCommand ManageTimezonesCommand
        {
            get
            {
                return manageTimezones;
            }
            set
            {
                manageTimezones = value;
            }
        }
        public RelayCommand RefreshPersonsCommand
        {
            get
            {
                return refreshPersons;
            }
            set
            {
                refreshPersons = value;
            }
        }

        private string _findUser = "";

        private string _findCardNb = "";

        /// <summary>
        /// Choices for the group search, refilled in place by FillGroupsToSearch from
        /// oldGroupsFromServer.
        /// </summary>
        private ObservableCollection<SaikEmployeeGroup> groupsToFind = new ObservableCollection<SaikEmployeeGroup>();

        /// <summary>
        /// The server given to the second constructor. Its Id and Name are passed to every employee
        /// and card view model created here.
        /// </summary>
        private SaikServer server;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Only forwards to the base class; the constructor taking a SaikServer chains to this one.
        /// </summary>
        public SaikPersonsViewModel(INavigator navigator, long server, string name) : base(navigator, server, name)
        {
        }

        /// <summary>
        /// These label and button texts are looked up in the translation dictionary each time they
        /// are read.
        /// </summary>
        public string LabelName
        {
            get
            {
                return dictionary.Instance["User name."];
            }
        }

        public string ButtonContentAddUser
        {
            get
            {
                return dictionary.Instance["Add user"];
            }
        }
        public string ButtonContentRemoveUser
        {
            get
            {
                return dictionary.Instance["Remove user"];
            }
        }

        public string ButtonContentGroups
        {
            get
            {
                return dictionary.Instance["Groups"];
            }
        }

        public string ButtonContentTimezones
        {
            get
            {
                return dictionary.Instance["Timezones"];
            }
        }

        public string ButtonContentRefresh
        {
            get
            {
                return dictionary.Instance["Refresh"];
            }
        }

        /// <summary>
        /// The lists are created and the commands built before the refresh command is executed at
        /// the end. ReloadPersons and FillPersons use those lists and raise CanExecuteChanged on
        /// the commands.
        /// </summary>
        public SaikPersonsViewModel(SaikServer s, Navigator navigator) : this(navigator, s.Id, s.Name)
        {
            // The handler is attached to this view model as well, so its own property changes also
            // re-evaluate the add and remove commands.
            PropertyChanged += OnPropChanged;
            server = s;
            Types = new List<CardSettings>();
            oldGroupsFromServer = new List<SaikEmployeeGroup>();
            _removedPersons = new List<SaikPerson>();

            ServerId = s.Id;
            // The connection state comes from the object registered in MessagesSender under this
            // id, not from s.
            var ser = MessagesSender.Instance.GetAppObject(s.Id) as SaikServer;
            if (ser != null)
            {
                isOffline = !ser.IsConnected;
            }

            // Each command pairs an action with its Can method below.
            RefreshPersonsCommand = new RelayCommand(ReloadPersons, CanRefresh);
            RemoveEmployee = new RelayCommand(RemoveEmployeeFromList, CanRemoveEmployeeFromList);
            AddNewEmployeeCommand = new RelayCommand(AddNewEmployee, CanAddNewEmployee);
            ManageGroupsCommand = new RelayCommand(ShowGroups, CanShowGroups);
            ManageTimezonesCommand = new RelayCommand(ShowTimezones, CanShowTimezones);

            (AddNewEmployeeCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
            (RemoveEmployee as RelayCommand<object>)?.RaiseCanExecuteChanged();
            // SavePersonCommand and ManageKeysCommand must exist before the load starts, because
            // FillPersons calls RaiseCanExecuteChanged on both without a null check.
            SavePersonCommand = new RelayCommand(SavePersons, CanSavePersons);
            ManageKeysCommand = new RelayCommand(ManageKeys, CanManageKeys);
            (RefreshPersonsCommand as RelayCommand<object>)?.Execute(null);
        }

        #endregion Constructors

        #region Commands logic

        /// <summary>
        /// Opens the key list modally, passing the unedited _oldPersons together with the shared
        /// person, group and timezone lists. Only a true dialog result reloads. The reload rebuilds
        /// the list in FillPersons, so any unsaved local edits are dropped.
        /// </summary>
        private void ManageKeys(object obj)
        {
            SaikKeyPermissions.SaikKeyList saikKeyList = new SaikKeyPermissions.SaikKeyList(new SaikKeyListViewModel(Navigator, ServerId, ServerName, _oldPersons)
            {
                oldTimezonesFromServer = oldTimezonesFromServer,
                OSaikPersons = OSaikPersons,
                oldGroupsFromServer = oldGroupsFromServer
            });
            Show.DialogWindow(saikKeyList);
            if (saikKeyList.DialogResult != null)
            {
                if (saikKeyList.DialogResult == true)
                {
                    ReloadPersons(null);
                }
            }
        }

        /// <summary>
        /// Read-only mode is checked first. The read-only message is shown only once per view
        /// model, and the command stays disabled. Otherwise it needs a nonzero ServerId,
        /// UsersEnabled, no errors and a connected server. For example, ServerId 0 gives false even
        /// when online.
        /// </summary>
        private bool CanManageKeys(object obj)
        {
            bool fine = false;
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
            {
                fine = true;
            }

            if (HasAnyError || !UsersEnabled)
            {
                return false;
            }
            else
            {
                return !isOffline && fine && !HasAnyError;
            }

        }

        /// <summary>
        /// Same rules as CanManageKeys.
        /// </summary>
        private bool CanShowTimezones(object obj)
        {
            bool fine = false;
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
            {
                fine = true;
            }

            if (HasAnyError || !UsersEnabled)
            {
                return false;
            }
            else
            {
                return !isOffline && fine && !HasAnyError;
            }

        }

        /// <summary>
        /// On a true result, the dialog's timezone list becomes the shared one. It is pushed into
        /// each person and, for employees, into their permissions. Each person then rebuilds its
        /// timezones and reloads. A false or null result leaves everything unchanged.
        /// </summary>
        private void ShowTimezones(object obj)
        {
            SaikManageTimezone saikManageTimezone = new SaikManageTimezone(new SaikManageTimezonesViewModel(Navigator, ServerId, ServerName)
            {
                OSaikPersons = OSaikPersons,
                oldTimezonesFromServer = oldTimezonesFromServer
            });
            Show.DialogWindow(saikManageTimezone);
            if (saikManageTimezone.DialogResult.HasValue)
            {
                if (saikManageTimezone.DialogResult.Value)
                {
                    oldTimezonesFromServer = saikManageTimezone.ViewModel.oldTimezonesFromServer;
                    foreach (var person in OSaikPersons)
                    {
                        person.oldTimezonesFromServer = oldTimezonesFromServer;
                        // Only employees have PersonPermissions, and it may be null, so it is
                        // updated only when present.
                        if (person is SaikEmployeeViewModel && (person as SaikEmployeeViewModel).PersonPermissions != null)
                        {
                            (person as SaikEmployeeViewModel).PersonPermissions.oldTimezonesFromServer = oldTimezonesFromServer;

                        }
                        person.ReinitializeTimezones();
                        person.Load();
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as CanManageKeys.
        /// </summary>
        private bool CanShowGroups(object obj)
        {
            bool fine = false;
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
            {
                fine = true;
            }

            if (HasAnyError || !UsersEnabled)
            {
                return false;
            }
            else
            {
                return !isOffline && fine && !HasAnyError;
            }

        }

        /// <summary>
        /// Works like ShowTimezones but for groups. It also refills the group search, which resets
        /// SelectedGroup to -1 and so clears any group filter.
        /// </summary>
        private void ShowGroups(object obj)
        {

            SaikManageEmployeeGroup saikManageEmployeeGroup = new SaikManageEmployeeGroup(new SaikManageEmployeeGroupsViewModel(Navigator, ServerId, ServerName)
            {
                OSaikPersons = OSaikPersons,
                oldGroupsFromServer = oldGroupsFromServer
            });
            Show.DialogWindow(saikManageEmployeeGroup);
            if (saikManageEmployeeGroup.DialogResult.HasValue)
            {
                if (saikManageEmployeeGroup.DialogResult.Value)
                {
                    oldGroupsFromServer = saikManageEmployeeGroup.ViewModel.oldGroupsFromServer;
                    foreach (var person in OSaikPersons)
                    {
                        person.oldGroupsFromServer = oldGroupsFromServer;
                        if (person is SaikEmployeeViewModel && (person as SaikEmployeeViewModel).PersonPermissions != null)
                        {
                            (person as SaikEmployeeViewModel).PersonPermissions.oldGroupsFromServer = oldGroupsFromServer;

                        }
                        person.ReinitializeGroups();
                        person.Load();
                    }
                    FillGroupsToSearch();
                }
            }
        }

        /// <summary>
        /// Read-only mode blocks saving first. After that, only ButtonSaveEnabled and the
        /// connection are checked. Validation errors reach this method through OnErrorsChanged,
        /// which sets ButtonSaveEnabled to !HasAnyError.
        /// </summary>
        private bool CanSavePersons(object obj)
        {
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
        /// Collects every person whose Changed flag is not Unchanged, plus the removed persons, and
        /// sends them in one call when there is at least one. It then always reloads from the
        /// server. If an exception is thrown, the controls are re-enabled and the error is logged
        /// and shown.
        /// </summary>
        private void SavePersons(object obj)
        {
            try
            {
                // Editing and the dialog commands are switched off for the duration of the save.
                UsersEnabled = false;
                ButtonSaveEnabled = false;
                (RefreshPersonsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageGroupsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageTimezonesCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageKeysCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();

                List<SaikPerson> personsModifires = new List<SaikPerson>();

                foreach (var sp in OSaikPersons)
                {
                    sp.NamesAndSurname.Contains("ALAR");
                    // The server copy is matched by Id. A CompareTo result of 1 marks the person
                    // PersonChanged. Persons already flagged, such as New from AddNewEmployee, are
                    // sent whatever the comparison says.
                    var old = _oldPersons.Find(x => x.Id == sp.Person.Id);

                    int l = sp.Person.CompareTo(old);
                    if (l == 1)
                        sp.Person.Changed = SaikPersonModified.PersonChanged;
                    if (sp.Person.Changed != SaikPersonModified.Unchanged)
                    {
                        personsModifires.Add(sp.Person);
                    }
                }
                // Removed persons are no longer in OSaikPersons, so they are appended separately.
                personsModifires.AddRange(_removedPersons);
                if (personsModifires.Count > 0)
                {
                    // A non-empty return string is treated as an error text and shown. The reload
                    // below runs either way.
                    var retSav = MessagesSender.Instance.SaveModifiedSaikPersons(personsModifires);
                    if (!string.IsNullOrEmpty(retSav))
                    {
                        ShowError(retSav);
                    }
                }
                // The reload runs even when nothing was sent, so the list always reflects the
                // server. With an empty batch, the controls are re-enabled right away. Otherwise
                // they stay as ReloadPersons left them, and the selection is cleared.
                ReloadPersons(null);
                if (personsModifires.Count == 0)
                {
                    UsersEnabled = true;
                    ButtonSaveEnabled = true;
                }
                else
                {
                    SelectedElement = null;
                }
                // The removal queue is emptied after the batch has been sent.
                _removedPersons.Clear();
                (RefreshPersonsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageGroupsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageKeysCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageTimezonesCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
            }
            catch (Exception saveException0)
            {
                // Failure restores the enabled state that the start of the save had switched off.
                UsersEnabled = true;
                ProgressBarVisibility = true;
                ButtonSaveEnabled = true;
                (RefreshPersonsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageKeysCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageGroupsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageTimezonesCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                ShowError(dictionary.Instance["Unknown error"]);
                LogsTools.AddErrorToFileWithInnerExceptions("SaikPersonsViewModel SaveCards: ", saveException0);
            }
            // Raised after both success and failure so bindings to these names read them again.
            OnPropertyChanged("CanManageEmployees");
            OnPropertyChanged("CanAssignEmployePermissions");
        }

        /// <summary>
        /// The person currently shown for editing. HasAnyError includes its validation errors, and
        /// OnPropChanged validates it.
        /// </summary>
        private SaikPersonBaseViewModel selectedElement;
        public SaikPersonBaseViewModel SelectedElement
        {
            get
            {
                return selectedElement;
            }
            set
            {
                // A non-null selection loads its details. The add and remove commands are
                // re-evaluated because removing needs a selection.
                SetProperty(ref selectedElement, value, () => SelectedElement);

                if (value != null)
                {
                    SelectedElement.Load();
                }

                (RemoveEmployee as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (AddNewEmployeeCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Only a successful RefreshSaikPersonnel result fills the list. FillPersons runs through
        /// the UI dispatcher because it changes OSaikPersons and bound properties. A successful
        /// result that is not SaikPersonnelInfo is shown as an error text. A Failed result of any
        /// command type shows its reason. A null message is reported as a communication error.
        /// </summary>
        public override void OnCommandResult(MessageTransfer msgTransfer)
        {
            if (msgTransfer != null)
            {
                if (msgTransfer.commandResult == CommandResult.Sucessfull &&
                    msgTransfer.commandType == CommandType.RefreshSaikPersonnel)
                {
                    if (msgTransfer.result is SaikPersonnelInfo)
                    {
                        Application.Current.Dispatcher.Invoke((Action)(() => { FillPersons(msgTransfer.result as SaikPersonnelInfo); }));
                    }
                    else
                    {
                        var error = msgTransfer.result as string;
                        Application.Current.Dispatcher.Invoke((Action)(() => { ShowError("Saik " + error); }));
                        OnCommandEnd();
                    }
                }

                if (msgTransfer.commandResult == CommandResult.Failed)
                {
                    var reason = msgTransfer.result as string;
                    Application.Current.Dispatcher.Invoke((Action)(() => { ShowError("Saik " + reason); }));
                    OnCommandEnd();
                }
                // Polling stops for any non-null message, whatever its type or result.
                StopAskingForCommand();
            }
            else
            {
                StopAskingForCommand();
                OnCommandEnd();
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    MessageWindow.Show(dictionary.Instance["Communication error"],
                        MessageBoxButton.OK);
                }));
            }
            // This runs in every branch, including after FillPersons has set ButtonSaveEnabled to
            // false.
            ButtonSaveEnabled = true;
        }

        #endregion Commands logic

        #region Can execute methods

        /// <summary>
        /// Needs UsersEnabled, no errors and a connection. Unlike the other Can methods, it does
        /// not check read-only mode.
        /// </summary>
        private bool CanAddNewEmployee(object obj)
        {
            if (HasAnyError && !UsersEnabled)
            {
                return false;
            }
            if (!UsersEnabled)
            {
                return false;
            }
            else
            {
                return !isOffline && !HasAnyError;
            }
        }

        /// <summary>
        /// Builds a blank employee marked New, with this server as DeviceId. It gets the same
        /// wiring as loaded persons, is appended to the list and selected. Nothing is sent until
        /// SavePersons, where the New flag includes it in the batch.
        /// </summary>
        private void AddNewEmployee(object obj)
        {
            try
            {
                SaikEmployeePerson newPerson = new SaikEmployeePerson()
                {
                    DeviceId = ServerId,
                    Name = "",
                    Changed = SaikPersonModified.New
                };

                SaikEmployeeViewModel employee = new SaikEmployeeViewModel(Navigator, newPerson, Types, oldGroupsFromServer, server.Id, server.Name);
                employee.oldTimezonesFromServer = oldTimezonesFromServer;
                // Permissions are built over the same Person object, so permission edits land on
                // the person that SavePersons sends.
                employee.PersonPermissions = new SaikPersonPermissionsViewModel(employee.Person, Navigator, ServerId, ServerName, oldTimezonesFromServer, _oldPersons, oldGroupsFromServer);
                employee.ServerId = newPerson.DeviceId;
                employee.PropertyChanged += OnPropChanged;
                employee.ErrorsChanged += OnErrorsChanged;

                employee.OSaikPersons = OSaikPersons;
                employee.oldTimezonesFromServer = oldTimezonesFromServer;
                OSaikPersons.Add(employee);
                // Adding counts as an edit, so saving becomes possible.
                ButtonSaveEnabled = true;
                SavePersonCommand.RaiseCanExecuteChanged();
                // Selecting the new person loads its details and re-evaluates the remove command.
                SelectedElement = employee;
            }
            catch (Exception ex0)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Add employee saik error ", ex0);
                ShowError(dictionary.Instance["Unknown error"]);
                ButtonSaveEnabled = true;
                SavePersonCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Only a selection and a connection are required. UsersEnabled and read-only mode are not
        /// checked.
        /// </summary>
        private bool CanRemoveEmployeeFromList(object obj)
        {
            return SelectedElement != null && !isOffline;
        }

        /// <summary>
        /// A person still marked New never reached the server, so it is simply dropped from the
        /// list. Any other person is marked Removed, queued for the next save, and no longer
        /// triggers OnPropChanged.
        /// </summary>
        private void RemoveEmployeeFromList(object obj)
        {
            if (SelectedElement.Person.Changed != SaikPersonModified.New)
            {
                SelectedElement.Person.Changed = SaikPersonModified.Removed;
                _removedPersons.Add(SelectedElement.Person);
                SelectedElement.PropertyChanged -= OnPropChanged;
            }

            // While any search is active, the name search text is cleared before the person is
            // removed from the list.
            if (IsSearching)
            {
                FindUser = "";
            }
            // Removing counts as an edit, so Save is enabled afterwards.
            OSaikPersons.Remove(SelectedElement);
            ButtonSaveEnabled = true;
            SavePersonCommand.RaiseCanExecuteChanged();
            // Once the list is empty, the selection is cleared explicitly.
            if (OSaikPersons.Count == 0)
                SelectedElement = null;
        }

        /// <summary>
        /// Same rules as CanManageKeys. The constructor starts the first load through this command
        /// only if it allows it.
        /// </summary>
        private bool CanRefresh(object obj)
        {

            bool fine = false;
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
            {
                fine = true;
            }

            if (HasAnyError || !UsersEnabled)
            {
                return false;
            }
            else
            {
                return !isOffline && fine && !HasAnyError;
            }
        }

        #endregion Can execute methods

        #region Search

        /// <summary>
        /// True when the name or card text is non-empty or a group is chosen. A value of -1 means
        /// no group, and FillGroupsToSearch and FillPersons set it.
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return !string.IsNullOrEmpty(FindUser) ||
                    !string.IsNullOrEmpty(FindCard) || SelectedGroup >= 0;
            }
        }

        /// <summary>
        /// The view is refreshed only when SetProperty reports an actual change.
        /// </summary>
        public string FindUser
        {
            get
            {
                return _findUser;
            }
            set
            {
                if (SetProperty(ref _findUser, value, () => FindUser))
                {
                    PersonsCollection.Refresh();
                }
            }
        }

        public string FindCard
        {
            get
            {
                return _findCardNb;
            }
            set
            {
                if (SetProperty(ref _findCardNb, value, () => FindCard))
                {
                    PersonsCollection.Refresh();
                }
            }
        }

        public ObservableCollection<SaikEmployeeGroup> GroupsToFind
        {
            get
            {
                return groupsToFind;
            }
            set
            {
                SetProperty(ref groupsToFind, value, () => GroupsToFind);
            }
        }

        private long selectedGroup;

        /// <summary>
        /// The null check covers a group change made before FillPersons has created
        /// PersonsCollection.
        /// </summary>
        public long SelectedGroup
        {
            get
            {
                return selectedGroup;
            }
            set
            {
                if (SetProperty(ref selectedGroup, value, () => SelectedGroup))
                {
                    if (PersonsCollection != null)
                    {
                        PersonsCollection.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Resets the group filter and copies oldGroupsFromServer into GroupsToFind, keeping the
        /// same collection instance. A null server list leaves the choices empty.
        /// </summary>
        private void FillGroupsToSearch()
        {
            SelectedGroup = -1;
            if (GroupsToFind == null)
            {
                GroupsToFind = new ObservableCollection<SaikEmployeeGroup>();
            }
            GroupsToFind.Clear();
            if (oldGroupsFromServer != null)
            {
                foreach (var group in oldGroupsFromServer)
                {
                    GroupsToFind.Add(group);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole list from a refresh result. It clears search and local changes, takes
        /// types, groups and timezones from the result, and builds one employee view model with its
        /// card view models for each received person. It reselects the previously selected person
        /// if that person is still listed, then re-enables editing with Save off.
        /// </summary>
        private void FillPersons(SaikPersonnelInfo personnelInfo)
        {
            try
            {
                // The search is cleared before rebuilding, so the filter does not hide new
                // entries.
                if (IsSearching)
                {
                    FindUser = "";
                    FindCard = "";
                    SelectedGroup = -1;
                }
                // Integrator users get card types from their own login. All other users get the
                // types sent by the server.
                var currUser = LoggedUser.Instance;
                if (currUser.Type == UserType.Integrator)
                {
                    Types = currUser.CardTypes;
                }
                else
                {
                    Types = personnelInfo.Types;
                }
                oldGroupsFromServer = personnelInfo.Groups;
                oldTimezonesFromServer = personnelInfo.Timezones;
                FillGroupsToSearch();

                // The selected person's Id is remembered so that person can be reselected after
                // the rebuild; 0 means nothing was selected.
                var selectedID = SelectedElement?.Person.Id ?? 0;
                // Old view models are detached before clearing, so they no longer trigger
                // validation or command updates.
                foreach (var person in OSaikPersons)
                {
                    person.PropertyChanged -= OnPropChanged;
                }
                OSaikPersons.Clear();

                _removedPersons.Clear();

                // The received list is kept as the comparison base for SavePersons, while each
                // view model gets Cloner.CloneObject of its person.
                _oldPersons = personnelInfo.Persons;
                if (_oldPersons.Count > 0)
                {
                    foreach (var person in _oldPersons)
                    {
                        SaikEmployeeViewModel em = new SaikEmployeeViewModel(Navigator, Cloner.CloneObject(person), Types, oldGroupsFromServer, server.Id, server.Name)
                        {
                            ServerId = ServerId,
                            oldTimezonesFromServer = oldTimezonesFromServer,
                        };
                        em.PersonPermissions = new SaikPersonPermissionsViewModel(em.Person, Navigator, ServerId, ServerName, oldTimezonesFromServer, _oldPersons, oldGroupsFromServer);
                        em.OSaikPersons = OSaikPersons;
                        em.PropertyChanged += OnPropChanged;
                        em.ErrorsChanged += OnErrorsChanged;

                        // Card slots are numbered 1 to MaxCardsCount. For slot i+1, the first card
                        // with that AdditionalCardOrdinalNumber and IsEmployeeIdentificator set is
                        // wrapped. For example, with MaxCardsCount 3, slots 1, 2 and 3 are looked
                        // up, and empty slots add nothing.
                        for (int i = 0; i < em.MaxCardsCount; ++i)
                        {
                            if (em.Cards == null)
                            {
                                em.Cards = new ObservableCollection<SaikPersonCardViewModel>();
                            }
                            var card = (SaikPersonCard)em.Person.Cards.FirstOrDefault(c => c is SaikPersonCard &&
                                ((SaikPersonCard)c).AdditionalCardOrdinalNumber == i + 1 && ((SaikPersonCard)c).IsEmployeeIdentificator);
                            if (card != null)
                            {
                                var empCard = new SaikPersonCardViewModel(Navigator, em.Person, card, server.Id, server.Name)
                                {
                                    OSaikPersons = OSaikPersons,
                                    EmployeeId = em.EmployeeId,
                                    oldTimezonesFromServer = oldTimezonesFromServer
                                };

                                empCard.PropertyChanged += OnPropChanged;
                                em.Cards.Add(empCard);
                            }
                        }
                        // Load runs after the cards are attached.
                        em.Load();
                        // Only SaikEmployeePerson entries are listed, and only when their
                        // AccessLevel text matches some type's sNb. For example, AccessLevel 2
                        // needs a type with sNb "2". Unmatched employees are only written to debug
                        // output.
                        var employee1 = person as SaikEmployeePerson;
                        if (employee1 != null)
                        {
                            if (Types.Any(x => x.sNb == employee1.AccessLevel.ToString()))
                            {
                                OSaikPersons.Add(em);
                            }
                            else
                            {
                                DebugTools.WriteLine("fff " + employee1.AccessLevel);
                            }
                        }
                    }
                }
                // If the person is gone, FirstOrDefault yields null and the selection stays empty.
                if (selectedID != 0)
                {
                    SelectedElement = OSaikPersons.Where(x => x.Person.Id == selectedID).FirstOrDefault();
                }

                // A new default view is taken each time, and the filter has to be attached to it
                // again.
                PersonsCollection = CollectionViewSource.GetDefaultView(OSaikPersons);
                PersonsCollection.Filter = PersonsFilter;

                // After a fill nothing has been edited yet, so editing is enabled and Save is off.
                UsersEnabled = true;
                ButtonSaveEnabled = false;
                SavePersonCommand.RaiseCanExecuteChanged();
                AddNewEmployeeCommand.RaiseCanExecuteChanged();
                ManageKeysCommand.RaiseCanExecuteChanged();
                RefreshPersonsCommand.RaiseCanExecuteChanged();
                ManageGroupsCommand.RaiseCanExecuteChanged();
                ManageTimezonesCommand.RaiseCanExecuteChanged();
            }
            catch (Exception fillExceptions)
            {
                // A failed fill leaves the same enabled state as a successful one, so the view
                // does not stay locked. The error is then logged and shown.
                UsersEnabled = true;
                ButtonSaveEnabled = false;
                SavePersonCommand.RaiseCanExecuteChanged();
                ManageKeysCommand.RaiseCanExecuteChanged();
                AddNewEmployeeCommand.RaiseCanExecuteChanged();
                RefreshPersonsCommand.RaiseCanExecuteChanged();
                ManageGroupsCommand.RaiseCanExecuteChanged();
                ManageTimezonesCommand.RaiseCanExecuteChanged();

                LogsTools.AddErrorToFileWithInnerExceptions("SaikPersonsViewModel fill persons ", fillExceptions);
                ShowError(dictionary.Instance["Unknown error"]);
            }
            // Raised whether the fill succeeded or failed.
            OnPropertyChanged("CanManageEmployees");
            OnPropertyChanged("CanAssignEmployePermissions");
        }

        #endregion Search

        #region ProgressBar

        /// <summary>
        /// Set to false while a refresh request is outstanding, and back to true by OnCommandEnd or
        /// by a failure in ReloadPersons or SavePersons.
        /// </summary>
        private bool _progressBarVisibility;

        public bool ProgressBarVisibility
        {
            get
            {
                return _progressBarVisibility;
            }
            set
            {
                SetProperty(ref _progressBarVisibility, value, () => ProgressBarVisibility);
            }
        }

        /// <summary>
        /// Re-enables editing and saving after a command finishes or fails. ProgressBarVisibility
        /// is set through the UI dispatcher, as the other UI updates in OnCommandResult are.
        /// </summary>
        public override void OnCommandEnd()
        {
            ButtonSaveEnabled = true;
            UsersEnabled = true;

            Application.Current.Dispatcher.Invoke((Action)(() => { ProgressBarVisibility = true; }));
            OnPropertyChanged("CanManageEmployees");
            OnPropertyChanged("CanAssignEmployePermissions");
        }

        #endregion ProgressBar

        #region AplyButton

        private bool _buttonSaveEnabled;
        /// <summary>
        /// Shared by every Can method that checks read-only mode. CanExecute is queried often, and
        /// the flag makes the read-only message appear only once per view model.
        /// </summary>
        private bool readOnlyMessageShown;

        /// <summary>
        /// CanSavePersons relies on this. Edits and adding or removing persons set it to true,
        /// loads and saves set it to false, and OnErrorsChanged ties it to the absence of errors.
        /// </summary>
        public bool ButtonSaveEnabled
        {
            get
            {
                return _buttonSaveEnabled;
            }
            set
            {
                SetProperty(ref _buttonSaveEnabled, value, () => ButtonSaveEnabled);
            }
        }

        #endregion AplyButton

        #region Filter

        /// <summary>
        /// Hides persons marked Removed, then requires every active criterion. The name must
        /// contain FindUser, ignoring case, and an empty name fails. Some card number must contain
        /// FindCard. An employee's Group.Item1 must equal SelectedGroup. For example, FindUser "an"
        /// keeps a person whose NamesAndSurname contains "AN" and hides one with no name.
        /// </summary>
        private bool PersonsFilter(object item)
        {
            if (!(item is SaikPersonBaseViewModel))
                return false;

            if (item is SaikPersonBaseViewModel)
            {
                var person = (SaikPersonBaseViewModel)item;
                if (person.Person.Changed == SaikPersonModified.Removed)
                    return false;

                if (!string.IsNullOrEmpty(FindUser))
                {
                    bool userCond = string.IsNullOrEmpty(person.NamesAndSurname) || person.NamesAndSurname.IndexOf(FindUser,
                        StringComparison.OrdinalIgnoreCase) == -1;
                    if (userCond)
                        return false;
                }

                if (!string.IsNullOrEmpty(FindCard))
                {
                    bool anyFound = false;
                    foreach (var card in person.Cards)
                    {
                        if (card.CardNumber.IndexOf(FindCard,
                            StringComparison.OrdinalIgnoreCase) >= 0
                            || card.CardNumber.IndexOf(FindCard,
                            StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            anyFound = true;
                            break;
                        }
                    }

                    if (!anyFound)
                    {
                        return false;
                    }
                }

                // Only employees are checked against the group, so other person kinds pass the
                // group filter.
                if (SelectedGroup != -1)
                {
                    var em = person as SaikEmployeeViewModel;
                    if (em != null && em.Group.Item1 != SelectedGroup)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion Filter

        #region Errors handle

        /// <summary>
        /// Adds the selected person's own validation errors, so commands that check this are
        /// blocked while that person is invalid.
        /// </summary>
        public override bool HasAnyError
        {
            get
            {
                return base.HasAnyError || (SelectedElement != null && SelectedElement.HasErrors);
            }
        }

        /// <summary>
        /// An error turns off both Save and the other editing commands by tying UsersEnabled to
        /// ButtonSaveEnabled. Once no error is left, both are turned back on.
        /// </summary>
        public override void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ButtonSaveEnabled = !HasAnyError;
            UsersEnabled = ButtonSaveEnabled;
            SavePersonCommand.RaiseCanExecuteChanged();
        }

        #endregion Errors handle

        #region Reload cards

        /// <summary>
        /// Locks editing, clears the selection and sends the refresh request for ServerId. The
        /// request is then handed to HandleCommand. The list is rebuilt later by FillPersons once
        /// the result arrives, not here.
        /// </summary>
        private void ReloadPersons(object obj)
        {
            try
            {
                UsersEnabled = false;
                ButtonSaveEnabled = false;
                SelectedElement = null;
                (RefreshPersonsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageGroupsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageTimezonesCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageKeysCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                var mgsTrans = MessagesSender.Instance.SetRefreshSaikPersonel(ServerId);
                // Set to false for the time the request is outstanding.
                ProgressBarVisibility = false;
                HandleCommand(mgsTrans);
            }
            catch (Exception ex0)
            {
                // If sending fails, the controls are restored so the view can retry. The error is
                // then shown and logged.
                UsersEnabled = true;
                ButtonSaveEnabled = true;
                ProgressBarVisibility = true;
                (RefreshPersonsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageKeysCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageGroupsCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                (ManageTimezonesCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                OnPropertyChanged("CanManageEmployees");
                OnPropertyChanged("CanAssignEmployePermissions");
                SelectedElement = null;
                ShowError(dictionary.Instance["Unknown error"]);
                LogsTools.AddErrorToFileWithInnerExceptions("SaikPersonsViewModel ReloadCards: ", ex0);
            }
        }
        #endregion Reload cards

        /// <summary>
        /// Attached to this view model, every employee and every card, so it fires for many
        /// changes. Only Name, SecondName, Surname, Login and PIN trigger validation, and always on
        /// SelectedElement, whichever object raised the event. For a selected employee, its card
        /// commands are re-evaluated on every change. The add and remove commands are re-evaluated
        /// in every case.
        /// </summary>
        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SelectedElement != null)
            {
                if (e.PropertyName == "Name")
                {
                    SelectedElement.Validate("Name");
                }

                if (e.PropertyName == "SecondName")
                {
                    SelectedElement.Validate("SecondName");
                }

                if (e.PropertyName == "Surname")
                {
                    SelectedElement.Validate("Surname");
                }

                if (e.PropertyName == "Login")
                {
                    SelectedElement.Validate("Login");
                }

                if (e.PropertyName == "PIN")
                {
                    SelectedElement.Validate("PIN");
                }

                if (SelectedElement is SaikEmployeeViewModel)
                {
                    (((SaikEmployeeViewModel)SelectedElement).AddCardCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                    (((SaikEmployeeViewModel)SelectedElement).RemoveCardCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                    (((SaikEmployeeViewModel)SelectedElement).EditCardCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
                }

            }
            (AddNewEmployeeCommand as RelayCommand<object>)?.RaiseCanExecuteChanged();
            (RemoveEmployee as RelayCommand<object>)?.RaiseCanExecuteChanged();
        }
    }
}
