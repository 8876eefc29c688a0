/*
 * Loads the Saik keys of one server, shows them in a filterable list, and sends edited or new keys
 * back to the server. ReloadKeys sends a refresh request and disables the view. OnCommandResult
 * receives the server's reply, and FillKeys rebuilds Keys, oldKeys and KeysCollection from the
 * returned list. Save compares each key's current item with its oldKeys entry by Id, sends only
 * the changed and new ones, and then reloads. OnCommandEnd re-enables the controls after each
 * reply, but keeps them disabled when CanAssignEmployePermissions is false.
 */
using Seldelor.Utilities.Bindable;
namespace Calsavex.NIS.Client.Permissions.Saik.SaikKeyPermissions
{
    using Calsavex.NIS.Client.Helpers;
    using Calsavex.NIS.Common;
    using Calsavex.NIS.Common.Comunication;
    using Calsavex.NIS.Common.ClientSide;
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

    internal class SaikKeyListViewModel : SaikBaseViewModel
    {
        /// <summary>
        /// People list handed in by the caller; FillKeys passes it to every SaikKeyItemViewModel it
        /// creates.
        /// </summary>
        private List<SaikPerson> Persons = new List<SaikPerson>();
        /// <summary>
        /// The list from the last successful load; Save compares each edited item against the entry
        /// here with the same Id.
        /// </summary>
        private List<SaikKeyItemTransfer> oldKeys = new List<SaikKeyItemTransfer>();
        private RelayCommand cancelCommand;
        private RelayCommand saveCommand;
        private ObservableCollection<SaikKeyItemViewModel> _keys;
        private bool _progressBarVisibility;
        private RelayCommand refreshKeys;
        private SaikKeyItemViewModel selected;
        private ICollectionView keysCollection;
        private long selectedType;
        private string _findName = "";
        private ObservableCollection<SaikKeyTypeItem> keyTypesToFind = new ObservableCollection<SaikKeyTypeItem>();
        private bool _keysEnabled;
        private bool buttonSavEnabled;
        /// <summary>
        /// CanRefresh and CanSave share this flag, so the read-only message appears at most once
        /// for each view model, whichever check runs first.
        /// </summary>
        private bool readOnlyMessageShown;

        /// <summary>
        /// this view model is used for managing the key permissions
        /// </summary>
        /// <param name="n"></param>
        public SaikKeyListViewModel(INavigator n, long id, string name, List<SaikPerson> pList) : base(n, id, name)
        {
            // Stored as given, so later changes the caller makes to pList are also seen here.
            Persons = pList;
            this.SaveCommand = new RelayCommand(this.Save, this.CanSave);
            CancelCommand = new RelayCommand(Cancel, CanCancel);
            this.RefreshKeysCommand = new RelayCommand(this.ReloadKeys, this.CanRefresh);
        }

        internal Action CloseWindow { get; set; }

        /// <summary>
        /// Refresh is allowed only for a real server (ServerId not 0) with no validation errors. In
        /// read-only mode a message window is shown once, and it returns
        /// false.
        /// </summary>
        private bool CanRefresh(object obj)
        {
            bool result = false;

            // The read-only check runs before anything else, so in read-only mode refresh stays
            // disabled even for a valid server.
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                if (!this.readOnlyMessageShown)
                {
                    this.readOnlyMessageShown = true;
                    ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
                }
                return false;
            }

            // A ServerId of 0 means no server is chosen, so result stays false and refresh is
            // disabled.
            if (ServerId != 0)
            {
                result = true;
            }
            if (HasAnyError)
            {
                return false;
            }
            return result && !HasAnyError;
        }

        public RelayCommand CancelCommand { get => cancelCommand; set => this.SetProperty(ref this.cancelCommand, value, "CancelCommand"); }

        public RelayCommand SaveCommand { get => saveCommand; set => this.SetProperty(ref this.saveCommand, value, "SaveCommand"); }

        public ObservableCollection<SaikKeyItemViewModel> Keys
        {
            get
            {
                return _keys;
            }

            set
            {
                this.SetProperty(ref this._keys, value, "Keys");
            }
        }

        public bool ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set
            {
                this.SetProperty(ref _progressBarVisibility, value, "ProgressBarVisibility");
            }
        }
        //asked for refreshing keys
        public RelayCommand RefreshKeysCommand
        {
            get { return refreshKeys; }
            set { refreshKeys = value; }
        }

        /// <summary>
        /// The server reply is handled off the UI thread, so every UI change below goes through the
        /// Dispatcher. Whatever the outcome, OnCommandEnd and StopAskingForCommand both run, so the
        /// view never stays locked.
        /// </summary>
        public override void OnCommandResult(MessageTransfer msgTransfer)
        {
            //msgTransfer is null when the client app is closed
            if (msgTransfer != null)
            {
                // Only a successful GetSaikKeyPermissions reply reloads the list. A success for
                // any other command type only falls through to the end-of-command calls.
                if (msgTransfer.commandResult == CommandResult.Success && msgTransfer.commandType == CommandType.GetSaikKeyPermissions)
                {
                    if (msgTransfer.result is List<SaikKeyItemTransfer>)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.FillKeys(msgTransfer.result as List<SaikKeyItemTransfer>);
                        });
                    }
                    else
                    {
                        // A successful reply whose result is not a key list is read as a text
                        // message. The dialog then shows it and closes.
                        string message = msgTransfer.result as string;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.ShowError("Saik " + message);
                            //close dialog because the server does not support key permissions
                            if (this.CloseWindow != null)
                            {
                                this.CloseWindow();
                            }
                        });
                    }
                }

                // On failure the result is also read as text. The list is left as it was and the
                // window stays open.
                if (msgTransfer.commandResult == CommandResult.Fail)
                {
                    string message = msgTransfer.result as string;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.ShowError("Saik " + message);
                    });
                }

                //Start accepting commands
                this.OnCommandEnd();
                this.StopAskingForCommand();
            }
            else
            {
                // A null message means there is no reply. The view is unlocked before the
                // communication error is shown.
                this.StopAskingForCommand();
                this.OnCommandEnd();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageWindow.Show(dictionary.Instance["Communication error"], MessageBoxButton.OK);
                });
            }
        }

        public SaikKeyItemViewModel SelectedElement
        {
            get
            {
                return this.selected;
            }

            set
            {
                this.SetProperty(ref this.selected, value, "SelectedElement");
            }
        }

        public ICollectionView KeysCollection
        {
            get
            {
                return this.keysCollection;
            }

            private set
            {
                this.SetProperty(ref this.keysCollection, value, "KeysCollection");
            }
        }

        /// <summary>
        /// SelectedType uses -1 for "all types", and FindName uses an empty string for "no name
        /// filter"; any other value of either counts as searching.
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return !string.IsNullOrEmpty(this.FindName) || this.SelectedType >= 0;
            }
        }

        public long SelectedType
        {
            get
            {
                return this.selectedType;
            }

            set
            {
                // The view is refreshed only when the value actually changes, so setting the same
                // type again does not filter the list again.
                if (this.SetProperty(ref this.selectedType, value, "SelectedType"))
                {
                    if (this.KeysCollection != null)
                    {
                        this.KeysCollection.Refresh();
                    }
                }
            }
        }

        public ObservableCollection<SaikKeyTypeItem> KeyTypesToFind
        {
            get
            {
                return this.keyTypesToFind;
            }

            set
            {
                this.SetProperty(ref this.keyTypesToFind, value, "KeyTypesToFind");
            }
        }

        private void FillKeyTypesToSearch()
        {
            // Resets the type filter to -1 (all types) before the choices are rebuilt, so the old
            // selection cannot point at a removed entry.
            this.SelectedType = -1;

            if (this.KeyTypesToFind == null)
            {
                this.KeyTypesToFind = new ObservableCollection<SaikKeyTypeItem>();
            }
            this.KeyTypesToFind.Clear();
            // Adds one entry for each value of the SaikKeyType enum. The entry's id is the enum
            // value cast to long, so it matches KeyType in KeysFilter, and its label is the
            // translated enum description.
            foreach (IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType keytype in Enum.GetValues(typeof(IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType)).OfType<IntegrationsCommunication.REST.Saik.JsonDto.SaikKeyType>())
            {
                string keyTypeDescription = dictionary.Instance[EnumHelper.Description(keytype)];
                this.KeyTypesToFind.Add(new SaikKeyTypeItem((long)keytype, keyTypeDescription));
            }
        }

        public string FindName
        {
            get
            {
                return this._findName;
            }

            set
            {
                if (this.SetProperty(ref this._findName, value, "FindName"))
                {
                    if (this.KeysCollection != null)
                    {
                        this.KeysCollection.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from a server reply. It clears any search, replaces oldKeys, rebuilds
        /// the type filter, wraps each item in a view model, restores the previous selection by
        /// KeyId, and attaches the filter to a fresh default view.
        /// </summary>
        private void FillKeys(List<SaikKeyItemTransfer> SaikKeyItems)
        {
            try
            {
                if (this.IsSearching)
                {
                    // Clearing the search here refreshes the old view before Keys is cleared, so
                    // the new list starts unfiltered.
                    this.FindName = "";
                    this.SelectedType = -1;
                }

                if (this.Keys == null)
                {
                    this.Keys = new ObservableCollection<SaikKeyItemViewModel>();
                }
                this.Keys.Clear();

                this.oldKeys = new List<SaikKeyItemTransfer>();
                // oldKeys takes the received list itself. The view models below are built from
                // Cloner.CloneObject results, and Save compares against these stored items.
                this.oldKeys = SaikKeyItems;

                // The selected key's id is read before the rebuild. An id of 0 means nothing was
                // selected, so no reselection is tried.
                long selectedID = this.SelectedElement != null ? this.SelectedElement.SaikKeyItem.KeyId : 0;

                this.FillKeyTypesToSearch();

                if (SaikKeyItems.Count > 0)
                {
                    foreach (SaikKeyItemTransfer saikKeyItem in SaikKeyItems)
                    {
                        // Each key view model also gets the server's timezones, groups and the
                        // shared Persons list, for use in its permission editors.
                        var sp = new SaikKeyItemViewModel(Cloner.CloneObject<SaikKeyItemTransfer>(saikKeyItem), Navigator, ServerId, ServerName, oldTimezonesFromServer, Persons, oldGroupsFromServer);
                        Keys.Add(sp);
                    }
                }

                if (selectedID != 0)
                {
                    // If the previously selected KeyId is no longer in the reply, FirstOrDefault
                    // returns null and the selection is cleared.
                    SelectedElement = Keys.Where(x => x.SaikKeyItem.KeyId == selectedID).FirstOrDefault();
                }

                this.KeysCollection = CollectionViewSource.GetDefaultView(this.Keys);

                // Every Refresh triggered by FindName or SelectedType runs KeysFilter on each item
                // of this view.
                this.KeysCollection.Filter = this.KeysFilter;

                //Buttons commands
                this.KeysEnabled = true;
                this.SaveCommand.RaiseCanExecuteChanged();
                this.RefreshKeysCommand.RaiseCanExecuteChanged();

            }
            catch (Exception ex)
            {
                // On any error the list is re-enabled and the commands are re-evaluated, so the
                // user can try again.
                this.KeysEnabled = true;
                this.SaveCommand.RaiseCanExecuteChanged();
                this.RefreshKeysCommand.RaiseCanExecuteChanged();
                LogsTools.AddErrorToFileWithInnerExceptions("Saik key permissions fill persons ", ex);
                this.ShowError(dictionary.Instance["Unknown error"]);
            }

            // Raised after both the success and the error path, so bindings to these permission
            // flags are updated after every load.
            this.OnPropertyChanged(nameof(this.CanManageEmployees));
            this.OnPropertyChanged(nameof(this.CanAssignEmployePermissions));
        }

        /// <summary>
        /// An item is shown only if it passes both filters. Example: FindName "ab" keeps a key
        /// named "Cabin", because the match is case-insensitive, and SelectedType -1 lets keys of
        /// every type through.
        /// </summary>
        private bool KeysFilter(object item)
        {
            if (!(item is SaikKeyItemViewModel))
            {
                return false;
            }

            if (item is SaikKeyItemViewModel)
            {
                SaikKeyItemViewModel person = (SaikKeyItemViewModel)item;
                //search by persons by name
                if (!string.IsNullOrEmpty(this.FindName))
                {
                    // While a name filter is active, keys with an empty name are always hidden.
                    if (string.IsNullOrEmpty(person.Name) || person.Name.IndexOf(this.FindName, StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        return false;
                    }
                }

                // The key's KeyType is compared with the long id taken from the SaikKeyType enum.
                if (this.SelectedType != -1 && person.SaikKeyItem.KeyType != this.SelectedType)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// whenever the server answers
        /// </summary>
        public override void OnCommandEnd()
        {
            // The controls are first enabled unconditionally, and then disabled again below if the
            // user lacks the assign permission. ProgressBarVisibility gets back the value it had
            // before ReloadKeys cleared it.
            this.KeysEnabled = true;
            this.ButtonSaveEnabled = true;
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.ProgressBarVisibility = true;
            });

            this.OnPropertyChanged("CanAssignEmployePermissions");
            // A change notification is raised first, so the check and the UI both read the current
            // permission value.
            if (!this.CanAssignEmployePermissions)
            {
                this.KeysEnabled = false;
                this.ButtonSaveEnabled = false;
            }
        }
        /// <summary>
        /// refresh the keys list by asking for it again
        /// </summary>
        /// <param name="obj"></param>
        private void ReloadKeys(object obj)
        {
            try
            {
                // The controls are disabled and refresh is re-evaluated before the request is
                // sent, so the user cannot start a second request meanwhile.
                this.KeysEnabled = false;
                this.RefreshKeysCommand.RaiseCanExecuteChanged();
                MessageTransfer msg = MessagesSender.Instance.SetRefreshSaikKeyPermissions(this.ServerId);
                // ProgressBarVisibility changes only after the request message was built. If
                // MessagesSender throws, the catch sets it back to true.
                this.ProgressBarVisibility = false;
                this.HandleCommand(msg);
            }
            catch (Exception ex)
            {
                this.KeysEnabled = true;
                this.ProgressBarVisibility = true;
                this.RefreshKeysCommand.RaiseCanExecuteChanged();
                this.ShowError(dictionary.Instance["Unknown error"]);
                LogsTools.AddErrorToFileWithInnerExceptions("SaikKeyListViewModel ReloadCards: ", ex);
            }

            this.OnPropertyChanged("CanManageEmployees");
            this.OnPropertyChanged("CanAssignEmployePermissions");
        }

        //it is used to disable any action when a model is communicating with the server
        public bool KeysEnabled
        {
            get { return _keysEnabled; }
            set
            {
                this.SetProperty(ref _keysEnabled, value, "KeysEnabled");
            }
        }
        //CancelCommand implementation
        private void Cancel(object obj)
        {
        }

        private bool CanCancel(object obj)
        {
            return true;
        }
        /// <summary>
        /// Saving needs a server that is not read-only and CanAssignEmployePermissions. In
        /// read-only mode the message appears once.
        /// </summary>
        private bool CanSave(object obj)
        {
            // Unlike CanRefresh, this check does not need a ServerId or the absence of validation
            // errors. It only needs a server that is not read-only and the assign permission.
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                if (!this.readOnlyMessageShown)
                {
                    this.readOnlyMessageShown = true;
                    ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
                }
                return false;
            }

            if (!this.CanAssignEmployePermissions)
            {
                return false;
            }
            return true;
        }



        public bool ButtonSaveEnabled
        {
            get { return buttonSavEnabled; }
            set
            {
                this.SetProperty(ref buttonSavEnabled, value, "ButtonSaveEnabled");
            }
        }

        //used for saving any of the modified keys
        private void Save(object obj)
        {
            try
            {
                this.KeysEnabled = false;
                this.ButtonSaveEnabled = false;
                this.RefreshKeysCommand.RaiseCanExecuteChanged();
                //get the modified objects (check SaikKeyItemTransfer and SaikKeyItemViewModel for logic)
                List<SaikKeyItemTransfer> modifiedKeys = new List<SaikKeyItemTransfer>();
                if (this.oldKeys != null)
                {
                    // A key with a non-zero Id is collected when CompareTo with its oldKeys entry
                    // of the same Id returns 1. A key with Id 0 is treated as new and is always
                    // collected.
                    foreach (SaikKeyItemViewModel sp in this.Keys)
                    {
                        //find one by one the keys with changes
                        if (sp.SaikKeyItem.Id != 0 && sp.SaikKeyItem.CompareTo(this.oldKeys.Find(x => x.Id == sp.SaikKeyItem.Id)) == 1)
                        {
                            modifiedKeys.Add(sp.SaikKeyItem);
                        }

                        if (sp.SaikKeyItem.Id == 0)
                        {
                            modifiedKeys.Add(sp.SaikKeyItem);
                        }

                    }
                }


                if (modifiedKeys.Count > 0)
                {
                    //send the modified objects to server by order
                    string message = MessagesSender.Instance.SaveModifiedSaikKeyPermissions(modifiedKeys);
                    // The save call returns a text message, and any non-empty message is shown as
                    // an error. The reload below runs either way.
                    if (!string.IsNullOrEmpty(message))
                    {
                        this.ShowError(message);
                    }
                }

                // The list is reloaded even when nothing was saved, so it always shows the
                // server's current state.
                this.ReloadKeys(null);

                //enable elements if no data was saved
                //else OnCommandEnd will enable widgets
                if (modifiedKeys.Count == 0)
                {
                    //enabled but ButtonSaveEnabled is false
                    this.KeysEnabled = true;
                }
                else
                {
                    //will be reset by Reload
                    this.SelectedElement = null;
                }

                // With no changes KeysEnabled becomes true again but ButtonSaveEnabled stays false
                // until OnCommandEnd. With changes, the null SelectedElement makes FillKeys
                // capture KeyId 0, so nothing is selected after the reload.
                this.RefreshKeysCommand.RaiseCanExecuteChanged();

            }
            catch (Exception ex)
            {
                this.KeysEnabled = true;
                this.ProgressBarVisibility = true;
                this.ButtonSaveEnabled = true;
                this.RefreshKeysCommand.RaiseCanExecuteChanged();
                this.ShowError(dictionary.Instance["Unknown error"]);
                LogsTools.AddErrorToFileWithInnerExceptions("SaikKeyListViewModel Save: ", ex);
            }

            this.OnPropertyChanged("CanManageEmployees");
            this.OnPropertyChanged("CanAssignEmployePermissions");
        }
    }
}
