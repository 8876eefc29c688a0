/*
 * Lists the users of one panel, identified by deviceId, sorted by number, and lets them be added,
 * edited, removed and reloaded; each change goes out as a command through MessagesSender.
 * HandleCommand locks the form and starts a background task that polls the command's state. When
 * the command completes, that task swaps People for the user list the panel returned and retakes
 * the copyOfPersonel snapshot. compreChanges measures unsaved edits against that snapshot, so
 * selecting another user, or starting an add, first prompts to save, discard or stay. The
 * partition and keypad grids come from app objects whose ParentId equals deviceId.
 */
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using static Calsavex.NIS.Client.Controls.ArrayByteListControl;
using static Calsavex.NIS.Client.Controls.DecAndHexCardFormatNumber;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Utilities.ExtensionMethods;
using Translation;
using System.Threading;
using Calsavex.NIS.Common.Comunication;
using System.Windows.Input;

namespace Calsavex.NIS.Client.Permissions
{
	public partial class NewIntegraPermissionControl : UserControlWithNotifyPropChanged
	{
		/// <summary>
		/// Taken from ClientSide.Instance.CurrentAppObjects in the constructor; fillPartition and
		/// fillKeyPad filter it by ParentId, and the several-integras dialog receives it unchanged.
		/// </summary>
		List<AppObject> appObjects;
		/// <summary>
		/// Kept only to pass to the AddUserToSeveralIntegras dialog.
		/// </summary>
		private IEnumerable<IntegraEthn> _integras;

		/// <summary>
		/// Builds the XAML tree only; used alone, it leaves People, deviceId and appObjects unset,
		/// so nothing is listed or filled.
		/// </summary>
		public NewIntegraPermissionControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// users is sorted in place, so the caller's list is reordered too. The snapshot is taken
		/// after the sort so it matches People's order, and both must be set before the list is
		/// shown.
		/// </summary>
		public NewIntegraPermissionControl(List<Personnel> users, long idOfDevice, IEnumerable<IntegraEthn> integras) : this()
		{
            // Same ascending-by-number comparison as the one applied to every list a completed
            // command returns.
            users.Sort(delegate (Personnel x, Personnel y)
            {
                return x.number.CompareTo(y.number);
            });

            // Baseline for compreChanges and revertChanges; it is retaken each time People is
            // replaced after a completed command.
            copyOfPersonel = Cloner.CloneObject(users);
            People = new ObservableCollection<Personnel>(users);

            // The list view's bindings resolve against this control, so assigning People through
            // its setter raises the change they observe.
            listViewPerson.DataContext = this;
			deviceId = idOfDevice;
			// Must be assigned before fillPartition and fillKeyPad, which read appObjects.
			appObjects = ClientSide.Instance.CurrentAppObjects;
            _integras = integras;

            fillPartition();
			fillKeyPad();

        }

        /// <summary>
        /// Starts empty, so with no snapshot compreChanges finds no original and reports every user
        /// as changed.
        /// </summary>
        List<Personnel> copyOfPersonel = new List<Personnel>();

        #region AddMode

        /// <summary>
        /// True from runAddMode until disableAddMode. While it is set, the selected user is
        /// unsaved: SaveOnCentral creates instead of edits, and removing or reverting only drops it
        /// locally.
        /// </summary>
        bool addMode;

        /// <summary>
        /// Computed, so it raises no change by itself; runAddMode, disableAddMode and
        /// listViewPerson_SelectionChanged raise it by name.
        /// </summary>
        public bool CanSaveToSeveralIntegras
        {
            get => addMode && listViewPerson.SelectedIndex != -1;
        }

        #endregion

        /// <summary>
        /// Reapplies the field layout and the range clamping whenever the handled selection
        /// changes.
        /// </summary>
        void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			displayAdditionalParametr();
		}

		/// <summary>
		/// The satelUserType index picks the fields: 2 or 3 show numberOfDays as days 1..255; 7
		/// shows it as minutes 1..109; 10 shows it as schedule 1..8 plus numberOfSchedule as days
		/// 0..254; any other index hides both. The null check skips calls made before both controls
		/// exist.
		/// </summary>
		private void displayAdditionalParametr()
		{		
			if (numberOfDays != null && numberOfSchedule != null)
			{
				int satelUsetType = satelUserType.cb.SelectedIndex;

				if (satelUsetType == 2 || satelUsetType == 3)
				{
					numberOfDays.Visibility = Visibility.Visible;
					numberOfDays.textBlock_Title.Content = Translation.dictionary.Instance["Days"];
					numberOfSchedule.Visibility = Visibility.Collapsed;

					numberOfDays.Max = 255;
					numberOfDays.Min = 1;
				}
				else if (satelUsetType == 7)
				{
					numberOfDays.Visibility = Visibility.Visible;
					numberOfDays.textBlock_Title.Content = Translation.dictionary.Instance["Minutes"];
					numberOfSchedule.Visibility = Visibility.Collapsed;
					numberOfDays.Max = 109;
					numberOfDays.Min = 1;
				}
				else if (satelUsetType == 10)
				{
					numberOfDays.Visibility = Visibility.Visible;
					numberOfDays.textBlock_Title.Content = Translation.dictionary.Instance["Schedule"];
					numberOfDays.Min = 1;
					numberOfDays.Max = 8;

					numberOfSchedule.Min = 0;
					numberOfSchedule.Max = 254;
					numberOfSchedule.textBlock_Title.Content = Translation.dictionary.Instance["Days"];
					numberOfSchedule.Visibility = Visibility.Visible;
				}
				else
				{
					numberOfDays.Visibility = Visibility.Collapsed;
					numberOfSchedule.Visibility = Visibility.Collapsed;
				}

                // Clamps the selected user into whatever range was last set, which for hidden
                // fields is the previous type's range. Example: switching to type 7 with time 200
                // sets time to 109.
                if (listViewPerson.SelectedItem is Personnel)
                {
                    Personnel per = listViewPerson.SelectedItem as Personnel;

                    if (per.time < numberOfDays.Min)
                    {
                        per.time = (byte)numberOfDays.Min;
                        // UpdateTarget re-reads the bound value so the box shows the clamped
                        // number rather than the old one.
                        numberOfDays.GetBindingExpression(NDoubleTextBox.ValueProperty)?.UpdateTarget();
                    }
                    else if(per.time > numberOfDays.Max) 
						{
                        per.time = (byte)numberOfDays.Max;
                        numberOfDays.GetBindingExpression(NDoubleTextBox.ValueProperty)?.UpdateTarget();
                    }

                    // temptime is only raised to numberOfSchedule.Min and is not clamped to Max
                    // here.
                    if (per.temptime < numberOfSchedule.Min)
                    {
                        per.temptime = (byte)numberOfSchedule.Min;
						numberOfSchedule.GetBindingExpression(NDoubleTextBox.ValueProperty)?.UpdateTarget();
					}
				}
				

                
			}
		}



		/// <summary>
		/// Partitions are numbered from 1 and laid out eight per row: PartitionNb 1 goes to row 0,
		/// column 0; PartitionNb 10 becomes index 9, row 1, column 1. Each cell carries the
		/// partition's adminHasAccessToPartition flag.
		/// </summary>
		void fillPartition()
		{
			IEnumerable<IntegraPartition> partitions =
                appObjects.Where(xx => xx is IntegraPartition && (xx as IntegraPartition).ParentId == deviceId)
                .Select(xx => xx as IntegraPartition);

            foreach (IntegraPartition p in partitions)
			{
				int temppartition = p.PartitionNb - 1;
				int rowPartition = temppartition / 8;
				int columnPartition = temppartition % 8;
				LPartition.ListControl.Items.Add(
					new ElementArrayByteListControl(p.Name, rowPartition, columnPartition, p.adminHasAccessToPartition)
				);

            }
		}

		/// <summary>
		/// Unlike partitions, DoorNb is used without subtracting 1, so DoorNb 9 lands at row 1,
		/// column 1. Every keypad cell gets true as its last argument.
		/// </summary>
		void fillKeyPad()
		{
			IEnumerable<IntegraDoor> doors =
				appObjects.Where(xx => xx is IntegraDoor && (xx as IntegraDoor).ParentId == deviceId)
				.Select(xx => xx as IntegraDoor);

			foreach (IntegraDoor km in doors)
			{
				int tempDoor = km.DoorNb;
				int rowDoor = tempDoor / 8;
				int columnDoor = tempDoor % 8;
				LKeyBoard.ListControl.Items.Add(
						new ElementArrayByteListControl(km.Name, rowDoor, columnDoor, true));
			}
		}

		/// <summary>
		/// The panel this control edits; it filters app objects, is stamped on new users and is
		/// sent with the refresh command.
		/// </summary>
		private long deviceId { get; set; }
		IList<Personnel> _People;
        /// <summary>
        /// Setting the same reference does nothing. The code replaces the whole collection rather
        /// than its items, and the raised change makes the list rebind.
        /// </summary>
        public IList<Personnel> People
        {
            get => _People;
            set
            {
                if (value == _People)
					return;

                _People = value;
                OnPropertyChanged("People");
            }
        }

        /// <summary>
        /// Accepts only 4 to 8 digits; other input is dropped without a message. The password is
        /// stored on the selected user and hides the grid that runAddMode shows; it reaches the
        /// panel only when that user is saved.
        /// </summary>
        private void buttonChangePass_Click(object sender, RoutedEventArgs e)
        {
            var msg = string.Empty;
            
            if (InputPasswordCentral.ShowInput(dictionary.Instance["Password"], ref msg))
            {
                if (string.IsNullOrWhiteSpace(msg) || msg.Length > 8 ||
                        msg.Length < 4 || !msg.IsDigitsOnly())
                    return;

                if (listViewPerson.SelectedItem != null && listViewPerson.SelectedItem is Personnel)
                {
                    (listViewPerson.SelectedItem as Personnel).setNewPassword(msg);
                    PasswordStatementGrid.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Clears the previous command's status and error texts and re-raises the computed
        /// property, since it depends on the selection.
        /// </summary>
        private void listViewPerson_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatusLabel.Content = "";
            AlertLabel.Content = "";
            OnPropertyChanged("CanSaveToSeveralIntegras");
        }

        /// <summary>
        /// Does nothing in add mode. Otherwise a visible card warning offers discard-and-add. A
        /// changed user offers Yes to save without entering add mode, No to revert and add, or
        /// Cancel to stay. No selection or no changes adds at once.
        /// </summary>
        private void addPerson_Click(object sender, RoutedEventArgs e)
        {
            if (!addMode)
            {
                 if (listViewPerson.SelectedItem != null && listViewPerson.SelectedItem is Personnel)
                 {
					Personnel currentPerson = listViewPerson.SelectedItem as Personnel;
                    if (UserCardNumberControl.cardStatementIsVisible())
                    {
                        MessageBoxResult result = MessageWindow.Show(dictionary.Instance["Would you like to cancel changes and skip to next element?"], MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            revertChanges(currentPerson);
                            runAddMode();
                        }
                    }
                    else
					{
                        if (compreChanges(currentPerson))
                        {
                            MessageBoxResult result = MessageWindow.Show(dictionary.Instance["Would you like to save changes on the panel?"], MessageBoxButton.YesNoCancel);
                            if (result == MessageBoxResult.Yes)
                            {
                                SaveOnCentral();
                            }
                            else if (result == MessageBoxResult.No)
                            {
                                revertChanges(currentPerson);
                                runAddMode();
                            }
                        }
                        else
                        {
                            runAddMode();
                        }
                    }  
                }
                 else
                 {
                    runAddMode();
                 }
             }
        }


        /// <summary>
        /// A new user gets a fresh id, the name "Person" plus that id, zeroed rule arrays of 8, 3
        /// and 4 bytes, number 0 and an empty card. addMode is set before the user is appended and
        /// selected, so code run by the selection already sees add mode.
        /// </summary>
        void runAddMode()
        {
            Personnel person = new Personnel();
            person.Id = Kernel.GetNewId();
            person.Name = "Person" + person.Id.ToString();
            person.UserLocks = new byte[8];
            person.UserRights = new byte[3];
            person.UserPartitions = new byte[4];
            // With number 0, compreChanges usually finds no snapshot entry for the new user and
            // treats it as changed, so leaving it prompts.
            person.number = 0;
            person.CardNumber = "";
            person.deviceId = deviceId;
            addMode = true;
            OnPropertyChanged("CanSaveToSeveralIntegras");
            People.Add(person);
            // Selecting first makes displayAdditionalParametr clamp the new user: time 0 is raised
            // to 1 when the type shows numberOfDays.
            listViewPerson.SelectedItem = person;
            displayAdditionalParametr();
            ScrollToLastItem();
            PasswordStatementGrid.Visibility = Visibility.Visible;
            addPerson.IsEnabled = false;
        }

        /// <summary>
        /// ScrollIntoView runs first so the row's container can be generated; if ContainerFromItem
        /// still returns no ListViewItem, focusing is skipped.
        /// </summary>
        public void ScrollToLastItem()
        {
			listViewPerson.ScrollIntoView(listViewPerson.SelectedItem);
            if (listViewPerson.ItemContainerGenerator.ContainerFromItem
				(listViewPerson.SelectedItem) is ListViewItem item)
			{
                item.Focus();
            }
              
        }

        private void deletePerson_Click(object sender, RoutedEventArgs e)
        {
            // The cast in the prompt expects the selected item to be a Personnel.
            if (listViewPerson.SelectedItem != null && MessageWindow.Show(dictionary.Instance["Would you like to remove person:"] + " \"" + ((Personnel)listViewPerson.SelectedItem).Name + "\"?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                removePerson();
            }
        }

        /// <summary>
        /// In add mode the unsaved user is only removed locally. Otherwise the panel is told to
        /// remove it, and the returned list replaces People when the command completes.
        /// </summary>
        private void removePerson()
        {
            if (addMode)
            {
                People.Remove((listViewPerson.SelectedItem as Personnel));
                disableAddMode();
                AlertLabel.Content = "";
            }
            else
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.SetCommandRemoveSatelPerson(listViewPerson.SelectedItem as Personnel);
                HandleCommand(msgTransfer);
            }
        }

        /// <summary>
        /// Id of the command being polled; 0 means none is running, which UserControl_Unloaded
        /// checks.
        /// </summary>
        private int commandId { get; set; }

        /// <summary>
        /// Shared by the UI thread and the polling task: HandleCommand clears it, and a finished
        /// command or UserControl_Unloaded sets it.
        /// </summary>
        bool stop;
        /// <summary>
        /// Runs on a background task, so every UI change goes through Dispatcher.Invoke. Replies
        /// for other ids are ignored. While the state is CommandIssued or InProcess, it shows
        /// "Working" and, when in process, the percent. Any other state ends the loop after its
        /// handling below.
        /// </summary>
        private void askStateOfCommand(int id)
        {
            while (!stop)
            {
                MessageTransfer msgTransfer =
                        MessagesSender.Instance.AskCommandState(id);
                if (msgTransfer != null && msgTransfer != null && msgTransfer.id == id)
                {
                    if (msgTransfer.commandResult == CommandResult.InProcess || msgTransfer.commandResult == CommandResult.CommandIssued)
                    {
                        string progres = "";
                        if (msgTransfer.commandResult == CommandResult.InProcess)
                            progres = msgTransfer.progress.ToString() + " %";
                        StatusLabel.Dispatcher.Invoke(new Action(() =>
                        {
                            StatusLabel.Content = Translation.dictionary.Instance["Working"] + " " + progres;
                        }));
                        AlertLabel.Dispatcher.Invoke(new Action(() =>
                        {
                            AlertLabel.Content = "";

                        }));
                        // Waits half a second between state queries while the command is still
                        // running.
                        System.Threading.Thread.Sleep(500);
                    }
                    else
                    {
                        // Every completed command type returns the panel's full user list. The
                        // list is replaced and the snapshot retaken together, so compreChanges
                        // finds no changes afterwards. Load, Create and Edit also leave add mode.
                        if (msgTransfer.commandResult == CommandResult.CommandComplete)
                        {
                            if (msgTransfer.commandType == CommandType.CommandLoadSatelUsers)
                            {
                                // The result is cast to a list and sorted, and People is replaced
                                // on the list view's dispatcher because the view is bound to it.
                                List<Personnel> users = msgTransfer.result as List<Personnel>;
                                listViewPerson.Dispatcher.Invoke(new Action(() =>
                                {
                                    users.Sort(delegate (Personnel x, Personnel y)
                                    {
                                        return x.number.CompareTo(y.number);
                                    });

                                    People = new ObservableCollection<Personnel>(users);
                                    copyOfPersonel = Cloner.CloneObject(users);
                                }));

                                StatusLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    StatusLabel.Content = Translation.dictionary.Instance["Complete"];
                                }));

                                AlertLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    AlertLabel.Content = "";
                                }));
                                App.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    disableAddMode();
                                }));
                            }

                            if (msgTransfer.commandType == CommandType.CommandCreateSatelPerson)
                            {
                                List<Personnel> users = msgTransfer.result as List<Personnel>;
                                listViewPerson.Dispatcher.Invoke(new Action(() =>
                                {
                                    
                                    users.Sort(delegate (Personnel x, Personnel y)
                                    {
                                        return x.number.CompareTo(y.number);
                                    });

                                    People = new ObservableCollection<Personnel>(users);
                                    copyOfPersonel = Cloner.CloneObject(users);

                                }));

                                StatusLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    StatusLabel.Content = Translation.dictionary.Instance["Complete"];
                                }));

                                AlertLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    AlertLabel.Content = "";
                                }));

                                App.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    disableAddMode();
                                }));
                            }

                            // Unlike the other three command types, this branch leaves addMode as
                            // it is; removePerson sends this command only outside add mode.
                            if (msgTransfer.commandType == CommandType.CommandRemoveSatelUser)
                            {
                                List<Personnel> users = msgTransfer.result as List<Personnel>;
                                listViewPerson.Dispatcher.Invoke(new Action(() =>
                                {

                                    users.Sort(delegate (Personnel x, Personnel y)
                                    {
                                        return x.number.CompareTo(y.number);
                                    });

                                    People = new ObservableCollection<Personnel>(users);
                                    copyOfPersonel = Cloner.CloneObject(users);

                                }));

                                StatusLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    StatusLabel.Content = Translation.dictionary.Instance["Complete"];
                                }));

                                AlertLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    AlertLabel.Content = "";
                                }));
                            }

                            if (msgTransfer.commandType == CommandType.CommandEditSatelUser)
                            {
                                List<Personnel> users = msgTransfer.result as List<Personnel>;
                                listViewPerson.Dispatcher.Invoke(new Action(() =>
                                {
                                    users.Sort(delegate (Personnel x, Personnel y)
                                    {
                                        return x.number.CompareTo(y.number);
                                    });

                                    People = new ObservableCollection<Personnel>(users);
                                    copyOfPersonel = Cloner.CloneObject(users);
                                }));

                                StatusLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    StatusLabel.Content = Translation.dictionary.Instance["Complete"];
                                }));

                                AlertLabel.Dispatcher.Invoke(new Action(() =>
                                {

                                    AlertLabel.Content = "";

                                }));

                                App.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    disableAddMode();
                                }));
                            }

                        }
                        // The error text arrives in result and is shown in AlertLabel, with the
                        // status cleared.
                        if (msgTransfer.commandResult == CommandResult.CommandError)
                        {
                            StatusLabel.Dispatcher.Invoke(new Action(() =>
                            {
                                StatusLabel.Content = "";
                            }));
                            AlertLabel.Dispatcher.Invoke(new Action(() =>
                            {
                                AlertLabel.Content = (string)msgTransfer.result;
                            }));
                        }
                        // Set for any state other than issued or in process, so unknown states
                        // also end polling.
                        stop = true;
                    }
                }
            }

            // Runs however the loop ends, including when UserControl_Unloaded sets stop. It
            // releases commandId, restores the cursor and hides the progress bar. Re-enabling
            // mainBorder here is the only way it comes back after HandleCommand disabled it.
            commandId = 0;
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                Mouse.OverrideCursor = null;
            }));
            progressBarSearch.Dispatcher.Invoke(new Action(() =>
            {
                progressBarSearch.Visibility = Visibility.Hidden;
            }));
            mainBorder.Dispatcher.Invoke(new Action(() =>
            {
                mainBorder.IsEnabled = true;
            }));
        }


        /// <summary>
        /// The load reply replaces the whole list and leaves add mode, so unsaved edits and an
        /// unsaved new user are discarded.
        /// </summary>
        private void refreshList_Click(object sender, RoutedEventArgs e)
        {
            MessageTransfer msgTransfer = MessagesSender.Instance.SetCommandRefreshSatelPerson(deviceId);
            HandleCommand(msgTransfer);
        }


        /// <summary>
        /// A read-only server blocks both create and edit; otherwise addMode chooses which command
        /// is sent for the selected user.
        /// </summary>
        private void SaveOnCentral()
        {
            if (Common.ClientSide.ClientMethods.CheckServerReadOnlyMode())
            {
                Common.ClientSide.ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
                return;
            }
            if (addMode)
                CreatePersonOnCentral();
            else
                EditPersonOnCentral();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveOnCentral();
        }

        /// <summary>
        /// Blocked while the card warning is visible, that is while the entered card number exceeds
        /// 1099511627775.
        /// </summary>
        private void CreatePersonOnCentral()
        {
            if (!UserCardNumberControl.cardStatementIsVisible())
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.SetCommmandCreatePerson(listViewPerson.SelectedItem as Personnel);
                HandleCommand(msgTransfer);
            }
            else
            {
                StatusLabel.Content = "";
                AlertLabel.Content = dictionary.Instance["Fix the error"];
            }
        }

        private void EditPersonOnCentral()
        {
            if (!UserCardNumberControl.cardStatementIsVisible())
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.SetCommandEditSatelPerson(listViewPerson.SelectedItem as Personnel);
                HandleCommand(msgTransfer);
            }
            else
            {
                StatusLabel.Content = "";
                AlertLabel.Content = dictionary.Instance["Fix the error"];
            }
        }

        

        /// <summary>
        /// Polling starts only if the server answered CommandIssued; any other reply, or none,
        /// leaves the form unchanged with no message. Disabling mainBorder keeps a second command
        /// from being started until the poll ends.
        /// </summary>
        private void HandleCommand(MessageTransfer msgTransfer)
        {
            if (msgTransfer != null && msgTransfer.commandResult == CommandResult.CommandIssued)
            {
                lock (this)
                {
                    stop = false;
                    commandId = msgTransfer.id;
                    Mouse.OverrideCursor = Cursors.Wait;
                    progressBarSearch.Visibility = Visibility.Visible;
                    mainBorder.IsEnabled = false;
                    Task.Factory.StartNew(() =>
                    {
                        askStateOfCommand(commandId);
                    });
                }
            }
        }


        /// <summary>
        /// Returns false only when the first snapshot user with the same number has CompareTo equal
        /// to 0; a user with no snapshot entry counts as changed.
        /// </summary>
        private bool compreChanges(Personnel person)
        {
            var personOrigin = copyOfPersonel.Where(xx => xx.number == person.number).FirstOrDefault();
            if (personOrigin != null)
            {
                if (personOrigin.CompareTo(person) == 0)
                    return false;
                else
                    return true;
            }
            return true;
        }

        /// <summary>
        /// In add mode this removes copyPerson, the unsaved new person, and leaves add mode.
        /// Otherwise fields are copied back from the snapshot, and setNewPassword(null) drops any
        /// password not yet sent.
        /// </summary>
        private void revertChanges(Personnel copyPerson)
        {
            if (addMode)
            {
                People.Remove(copyPerson);
                disableAddMode();
                AlertLabel.Content = "";
            }
            else
            {
                if (copyPerson != null)
                {
                    var personOrigin = copyOfPersonel.Where(xx => xx.number == copyPerson.number).FirstOrDefault();
                    if (personOrigin != null)
                    {
                        copyPerson.UserPartitions = personOrigin.UserPartitions;
                        copyPerson.Name = personOrigin.Name;
                        copyPerson.typePerson = personOrigin.typePerson;
                        copyPerson.time = personOrigin.time;
                        copyPerson.temptime = personOrigin.temptime;
                        copyPerson.UserRights = personOrigin.UserRights;
                        copyPerson.UserLocks = personOrigin.UserLocks;
                        copyPerson.zoneIsolating = personOrigin.zoneIsolating;
                        copyPerson.cardNumber = personOrigin.cardNumber;
                        copyPerson.simpleUser = personOrigin.simpleUser;
                        copyPerson.masterUser = personOrigin.masterUser;
                        copyPerson.setNewPassword(null);

                    }
                }
            }
        }

        /// <summary>
        /// Undoes runAddMode's flag, button and password grid, but does not remove the new user;
        /// callers do that when needed.
        /// </summary>
        private void disableAddMode()
        {
            addMode = false;
            OnPropertyChanged("CanSaveToSeveralIntegras");
            addPerson.IsEnabled = true;
            PasswordStatementGrid.Visibility = Visibility.Collapsed;
        }

        Personnel _CurrentPersonCancellable;
        /// <summary>
        /// The new value is stored before prompting. If the previously current user is changed and
        /// the card warning is shown, Yes reverts it, while No restores the previous selection.
        /// Without the warning, Yes restores it and saves, Cancel restores it, and No reverts and
        /// moves on.
        /// </summary>
        public Personnel CurrentPersonCancellable
        {
            get => _CurrentPersonCancellable;
            set
            {
                var origValue = _CurrentPersonCancellable;
                if (value == _CurrentPersonCancellable)
                    return;

                _CurrentPersonCancellable = value;

				if (_CurrentPersonCancellable != null &&
					origValue != null && compreChanges(origValue))
				{
					if (UserCardNumberControl.cardStatementIsVisible())
					{
						MessageBoxResult result = MessageWindow.Show(dictionary.Instance["Would you like to cancel changes and skip to next element?"], MessageBoxButton.YesNo);
						if (result == MessageBoxResult.Yes)
						{
							revertChanges(origValue);
							Application.Current.Dispatcher.BeginInvoke(new Action(() =>
							{
								// A new collection makes the list rebuild with the reverted
								// values; value is then selected again within it.
								var newCollection = new ObservableCollection<Personnel>(People);
								People = newCollection;
								listViewPerson.SelectedItem = value;
							}));

						}
						else if (result == MessageBoxResult.No)
						{
							// Deferred to ContextIdle so it runs after the current selection
							// change settles; it writes the backing field, so the setter's prompt
							// does not fire again.
							Application.Current.Dispatcher.BeginInvoke(new Action(() =>
							{ _CurrentPersonCancellable = origValue; OnPropertyChanged("CurrentPersonCancellable"); }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
							return;
						}
					}
					else
					{
						MessageBoxResult result = MessageWindow.Show(dictionary.Instance["Would you like to save changes on the panel?"], MessageBoxButton.YesNoCancel);

						if (result == MessageBoxResult.Yes)
						{
							// The previous user is made current again before SaveOnCentral, which
							// sends whatever listViewPerson.SelectedItem holds at that moment.
							Application.Current.Dispatcher.BeginInvoke(new Action
								(() => { _CurrentPersonCancellable = origValue; OnPropertyChanged("CurrentPersonCancellable"); SaveOnCentral(); }),
								System.Windows.Threading.DispatcherPriority.ContextIdle, null);
						}
						else if (result == MessageBoxResult.Cancel)
						{
							Application.Current.Dispatcher.BeginInvoke(new Action
								(() => { _CurrentPersonCancellable = origValue; OnPropertyChanged("CurrentPersonCancellable"); }),
								System.Windows.Threading.DispatcherPriority.ContextIdle, null);
							return;
						}
						else if (result == MessageBoxResult.No)
						{
							revertChanges(origValue);
							Application.Current.Dispatcher.BeginInvoke(new Action(() =>
							{
								var newCollection = new ObservableCollection<Personnel>(People);
								People = newCollection;
								listViewPerson.SelectedItem = value;
							}));

						}
					}
				}
				OnPropertyChanged("CurrentPersonCancellable");
			}
        }

        /// <summary>
        /// The handler receives the number itself as sender and ignores non-long senders. Above
        /// 1099511627775, which is 2^40 − 1, the card warning is shown; while it is shown, create
        /// and edit are refused.
        /// </summary>
        private void UserCardNumberControl_ValueChanged(object sender, EventArgs e)
        {
            if (sender is long)
            {
                if ((long)sender > 1099511627775L)
                {
                    UserCardNumberControl.showOrHideCardStatement(true);
                }
                else
                {
                    UserCardNumberControl.showOrHideCardStatement(false);
                }
            }
        }

        /// <summary>
        /// Only while a command is running: it ends the polling loop and asks the server to stop
        /// that command.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if(commandId != 0)
			{
                stop = true;
                MessagesSender.Instance.StopCommand(commandId);
            }
             
        }

        /// <summary>
        /// Opens a dialog for the selected user with the integras list and app objects passed at
        /// construction.
        /// </summary>
        private void btnSaveToSeveralIntegra_Click(object sender, RoutedEventArgs e)
        {
            Show.DialogWindow(new AddUserToSeveralIntegras(listViewPerson.SelectedItem as Personnel,
                _integras, appObjects));
        }
    }
}
