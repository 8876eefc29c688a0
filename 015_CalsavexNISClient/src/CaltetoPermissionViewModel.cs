/*
 * Loads the personnel list of one Calteto from the server, shows each record through its own
 * CaltetoPersonViewModel, and lets the user add, remove, edit and save those records. The records
 * as loaded are kept in _oldPersons as a baseline, and persons removed from the screen are kept in
 * _removedPersons so that SavePersons can send their deletion. Each row's PropertyChanged is
 * routed to SPViewModelOnPropChanged, which can trigger a reload, an immediate save, or a change
 * in whether saving is allowed. Refresh sends a server command, polls its state on a background
 * task, and reloads on the UI thread once it completes. While the Calteto is offline, adding,
 * removing, refreshing and saving are all disabled.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Permissions.CaltetoPermission;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Threading;
using Calsavex.NIS.Common.Comunication;
using Translation;
using System.Reflection.Emit;

namespace Calsavex.NIS.Client
{
    class CaltetoPermissionViewModel : SimpleViewModelWithValidation
    {
        /// <summary>
        /// Backing field for BlockSelectedPerson. It follows the HasError value of whichever row
        /// last reported a HasError change.
        /// </summary>
        private bool _blockSelectedPerson;
        /// <summary>
        /// Makes sure the read-only warning in CanSave is shown at most once for each instance of
        /// this view model.
        /// </summary>
        private bool readOnlyMessageShown;
        private CaltetoPersonViewModel _selectedPerson;
        /// <summary>
        /// The records as loaded from the server. Rows are built from Cloner.CloneObject results,
        /// not from these instances, and SavePersons matches rows to this list by Id.
        /// </summary>
        private List<CaltetoPerson> _oldPersons;
        /// <summary>
        /// Existing records the user removed. They are no longer in OCaltetoPersons, so this list
        /// is the only place that still holds them until the next save or reload.
        /// </summary>
        private List<CaltetoPerson> _removedPersons = new List<CaltetoPerson>();
        /// <summary>
        /// Only assigned in the constructor, so the command guards use the connection state from
        /// the moment the view model was opened.
        /// </summary>
        private bool _caltetoOffline = false;


        public CaltetoPermissionViewModel(Common.Calteto calteto)
        {
            Calteto = calteto;
            OCaltetoPersons = new ObservableCollection<CaltetoPersonViewModel>();

            _oldPersons = MessagesSender.Instance.GetCaltetoPersonel(calteto.Id);
            // The connection and configuration state come from the object that GetAppObject
            // returns by id, not from the calteto that was passed in.
            var newCalteto = MessagesSender.Instance.GetAppObject(calteto.Id) as Common.Calteto;
            _caltetoOffline = !newCalteto.IsConnected;

            if (_oldPersons.Count > 0)
            {
                foreach (var person in _oldPersons)
                {

                    // Each row gets a clone of the loaded record together with the offline flag.
                    var spvm = new CaltetoPersonViewModel(Cloner.CloneObject<CaltetoPerson>(person), _caltetoOffline);
                    spvm.PropertyChanged += SPViewModelOnPropChanged;
                    OCaltetoPersons.Add(spvm);
                }
            }

            AddCommand = new RelayCommand(AddPerson, CanAddPerson);
            RemoveCommand = new RelayCommand(RemovePerson, CanRemovePerson);
            SaveCommand = new RelayCommand(SavePersons, CanSave);
            RefreshCommand = new RelayCommand(RefreshPersons, CanRefreshPersons);
            // The outdated-configuration warning appears only when the Calteto is connected;
            // offline units never show it.
            if (!_caltetoOffline && !(newCalteto.IsConfigActual))
            {
                MessageWindow.Show(Translation.dictionary.Instance["OutdatedConfiguration"] + ".\n" + Translation.dictionary.Instance["Update recommended"]+".", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // CanRefreshPersons depends on _caltetoOffline, which was only set above, so bound
            // controls are told to re-query it.
            RefreshCommand.RaiseCanExecuteChanged();
        }



        public Common.Calteto Calteto { get; private set; }
        public ObservableCollection<CaltetoPersonViewModel> OCaltetoPersons { get; private set; }

        public CaltetoPersonViewModel SelectedPerson
        {
            get => _selectedPerson;
            set
            {
                // CanRemovePerson depends on the selection, so both IsSelected and the Remove
                // command are refreshed after every change of selection.
                SetProperty(ref _selectedPerson, value);
                OnPropertyChanged("IsSelected");
                RemoveCommand.RaiseCanExecuteChanged();
            }
        }
        public bool IsSelected => SelectedPerson != null;

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand RefreshCommand { get; private set; }


        private bool CanAddPerson(object parameter)
        {
            return !_caltetoOffline;
        }

        private void AddPerson(object parameter)
        {

            // A new person is valid for the current day only. For example, created on 5 March, it
            // runs from 5 March 00:00:00 to 5 March 23:59:00.
            var person = new CaltetoPerson()
            {
                CaltetoId = Calteto.Id,
                Changed = PersonModified.New,
                UserActivation = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0),
                UserExpiration = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 00)
            };
            var spvm = new CaltetoPersonViewModel(person, _caltetoOffline);
            spvm.PropertyChanged += SPViewModelOnPropChanged;

            OCaltetoPersons.Add(spvm);

            // The new row is selected and saving is enabled right away, even before any field has
            // been edited.
            SelectedPerson = spvm;
            SaveButtonEnabled = true;
            SaveCommand.RaiseCanExecuteChanged();
        }

        private bool CanRemovePerson(object parameter) => IsSelected && !_caltetoOffline;
        private void RemovePerson(object parameter)
        {
            // A record that already exists on the server is marked Deleted and kept for the next
            // save. A record still marked New is simply dropped from the list, because nothing
            // about it has been sent.
            if (SelectedPerson.Person.Changed != PersonModified.New)
            {
                SelectedPerson.Person.Changed = PersonModified.Deleted;
                _removedPersons.Add(SelectedPerson.Person);

                SelectedPerson.PropertyChanged -= SPViewModelOnPropChanged;
            }
            OCaltetoPersons.Remove(SelectedPerson);
            
            SaveButtonEnabled = true;
            SaveCommand.RaiseCanExecuteChanged();
        }

        private bool CanSave(object parameter)
        {
            // When the server is in read-only mode, saving is disabled whatever the other state,
            // and the message is shown once.
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                if (!readOnlyMessageShown)
                {
                    readOnlyMessageShown = true;
                    ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
                }
                return false;
            }

            return SaveButtonEnabled && !_caltetoOffline;
        }

        private void SavePersons(object parameter)
        {

            var toSave = new List<CaltetoPerson>();
            foreach (var sp in OCaltetoPersons)
            {
                // A CompareTo result of 1 against the loaded record with the same Id marks the row
                // Modified. Every row whose state is not NoChange (for example New or Modified) is
                // then sent.
                if (sp.Person.CompareTo(_oldPersons.Find(x => x.Id == sp.Person.Id)) == 1) //person changed
                {
                    sp.Person.Changed = PersonModified.Modified;

                }
                if (sp.Person.Changed != PersonModified.NoChange)
                {
                    toSave.Add(sp.Person);
                }
            }

            // Removed persons are no longer in OCaltetoPersons, so they are appended separately.
            toSave.AddRange(_removedPersons);
            if (toSave.Count > 0)
            {
                // A null or empty result means success and triggers a full reload. Any other text
                // is shown as an error, and the local edits and removed persons stay in place.
                var result = MessagesSender.Instance.SaveModifiedCaltetoPersons(toSave);
                if (String.IsNullOrEmpty(result))
                {
                    ReloadCaltetoPermissions();
                }
                else
                {
                    MessageWindow.Show("CALTETO " + result, dictionary.Instance["Error"], MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Plain property with no change notification; after setting it, the code calls
        /// SaveCommand.RaiseCanExecuteChanged itself.
        /// </summary>
        public bool SaveButtonEnabled { get; set; }

        private void ReloadCaltetoPermissions()
        {
            // Remembers the selected record's Id, with 0 meaning nothing was selected, so the
            // selection can be restored after the list is rebuilt.
            long selectedID = SelectedPerson?.Person.Id??0;

            foreach (var spvm in OCaltetoPersons)
            {
                // Handlers are detached before Clear so that the discarded row view models no
                // longer call back into this view model.
                spvm.PropertyChanged -= SPViewModelOnPropChanged;
            }

            OCaltetoPersons.Clear();
            _removedPersons.Clear();

            _oldPersons = MessagesSender.Instance.GetCaltetoPersonel(Calteto.Id);
            if (_oldPersons.Count > 0)
            {
                foreach (var person in _oldPersons)
                {

                    var spvm = new CaltetoPersonViewModel(Cloner.CloneObject<CaltetoPerson>(person), _caltetoOffline);
                    spvm.PropertyChanged += SPViewModelOnPropChanged;

                    OCaltetoPersons.Add(spvm);
                }
            }
            // The selection is restored by Id. If that record no longer exists, FirstOrDefault
            // returns null and the selection is cleared.
            if (selectedID != 0)
                SelectedPerson = OCaltetoPersons.Where(x=>x.Person.Id == selectedID).FirstOrDefault();

            // After a reload the list matches the server again, so saving is disabled until the
            // next edit.
            SaveButtonEnabled = false;
            SaveCommand.RaiseCanExecuteChanged();
        }


        private void SPViewModelOnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != null && sender is CaltetoPersonViewModel)
            {
                if (e.PropertyName == "ToReload")
                {
                    // Dispatcher.Invoke makes the reload run on the UI thread, which owns the
                    // bound collection, whichever thread raised the event.
                    Application.Current.Dispatcher.Invoke(new Action(() => 
                        { 
                            ReloadCaltetoPermissions(); 
                        }));
                }
                else if (e.PropertyName == "IsBanned")
                {
                    // Changing a ban state saves all pending changes at once through SavePersons,
                    // not only the ban on this row.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SavePersons(null);
                    }));
                }

                if (e.PropertyName == "ButtonsEnabled")
                {
                    SaveButtonEnabled = true;
                    SaveCommand.RaiseCanExecuteChanged();
                }
                else if (e.PropertyName == "HasError")
                {
                    // An error on the row that raised the event blocks selection and disables
                    // saving, and clearing the error enables both again. The command is re-queried
                    // only when SaveButtonEnabled actually changed.
                    var old = SaveButtonEnabled;
                    BlockSelectedPerson = ((CaltetoPersonViewModel)sender).HasError;
                    SaveButtonEnabled = !((CaltetoPersonViewModel)sender).HasError;
                    if (SaveButtonEnabled != old) SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool BlockSelectedPerson
        {
            get => _blockSelectedPerson;
            set
            {
                SetProperty(ref _blockSelectedPerson, value);
            }
        }

        private bool CanRefreshPersons(object obj) => !_caltetoOffline;
        private void RefreshPersons(object obj)
        {
            MessageTransfer msgTransfer = MessagesSender.Instance.SetRefreshCaltetoPersonel(Calteto.Id);
            HandleCommand(msgTransfer);

        }


        private void HandleCommand(MessageTransfer msgTransfer)
        {
            if (msgTransfer != null)
            {
                // Only a commandWaiting reply starts polling. Any other reply, or null, ends the
                // refresh silently, and the cursor is left unchanged.
                if (msgTransfer.commandResult == CommandResult.commandWaiting)
                {
                    var commandId = msgTransfer.id;
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Polling runs on a thread-pool task so the UI stays responsive, and the wait
                    // cursor stays until AskStateOfCommand resets it.
                    Task.Factory.StartNew(() => AskStateOfCommand(commandId));
                }
            }
        }



        private void AskStateOfCommand(int id)
        {
            bool isComplete = false;

            // Asks again every 500 ms while the command is waiting or in progress. Any other state
            // ends the loop after the single matching action below.
            while (!isComplete)
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.AskCommandState(id);
                if (msgTransfer != null && msgTransfer != null && msgTransfer.id == id)
                {
                    if (msgTransfer.commandResult == CommandResult.commandInProgress || msgTransfer.commandResult == CommandResult.commandWaiting)
                    {
                        Thread.Sleep(500);
                    }
                    else
                    {
                        if (msgTransfer.commandResult == CommandResult.commandCompeted && msgTransfer.commandType == CommandType.getRefreshCaltetoPersonel)
                        {
                            // A completed refresh that returns a long leads to a reload. Any other
                            // result is treated as error text and shown to the user.
                            if (msgTransfer.result is long)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        ReloadCaltetoPermissions();
                                    }));
                            }
                            else
                            {
                                string message = msgTransfer.result as string;
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        MessageWindow.Show("CALTETO " + message, dictionary.Instance["Error"], MessageBoxButton.OK, MessageBoxImage.Error);
                                    }));
                            }
                        }
                        else if (msgTransfer.commandResult == CommandResult.commandFailed)
                        {
                            string message = msgTransfer.result as string;
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    MessageWindow.Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
                                }));
                        }

                        isComplete = true;
                    }

                }
                else
                {
                    // A null reply, or a reply for another command id, is reported as a
                    // communication error and stops the polling.
                    isComplete = true;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageWindow.Show(dictionary.Instance["Communication error"], MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                }

            }
            // Reached on every exit from the loop, so the wait cursor set in HandleCommand is
            // cleared on the UI thread whatever the outcome.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Mouse.OverrideCursor = null;
                }));

        }
    }
}
