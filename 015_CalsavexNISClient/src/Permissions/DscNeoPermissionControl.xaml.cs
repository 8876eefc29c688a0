/*
 * Edits the users of one DSC Neo panel: it lists them, shows the selected user's settings and
 * sends edit or refresh commands through MessagesSender. A cloned copy of the user list serves as
 * a baseline. When the selection moves away from a user whose values differ from it, the code
 * offers to save, cancel or discard. Accepted commands are polled on a background task, which
 * posts every UI change through the dispatcher and, on completion, updates both the visible
 * objects and the baseline. While a command runs, the main border is disabled and a wait cursor is
 * shown.
 */
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Calsavex.NIS.Client.Permissions
{
    public partial class DscNeoPermissionControl : UserControlWithNotifyPropChanged
    {
        /// <summary>
        /// Backing list for People, the collection the list view binds to.
        /// </summary>
        IList<DscNeoPersonel> _People;
        private long deviceId { get; set; }
        private DSCNEO central { get; set; }
        /// <summary>
        /// Baseline copies of the users as last loaded or saved. Entries are matched to the visible
        /// objects by number, not by reference.
        /// </summary>
        List<DscNeoPersonel> copyOfPersonel = new List<DscNeoPersonel>();
        #region Constructors

        public DscNeoPermissionControl()
        {
            this.InitializeComponent();
            this.adminNameControl.textBlock_Title.Content = Translation.dictionary.Instance["Name"];
            this.nameControl.textBlock_Title.Content = Translation.dictionary.Instance["Name"];
            this.pinControlText.textBlock_Title.Content = Translation.dictionary.Instance["User code"];
            this.cbIsProximityTagAssigned.Content = Translation.dictionary.Instance["Prox used"];
            this.cbSupervisory.Content = Translation.dictionary.Instance["Supervisory"];
            this.cbDuress.Content = Translation.dictionary.Instance["Duress"];
            this.cbBypass.Content = Translation.dictionary.Instance["Bypass"];
            this.cbRemoteAccess.Content = Translation.dictionary.Instance["Remote access"];
            this.cbBellSquawk.Content = Translation.dictionary.Instance["Bell squawk"];
            this.cbOneTimeUse.Content = Translation.dictionary.Instance["One time use"];
            this.refreshBtnAlert.Text = Translation.dictionary.Instance["Press refresh button, to have actual data"];
            this.btnSave.Content = Translation.dictionary.Instance["Save"];
            this.refreshBtn.Content = Translation.dictionary.Instance["Refresh"];
            // PIN input is validated by DscNeoPinValidationLogic. SaveOnCentral refuses to send
            // while this validation fails.
            this.pinControlText.validation = new DscNeoPinValidationLogic();
        }

        public DscNeoPermissionControl(List<DscNeoPersonel> users, DSCNEO device, List<AppObject> devices)
            : this()
        {
            deviceId = device.Id;
            // The baseline is cloned before users becomes People, so later edits to the shown
            // objects do not reach it and compreChanges can detect them.
            copyOfPersonel = Cloner.CloneObject(users);
            this.People = users;

            // Binds the list view to this control, so its ItemsSource binding resolves People.
            this.listViewDscNeoPersonel.DataContext = this;
            fillPartition(devices);
        }

        #endregion

        void fillPartition(List<AppObject> devices)
        {
            // Takes only the partitions whose ParentId is this panel's id, out of all the devices
            // passed in.
            var partitions = devices.Where(xx => xx is DscNeoPartition && ((xx as DscNeoPartition).ParentId == deviceId)).Select(xx => xx as DscNeoPartition);
            foreach (var partition in partitions)
            {
                // PartitionNb is 1-based and is laid out eight per row. For example, partition 10
                // gives index0 9, row 9/8 = 1 and column 9%8 = 1, while partition 1 lands at row
                // 0, column 0.
                int index0 = partition.PartitionNb - 1;               
                int rowIndex = index0 / 8;
                int colIndex = index0 % 8;
                LPartition.ListControl.Items.Add(new ElementArrayByteListControl(partition.Name, rowIndex, colIndex, true));
            }
        }

        #region Properties

        public IList<DscNeoPersonel> People
        {
            get { return _People; }
            set
            {
                // Assigning the same list instance raises no change notification. That is why the
                // discard branch below assigns a new list built with ToList.
                if (object.ReferenceEquals(_People, value)) return;
                _People = value;
                OnPropertyChanged("People");
            }
        }

        DscNeoPersonel _CurrentPersonCancellable;
        public DscNeoPersonel CurrentPersonCancellable
        {
            get { return _CurrentPersonCancellable; }
            set
            {
                // The previous selection is kept so its edits can be checked, saved or restored
                // after the new value is stored.
                var origValue = _CurrentPersonCancellable;
                if (object.ReferenceEquals(_CurrentPersonCancellable, value)) return;
                _CurrentPersonCancellable = value;
                // The prompt only appears when moving between two non-null users and the one being
                // left differs from its baseline, or has no baseline entry at all.
                if (_CurrentPersonCancellable != null && origValue != null && compreChanges(origValue))
                {
                    var result = MessageWindow.Show(Translation.dictionary.Instance["Would you like to save changes on the panel?"], MessageBoxButton.YesNoCancel, MessageBoxImage.None);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Deferred at ContextIdle so the selection goes back to the edited user
                        // after the current selection change has finished. SaveOnCentral is queued
                        // only from inside that callback, so it sends the list's SelectedItem once
                        // it is that user again.
                        Application.Current.Dispatcher.BeginInvoke((Action)delegate
                        {
                            _CurrentPersonCancellable = origValue;
                            OnPropertyChanged("CurrentPersonCancellable");
                            Application.Current.Dispatcher.BeginInvoke((Action)SaveOnCentral, DispatcherPriority.ContextIdle, null);
                        }, DispatcherPriority.ContextIdle, null);

                        return;
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        // Returns the selection to the edited user without saving, so the edits
                        // stay in its object.
                        Application.Current.Dispatcher.BeginInvoke((Action)delegate
                        {
                            _CurrentPersonCancellable = origValue;
                            OnPropertyChanged("CurrentPersonCancellable");
                        }, DispatcherPriority.ContextIdle, null);
                        return;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        // Overwrites the edited object's fields with its baseline values before
                        // the selection moves on.
                        revertChanges(origValue);

                        Application.Current.Dispatcher.BeginInvoke((Action)delegate
                        {
                            // A new list instance gets past the ReferenceEquals check in People
                            // and refreshes the bound rows. The target user is then selected
                            // again.
                            var temp = People.ToList();
                            People = temp;
                            listViewDscNeoPersonel.SelectedItem = value;
                        });
                    }
                }
                OnPropertyChanged("CurrentPersonCancellable");
            }
        }

        bool compreChanges(DscNeoPersonel person)
        {
            // Returns true, meaning changed, when no baseline entry has this number or when
            // CompareTo reports a difference. Only a matching entry that compares equal returns
            // false.
            var first = copyOfPersonel.Where(xx => xx.number == person.number).FirstOrDefault();
            if (first != null)
            {
                if (first.CompareTo(person) == 0)
                    return false;
            }
            return true;
        }

        void revertChanges(DscNeoPersonel copyPerson)
        {
            if (copyPerson != null)
            {
                // Finds the baseline entry by number. If none exists, the object is left as it is.
                var firstPers = copyOfPersonel.Where(xx => xx.number == copyPerson.number).FirstOrDefault();
                if (firstPers != null)
                    CopyProperties(firstPers, copyPerson);
            }
        }

        private void SaveOnCentral()
        {
            // In server read-only mode only a message is shown, and nothing is validated or sent.
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                return;
            }
            if (this.listViewDscNeoPersonel.SelectedItem is DscNeoPersonel)
            {
                // The edit command is built from the selected user only while the PIN field passes
                // validation. Otherwise the status is cleared and an alert is shown.
                if (Tools.IsValid(this.pinControlText))
                {
                    MessageTransfer msgTransfer = MessagesSender.Instance.SetCommandEditDscNeoPerson(listViewDscNeoPersonel.SelectedItem as DscNeoPersonel);
                    HandleCommand(msgTransfer);
                }
                else
                {
                    StatusLabel.Content = "";
                    AlertLabel.Content = Translation.dictionary.Instance["Fix the error"];
                }
            }
        }

        #endregion

        #region EventHandlers
        private void listViewDscNeoPersonel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            StatusLabel.Content = "";
            AlertLabel.Content = "";
            // Index 0, the first entry, gets the admin panel. Every other entry gets the user
            // panel.
            if (listViewDscNeoPersonel.SelectedIndex == 0)
            {
                adminStackPanel.Visibility = Visibility.Visible;
                userStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                userStackPanel.Visibility = Visibility.Visible;
                adminStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        private void refreshBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageTransfer msgTransfer = MessagesSender.Instance.SetCommandRefreshDscNeoPerson(deviceId);
            HandleCommand(msgTransfer);
        }

        void HandleCommand(MessageTransfer msgTransfer)
        {
            // Only a command the server reports as Accepted starts the wait state and polling. For
            // any other result, or null, nothing changes on screen.
            if (msgTransfer != null)
            {
                if (msgTransfer != null && msgTransfer.commandResult == CommandResult.Accepted)
                {
                    int id = msgTransfer.id;
                    // The UI stays disabled until askStateOfCommand finishes its loop and restores
                    // the cursor, progress bar and border.
                    Mouse.OverrideCursor = Cursors.Wait;
                    progressBarSearch.Visibility = Visibility.Visible;
                    mainBorder.IsEnabled = false;

                    Task.Factory.StartNew(() => askStateOfCommand(id));
                }
            }
        }

        void clonePerson(DscNeoPersonel paternPerson, DscNeoPersonel copyPerson)
        {
            if (paternPerson != null && copyPerson != null)
            {
                CopyProperties(paternPerson, copyPerson);
            }
        }

        /// <summary>
        /// Copies every edited setting but not number, which is the key used to pair a shown object
        /// with its baseline entry.
        /// </summary>
        void CopyProperties(DscNeoPersonel from, DscNeoPersonel to)
        {
            to.code = from.code;
            to.Name = from.Name;
            to.Supervisory = from.Supervisory;
            to.Duress = from.Duress;
            to.Bypass = from.Bypass;
            to.RemoteAccess = from.RemoteAccess;
            to.BellSquawk = from.BellSquawk;
            to.OneTimeUse = from.OneTimeUse;
            to.PartitionAssignments = from.PartitionAssignments;
            to.IsCodeAssigned = from.IsCodeAssigned;
            to.IsProximityTag = from.IsProximityTag;

        }

        /// <summary>
        /// Runs on a background task, so each read or write of a control goes through its
        /// Dispatcher.
        /// </summary>
        void askStateOfCommand(int id)
        {
            bool end = false;
            while (!end)
            {
                var msgTransfer = MessagesSender.Instance.AskCommandState(id);
                // A null reply or a reply for another command id counts as a communication error
                // and ends polling.
                if (msgTransfer != null && msgTransfer.id == id)
                {
                    if (msgTransfer.commandResult == CommandResult.ProcessInProgress
                        || msgTransfer.commandResult == CommandResult.Accepted)
                    {
                        string progres = "";
                        // Accepted shows "Working" alone. ProcessInProgress adds the server's
                        // progress value, for example "Working 40 %".
                        if (msgTransfer.commandResult == CommandResult.ProcessInProgress)
                        {
                            progres = msgTransfer.progress + " %";
                        }

                        StatusLabel.Dispatcher.Invoke(() =>this.StatusLabel.Content = Translation.dictionary.Instance["Working"] + " " + progres);
                        AlertLabel.Dispatcher.Invoke(() => this.AlertLabel.Content = "");
                        // Asks again every 500 ms while the command is still queued or running.
                        System.Threading.Thread.Sleep(500);
                    }
                    else
                    {
                        if (msgTransfer.commandResult == CommandResult.Completed)
                        {
                            if (msgTransfer.commandType == CommandType.CR_GetDscNeoPersonel)
                            {
                                // A completed refresh replaces the shown list and builds a fresh
                                // baseline clone, so nothing counts as edited afterwards.
                                var users = msgTransfer.result as List<DscNeoPersonel>;
                                listViewDscNeoPersonel.Dispatcher.Invoke(() => {
                                    this.People = users;
                                    copyOfPersonel = Cloner.CloneObject(users);
                                });
                            }
                            else if (msgTransfer.commandType == CommandType.CR_EdditDscNeoPersonel)
                            {
                                var patern = msgTransfer.result as DscNeoPersonel;
                                if (patern != null)
                                {
                                    // After a completed edit, the returned values go into the
                                    // matching baseline entry and into the selected object, so
                                    // compreChanges no longer flags that user.
                                    var copyPerson = copyOfPersonel.Where(xx => xx.number == patern.number).FirstOrDefault();
                                    clonePerson(patern, copyPerson);

                                    listViewDscNeoPersonel.Dispatcher.Invoke(() =>
                                    {
                                        var currPerson = listViewDscNeoPersonel.SelectedItem as DscNeoPersonel;
                                        if (currPerson != null)
                                        {
                                            clonePerson(patern, currPerson);
                                            // Unselecting and reselecting the same object raises
                                            // the selection change again, so the detail fields
                                            // show the values the server returned. The status text
                                            // set after this call is not wiped by the
                                            // SelectionChanged handler, which clears the labels
                                            // first, because Invoke waits for it to finish.
                                            listViewDscNeoPersonel.UnselectAll();
                                            listViewDscNeoPersonel.SelectedItem = currPerson;
                                        }
                                    });
                                }

                            }
                            StatusLabel.Dispatcher.Invoke(() => this.StatusLabel.Content = Translation.dictionary.Instance["Complete"]);
                            AlertLabel.Dispatcher.Invoke(() => this.AlertLabel.Content = "");
                        }
                        if (msgTransfer.commandResult == CommandResult.Failed)
                        {
                            StatusLabel.Dispatcher.Invoke(() => this.StatusLabel.Content = "");
                            // For a failed command, the result is cast to a string and shown as
                            // the alert text.
                            AlertLabel.Dispatcher.Invoke(() => this.AlertLabel.Content = (string)msgTransfer.result);
                        }
                        // Any result other than Accepted or ProcessInProgress ends the loop.
                        // Results besides Completed and Failed leave the labels as they were.
                        end = true;
                    }
                }
                else
                {
                    AlertLabel.Dispatcher.Invoke(() => this.AlertLabel.Content = Translation.dictionary.Instance["Communication error"]);
                    StatusLabel.Dispatcher.Invoke(() => this.StatusLabel.Content = "");
                    end = true;
                }
            }


            Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = null; });
            progressBarSearch.Dispatcher.Invoke(() => { progressBarSearch.Visibility = Visibility.Hidden; });
            mainBorder.Dispatcher.Invoke(() => { mainBorder.IsEnabled = true; });
        }
        #endregion

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the wait cursor in case the control is unloaded while a command is still
            // being polled.
            Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = null; });
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveOnCentral();
        }
    }
}
