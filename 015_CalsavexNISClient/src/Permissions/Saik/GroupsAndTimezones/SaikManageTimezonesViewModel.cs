/*
 * Edits the timezone list of one server inside a dialog and sends only what differs from the last
 * list the server returned. Refresh and Save send a request through MessagesSender and
 * HandleCommand. OnCommandResult receives replies of type SaikGetTimezones or SaikSaveTimezones
 * and rebuilds the list on the UI dispatcher with FillTimezones; a successful save reply also
 * closes the window with true. Add appends entries marked IsNew. Remove marks existing entries
 * IsRemoved and keeps them in _removedGroups until the next fill. SaveEnabled, TimezonesEnabled
 * and ProgressBarVisibility are switched off while a request is pending and restored by
 * OnCommandEnd or by the catch blocks.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Saik;
using Translation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
    /// <summary>
    /// View model for timezone management dialog
    /// </summary>
    class SaikManageTimezonesViewModel : SaikManageTimezonesViewModelBase
    {
        #region fields
        /// <summary>
        /// Backing field of SelectedElement; assign through the property so that Load runs and the
        /// error guard applies. CanRemove reads this field directly.
        /// </summary>
        SaikTimezoneViewModel selected;
        bool _saveEnabled;
        /// <summary>
        /// Shared by CanSave and CanRefresh, so the read-only message is shown at most once for the
        /// lifetime of this view model, whichever check triggers it first.
        /// </summary>
        bool readOnlyMessageShown;
        bool _timezonesEnabled;
        bool _progressBarVisibility;
        #endregion

        #region  delegates
        /// <summary>
        /// Invoked at the start of every catch block, before the error is logged and shown.
        /// </summary>
        internal Action ErrorWindow { get; set; }
        /// <summary>
        /// Receives true after a successful save reply carrying a list, and false when a get or
        /// save reply is Ok but carries no list.
        /// </summary>
        internal Action<bool> CloseWindow { get; set; }

        #endregion

        #region Icommands
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand RefreshCommand { get; private set; }
        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }

        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="n"></param>
        public SaikManageTimezonesViewModel(INavigator n, long id, string name) : base(n, id, name)
        {
            // Each command pairs an action with its can-execute predicate; the UI re-queries a
            // predicate only when RaiseCanExecuteChanged is called on that command, which is why
            // the methods below call it after changing state.
            SaveCommand = new RelayCommand(Save, CanSave);
            RefreshCommand = new RelayCommand(Refresh, CanRefresh);
            AddCommand = new RelayCommand(Add, CanAdd);
            RemoveCommand = new RelayCommand(Remove, CanRemove);
            // The same handler is also attached to each child view model. Any property change
            // here, such as SaveEnabled or TimezonesEnabled, therefore re-evaluates Add and
            // Remove.
            this.PropertyChanged += OnPropChanged;
            // Created in the constructor because Remove appends to it and FillTimezones clears it.
            _removedGroups = new List<SaikTimeZone>();

            AddCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
            RefreshCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region can metodss
        /// <summary>
        /// The read-only check comes first, so Save stays disabled in read-only mode even when
        /// SaveEnabled is true.
        /// </summary>
        private bool CanSave(object obj)
        {
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                if (!readOnlyMessageShown)
                {
                    readOnlyMessageShown = true;
                    ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
                }
                return false;
            }

            return SaveEnabled;
        }
        #endregion

        #region methods

        private void Remove(object obj)
        {

            try
            {

                // A new entry never reached the server, so it is simply dropped. An existing entry
                // is marked IsRemoved and kept in _removedGroups so that Save can send the
                // deletion. Only its PropertyChanged subscription is detached here.
                if (SelectedElement.TimeZone.Changed != SaikPersonModified.IsNew)
                {
                    SelectedElement.TimeZone.Changed = SaikPersonModified.IsRemoved;
                    _removedGroups.Add(SelectedElement.TimeZone);
                    SelectedElement.PropertyChanged -= OnPropChanged;
                }

                // Clearing the search text refreshes TimezonesCollection, so the whole list is
                // visible again after the removal.
                if (IsSearching)
                {
                    FindTimezone = "";
                }

                SaveEnabled = true;
                Timezones.Remove(SelectedElement);

                SaveCommand.RaiseCanExecuteChanged();
                // The selection is cleared here only when the list becomes empty.
                if (Timezones.Count == 0)
                {
                    SelectedElement = null;
                }
            }
            catch (Exception ex)
            {

                ErrorWindow?.Invoke();

                RefreshCommand.RaiseCanExecuteChanged();
                AddCommand?.RaiseCanExecuteChanged();
                RemoveCommand?.RaiseCanExecuteChanged();
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikManageTimezonesViewModel remove " , ex);
                ShowError(Translation.dictionary.Instance["Unknown error"]);
            }

        }
        /// <summary>
        /// Can remove command
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanRemove(object obj)
        {
            // System timezones can never be removed, even when selected.
            return SelectedElement != null && !selected.IsSystemTimezone;
        }


        #endregion methods
        #region helper methods
        /// <summary>
        /// Fires when some child changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof yields "Name", and the sender is not checked. A Name change raised by any
            // subscribed child therefore re-validates the currently selected entry.
            if (SelectedElement != null && e.PropertyName == nameof(SelectedElement.Name))
            {
                SelectedElement.Validate(nameof(SelectedElement.Name));
            }

            AddCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region methods

        private void Add(object obj)
        {
            try
            {
                if (IsSearching)
                {
                    FindTimezone = "";
                }

                // An id of 0 together with IsNew makes Save include this entry, because its mark
                // is not NotModified.
                SaikTimeZone st = new SaikTimeZone();
                st.TimezoneId = 0;
                st.Changed = SaikPersonModified.IsNew;
                // The child shares this view model's Timezones and OSaikPersons collections
                // instead of receiving copies.
                SaikTimezoneViewModel sp = new SaikTimezoneViewModel(this.Navigator, st, ServerId, ServerName);
                // Subscribing to ErrorsChanged lets validation errors in the new entry switch
                // SaveEnabled off through OnErrorsChanged.
                sp.ErrorsChanged += OnErrorsChanged;
                sp.PropertyChanged += OnPropChanged;
                sp.OSaikPersons = OSaikPersons;
                sp.Timezones = Timezones;
                SaveEnabled = true;
                Timezones.Add(sp);
                // Selecting the new entry loads it. CanAdd already rules out errors, so the
                // setter's error guard does not block this selection.
                SelectedElement = sp;
            }
            catch (Exception ex)
            {

                ErrorWindow?.Invoke();
                RefreshCommand.RaiseCanExecuteChanged();
                AddCommand?.RaiseCanExecuteChanged();
                RemoveCommand?.RaiseCanExecuteChanged();
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikManageTimezonesViewModel add ", ex);
                ShowError(Translation.dictionary.Instance["Unknown error"]);
            }

        }

        /// <summary>
        /// The net result is true only when TimezonesEnabled is true and there is no error in any
        /// child.
        /// </summary>
        private bool CanAdd(object obj)
        {
            if (HasAnyError && !TimezonesEnabled)
            {
                return false;
            }
            if (!TimezonesEnabled)
            {
                return false;
            }

            return !HasAnyError;
        }

        /// <summary>
        /// True only when the server is not read-only, ServerId is not 0 and there is no error. In
        /// read-only mode the read-only message is shown once.
        /// </summary>
        private bool CanRefresh(object obj)
        {
            bool retVal = false;

            if (ClientMethods.CheckServerReadOnlyMode())
            {
                if (!readOnlyMessageShown)
                {
                    readOnlyMessageShown = true;
                    ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
                }
                return false;
            }

            if (ServerId != 0)
            {
                retVal = true;
            }
            if (HasAnyError)
            {
                return false;
            }

            return retVal && !HasAnyError;
        }

        /// <summary>
        /// Progress bar visibility
        /// </summary>
        public bool ProgressBarVisibility
        {
            // The value is false while a request is pending and true when idle: Save and Refresh
            // set it to false, and OnCommandEnd and the catch blocks set it back to true.
            get { return _progressBarVisibility; }
            set { this.SetProperty(ref _progressBarVisibility, value); }
        }

        /// <summary>
        /// Reload timezones
        /// </summary>
        private void Refresh(object obj)
        {

            try
            {
                // Editing and saving are disabled and the selection is dropped before the request.
                // As a result, FillTimezones finds no selected id to restore after a refresh.
                SaveEnabled = false;
                TimezonesEnabled = false;
                SelectedElement = null;

                RefreshCommand.RaiseCanExecuteChanged();

                // The reply is processed by OnCommandResult, which turns a timezone list into a
                // rebuilt collection.
                var msgPermision = MessagesSender.Instance.SetSaikRefreshTimezones(this.ServerId);
                ProgressBarVisibility = false;
                HandleCommand(msgPermision);
                
            }
            catch (Exception ex)
            {

                // On failure, the idle state is restored so that the dialog is usable again.
                SaveEnabled = true;
                SelectedElement = null;
                TimezonesEnabled = true;
                ProgressBarVisibility = true;
                RefreshCommand.RaiseCanExecuteChanged();
                AddCommand?.RaiseCanExecuteChanged();
                RemoveCommand?.RaiseCanExecuteChanged();
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikManagetimezones Reload: ", ex);

                ErrorWindow?.Invoke();

            }
            // Tells bindings to re-read these two base-class permissions, which the calling code
            // uses to gate saving.
            this.OnPropertyChanged(nameof(this.CanManageEmployees));
            this.OnPropertyChanged(nameof(this.CanAssignEmployePermissions));
        }
        #endregion

        #region properties

        /// <summary>
        /// Selected timezone
        /// </summary>
        public SaikTimezoneViewModel SelectedElement
        {
            get { return selected; }
            set
            {
                // The selection cannot change while HasAnyError is true, which includes errors in
                // the current selection, so the user cannot leave an invalid entry. Load runs only
                // when the value actually changed and is not null.
                if (!HasAnyError && this.SetProperty(ref selected, value) && value != null)
                {
                    value.Load();
                }
            }
        }

        /// <summary>
        /// true if there is errors in any child
        /// </summary>
        public override bool HasAnyError
        {
            get
            {
                // Errors count from the base check or from the selected child. Errors in
                // unselected children are not included here.
                return base.HasAnyError || (SelectedElement != null && SelectedElement.HasErrors);
            }
        }

        /// <summary>
        /// Errors changed in one of childs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {

            // For example, an invalid name in a child raises ErrorsChanged, HasAnyError becomes
            // true, and Save is disabled until the error is cleared.
            SaveEnabled = !HasAnyError;
            SaveCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// Command has ended 
        /// </summary>
        public override void OnCommandEnd()
        {
            // Editing is re-enabled first and then switched off again when the user lacks the
            // employee-management permission.
            SaveEnabled = true;
            TimezonesEnabled = true;
            // The progress state is set on the UI thread through the dispatcher, like the other UI
            // updates made from OnCommandResult.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProgressBarVisibility = true;
            });
            this.OnPropertyChanged(nameof(this.CanManageEmployees));
            this.OnPropertyChanged(nameof(this.CanAssignEmployePermissions));
            if (!CanManageEmployees)
            {
                SaveEnabled = false;
                TimezonesEnabled = false;
            }
        }

        /// <summary>
        /// Command has got result
        /// </summary>
        /// <param name="msgTransfer"></param>
        public override void OnCommandResult(MessageTransfer msgTransfer)
        {           
            if (msgTransfer != null)
            {
                // An Ok reply with a list rebuilds the collection. An Ok reply with any other
                // payload is treated as an error text and closes the window with false.
                if (msgTransfer.commandResult == CommandResult.Ok)
                {
                    if ((msgTransfer.commandType == CommandType.SaikGetTimezones) ||
                        (msgTransfer.commandType == CommandType.SaikSaveTimezones))
                    {
                        if (msgTransfer.result is List<SaikTimeZone>)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The bound collection is changed on the UI thread.
                                // Dispatcher.Invoke waits for this to finish before OnCommandEnd
                                // runs.
                                FillTimezones(msgTransfer.result as List<SaikTimeZone>);
                                if (msgTransfer.commandType == CommandType.SaikSaveTimezones)
                                { 
                                    CloseWindow?.Invoke(true);
                                }
                            });
                        }
                        else
                        {
                            string message = msgTransfer.result as string;

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ShowError("Saik " + message);

                                if ((msgTransfer.commandType == CommandType.SaikGetTimezones) ||
                                    (msgTransfer.commandType == CommandType.SaikSaveTimezones))
                                {
                                    CloseWindow?.Invoke(false);
                                }
                            });
                        }
                    }
                }
                // An Error reply only shows its text; the list is left as it is.
                if (msgTransfer.commandResult == CommandResult.Error)
                {
                    string message = msgTransfer.result as string;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowError("Saik " + message);
                    });
                }

                OnCommandEnd();
                StopAskingForCommand();

            }
            else
            {
                StopAskingForCommand();
            
                OnCommandEnd();
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Communication error"], MessageBoxButton.OK, MessageBoxImage.Error);
                }));
            }
            // Trace after a successful load: FillTimezones sets SaveEnabled to false, OnCommandEnd
            // sets it to true, and this line leaves it equal to CanManageEmployees.
            SaveEnabled = CanManageEmployees;
        }

        /// <summary>
        /// Show/hide save button
        /// </summary>
        public bool SaveEnabled
        {
            get { return _saveEnabled; }
            set { this.SetProperty(ref _saveEnabled, value); }
        }

        /// <summary>
        /// Enable/disable controls
        /// </summary>
        public bool TimezonesEnabled
        {
            get { return _timezonesEnabled; }
            set { this.SetProperty(ref _timezonesEnabled, value); }
        }


        /// <summary>
        /// Default view over Timezones; FillTimezones assigns it and attaches GroupsFilter.
        /// </summary>
        ICollectionView timezonesCollection;

        public ICollectionView TimezonesCollection
        {
            get
            {
                return timezonesCollection;
            }

            private set
            {
                this.SetProperty(ref timezonesCollection, value);
            }
        }


        //iksiukas
        public bool IsSearching
        {
            get
            {
                // True for any non-empty search text.
                return !string.IsNullOrEmpty(FindTimezone);
            }
        }
        //iksiukas
        private string _findtime = "";
        public string FindTimezone
        {
            get
            {
                return _findtime;
            }

            set
            {
                // Only a real change of the text re-runs GroupsFilter over the view.
                if (this.SetProperty(ref _findtime, value))
                {
                    TimezonesCollection.Refresh();
                }
            }
        }


        /// <summary>
        /// Holds timezones removed since the last fill. Save appends them to the outgoing list, and
        /// FillTimezones clears them.
        /// </summary>
        List<SaikTimeZone> _removedGroups;
        /// <summary>
        /// Fills timezone collection
        /// </summary>
        /// <param name="SaikTimeZones"></param>
        private void FillTimezones(List<SaikTimeZone> SaikTimeZones)
        {
            try
            {
                if (IsSearching)
                {
                    FindTimezone = "";
                }

                // The id is remembered so the same timezone can be reselected after rebuilding; 0
                // means nothing to restore. New entries also have id 0, so a new selection is
                // never restored.
                long selectedID = SelectedElement != null ? SelectedElement.TimeZone.TimezoneId : 0;

                // Handlers are detached from the old children so that discarded entries no longer
                // update this view model.
                foreach (SaikTimezoneViewModel pm in Timezones)
                {
                    pm.PropertyChanged -= OnPropChanged;
                    pm.ErrorsChanged -= this.OnErrorsChanged;


                }

                Timezones.Clear();
                _removedGroups.Clear();

                // The server list becomes the baseline that Save compares against. Each child gets
                // a clone, so edits do not alter this baseline.
                oldTimezonesFromServer = SaikTimeZones;

                if (SaikTimeZones != null && SaikTimeZones.Count > 0)
                {
                    foreach (SaikTimeZone pm in SaikTimeZones)
                    {
                        SaikTimezoneViewModel pmvm = new SaikTimezoneViewModel(this.Navigator, Cloner.CloneObject(pm), ServerId, ServerName);
                        pmvm.oldTimezonesFromServer = oldTimezonesFromServer;
                        pmvm.Timezones = Timezones;
                        pmvm.OSaikPersons = OSaikPersons;
                        pmvm.PropertyChanged += OnPropChanged;
                        pmvm.ErrorsChanged += this.OnErrorsChanged;
                        pmvm.Load();
                        Timezones.Add(pmvm);
                    }
                }

                // FirstOrDefault yields null when the previously selected timezone is no longer in
                // the server list.
                if (selectedID != 0)
                {
                    SelectedElement = Timezones.Where(x=>x.TimeZone.TimezoneId == selectedID).FirstOrDefault();
                }
                

                // The filter must be set on the view every time it is assigned here, because the
                // view is obtained again on each fill.
                TimezonesCollection = CollectionViewSource.GetDefaultView(Timezones);
                TimezonesCollection.Filter = GroupsFilter; //iksiukas
                TimezonesEnabled = true;
                SaveEnabled = false;
                TimezonesEnabled = true;
                SaveCommand.RaiseCanExecuteChanged();
                AddCommand.RaiseCanExecuteChanged();
                RefreshCommand.RaiseCanExecuteChanged();



            }
            catch (Exception ex)
            {
                ErrorWindow?.Invoke();
                RefreshCommand.RaiseCanExecuteChanged();
                AddCommand?.RaiseCanExecuteChanged();
                RemoveCommand?.RaiseCanExecuteChanged();
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikManageTimezonesViewModel fill ", ex);
                ShowError(Translation.dictionary.Instance["Unknown error"]);
            }

            this.OnPropertyChanged(nameof(this.CanManageEmployees));
            this.OnPropertyChanged(nameof(this.CanAssignEmployePermissions));
        }



        /// <summary>
        /// Hides entries marked IsRemoved. While searching, it also hides entries whose name is
        /// empty or does not contain the search text, ignoring case; for example, "mon" matches
        /// "Monday shift".
        /// </summary>
        private bool GroupsFilter(object item)
        {
            if (!(item is SaikTimezoneViewModel)) { return false; }
            if (item is SaikTimezoneViewModel)
            {
                SaikTimezoneViewModel st = (SaikTimezoneViewModel)item;
                if (st.TimeZone.Changed == SaikPersonModified.IsRemoved) { return false; }
                if (!string.IsNullOrEmpty(FindTimezone))
                {
                    if (string.IsNullOrEmpty(st.Name) ||
                        st.Name.IndexOf(FindTimezone, System.StringComparison.OrdinalIgnoreCase) == -1
                        )
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Inner method to send data to server
        /// </summary>
        /// <param name="parameter"></param>
        private void Save(object parameter)
        {
            try
            {

                ProgressBarVisibility = false;
                TimezonesEnabled = false;
                SaveEnabled = false;
                RefreshCommand.RaiseCanExecuteChanged();
                AddCommand?.RaiseCanExecuteChanged();
                RemoveCommand?.RaiseCanExecuteChanged();
                List<SaikTimeZone> minimalTimezones = new List<SaikTimeZone>();

                //iksiukas nuo nuliu tikrinti viska nebera prasmes. bus lyginamas servinis su vietiniu setu ir bus persiunciamos tik pakeistos datos
                foreach (SaikTimezoneViewModel sp in this.Timezones)
                {
                    // Runs on each entry before the comparison below.
                    sp.PrepareDays();
                    // The baseline is looked up by id. A CompareTo result of 1 counts as a
                    // difference and marks the entry IsChanged.
                    if (sp.TimeZone.CompareTo(this.oldTimezonesFromServer.Find(x => x.TimezoneId == sp.TimeZone.TimezoneId))==1) {
                        sp.TimeZone.Changed = SaikPersonModified.IsChanged;
                    }
                    // Entries marked new or changed are sent; untouched entries are skipped.
                    if (sp.TimeZone.Changed != SaikPersonModified.NotModified)
                    { minimalTimezones.Add(sp.TimeZone); }
                }

                minimalTimezones.AddRange(this._removedGroups);

                // When there is nothing to send, the idle state is restored without contacting the
                // server.
                if (minimalTimezones.Count > 0)
                {
                    SaikPersonnelInfo pi = new SaikPersonnelInfo();

                    pi.Timezones = minimalTimezones;
                    pi.ServerId = ServerId;

                    ProgressBarVisibility = false;
                    MessageTransfer msg = MessagesSender.Instance.SaikSaveTimezones(pi);
                    HandleCommand(msg);

                }
                else
                {
                    ProgressBarVisibility = true;
                    SaveEnabled = true;
                    TimezonesEnabled = true;
                }

            }
            catch (System.Exception e)
            {
                ErrorWindow?.Invoke();
                SaveEnabled = true;
                TimezonesEnabled = true;
                ProgressBarVisibility = true;
                RefreshCommand.RaiseCanExecuteChanged();
                AddCommand?.RaiseCanExecuteChanged();
                RemoveCommand?.RaiseCanExecuteChanged();
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikManageTimezones Viewmodel save " , e);
                ShowError(Translation.dictionary.Instance["Unknown error"]);
            }
            // Bindings re-read the permission properties after every save attempt, whether it
            // succeeded or failed.
            this.OnPropertyChanged(nameof(this.CanManageEmployees));
            this.OnPropertyChanged(nameof(this.CanAssignEmployePermissions));



        }
        #endregion
    }
}
