/*
 * A WPF control that lists personnel records for one device and lets the user edit and save a
 * selected person's PIN. A snapshot list, copyOfPersonel, holds the last known server state. The
 * CurrentPersonCancellable setter compares the previously selected person with that snapshot
 * before letting the selection move, and offers to save, keep or discard the edit. Refresh and
 * save send a command through MessagesSender. HandleCommand then locks the UI and starts
 * askStateOfCommand on a background task, which polls the command state, writes results into
 * People and the snapshot, and unlocks the UI when done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for SiemensPermissionControl.xaml
    /// </summary>
    public partial class SiemensPermissionControl : CustomControls.UserControlWithNotifyPropChanged
    {
        /// <summary>
        /// Snapshot of the last loaded or saved data, matched to live records by number.
        /// compreChanges compares against it, revertChanges restores codes from it, and
        /// copyPropertyToCloneObject updates it after a save.
        /// </summary>
        private List<SiemensPersonel> copyOfPersonel = new List<SiemensPersonel>();

        /// <summary>
        /// Only sets translated captions; the data-bearing constructor below chains to this one.
        /// </summary>
        public SiemensPermissionControl()
        {
            InitializeComponent();
            pinControlText.textBlock_Title.Content = Translation.dictionary.Instance["PIN"];
            btnSave.Content = Translation.dictionary.Instance["Save"];
            refreshBtn.Content = Translation.dictionary.Instance["Refresh"];
            nameControl.textBlock_Title.Content = Translation.dictionary.Instance["Name"];
            numberControl.textBlock_Title.Content = Translation.dictionary.Instance["Number"];
            refreshBtnAlert.Text = Translation.dictionary.Instance["Press refresh button, to have actual data"];


        }



        /// <summary>
        /// Returns true when the person has no snapshot entry with the same number, or when
        /// CompareTo reports a difference. A person missing from the snapshot therefore always
        /// counts as changed.
        /// </summary>
        private bool compreChanges(SiemensPersonel person)
        {
            SiemensPersonel copyPerson = copyOfPersonel.Where(xx => xx.number == person.number).FirstOrDefault();
            if (copyPerson != null && copyPerson.CompareTo(person) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the status, alert and PIN-state texts so messages from the last command don't
        /// stick to a newly selected row.
        /// </summary>
        private void listViewSiemensPersonel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatusLabel.Content = "";
            AlertLabel.Content = "";
            pinLabelInformation.Content = "";
        }

        /// <summary>
        /// The snapshot is built from the list sorted by number, while People keeps the caller's
        /// list in its given order. The PIN box's MaxLength and its validation logic both take
        /// maxPasswordLenght, so typing and validation use the same limit.
        /// </summary>
        public SiemensPermissionControl(List<SiemensPersonel> users, Int64 idOfDevice, int maxPasswordLenght) : this()
        {
            List<SiemensPersonel> deepListOfNewData = users.OrderBy(x => x.number).ToList();
            copyOfPersonel = Cloner.CloneObject(deepListOfNewData);
            pinControlText.MaxLength = maxPasswordLenght;
            People = users;
            listViewSiemensPersonel.DataContext = this;
            deviceId = idOfDevice;
            pinControlText.validation = new CustomValidation.SiemensPinValidationLogic(maxPasswordLenght);
        }


        IList<SiemensPersonel> _People;

        /// <summary>
        /// Identifies the device in the refresh command; set once by the data constructor.
        /// </summary>
        private Int64 deviceId { get; set; }

        /// <summary>
        /// The setter compares by reference, so only a different list instance raises
        /// PropertyChanged. The discard path relies on this by assigning a fresh copy of the list
        /// to force the view to rebind.
        /// </summary>
        public IList<SiemensPersonel> People
        {
            get { return _People; }
            set
            {
                if (value == _People)
                    return;

                _People = value;
                OnPropertyChanged(nameof(People));
            }
        }

        SiemensPersonel _CurrentPersonCancellable;
        /// <summary>
        /// Bound to the list selection. When selection moves from person A to person B and A
        /// differs from the snapshot, the user is asked whether to save. Yes and Cancel queue a
        /// reset back to A at ContextIdle priority, so it runs after the current selection change
        /// has finished and the view reselects A. Discard takes no reset and selects B.
        /// </summary>
        public SiemensPersonel CurrentPersonCancellable
        {
            get { return _CurrentPersonCancellable; }
            set
            {
                var origValue = _CurrentPersonCancellable;

                if (value == _CurrentPersonCancellable)
                    return;

                _CurrentPersonCancellable = value;
                    if (_CurrentPersonCancellable != null && origValue != null)
                    {
                        // Only the person being left (origValue) is checked; the newly selected
                        // value is not.
                        if (compreChanges(origValue))
                        {
                            var result = MessageWindow.Show(Translation.dictionary.Instance["Would you like to save changes on the panel?"], MessageBoxButton.YesNoCancel);

                            if (result == MessageBoxResult.Yes)
                            {
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    _CurrentPersonCancellable = origValue;
                                    OnPropertyChanged("CurrentPersonCancellable");
                                    // Saved once the edited person is selected again.
                                    if (ClientMethods.CheckServerReadOnlyMode())
                                        ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                                    else
                                        HandleCommand(MessagesSender.Instance.SetCommandSetSiemensPersonPinCode(origValue));
                                }), DispatcherPriority.ContextIdle);
                                return;
                            }
                            else if (result == MessageBoxResult.Cancel)
                            {
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    _CurrentPersonCancellable = origValue;
                                    OnPropertyChanged("CurrentPersonCancellable");
                                }), DispatcherPriority.ContextIdle);
                                return;
                            }
                            else if (result == MessageBoxResult.No)
                            {
                                // Discard: copies the snapshot code back onto A, then rebinds
                                // People with a new list instance so the old code is shown again,
                                // and reselects B.
                                revertChanges(origValue);
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    IList<SiemensPersonel> newList = People.ToList();
                                    People = newList;
                                    listViewSiemensPersonel.SelectedItem = value;
                                }));
                            }
                        }
                    }
                // Reached on discard, or when either the old or the new value is null, so the new
                // selection is accepted without a prompt.
                OnPropertyChanged("CurrentPersonCancellable");
            }
        }

        private void refreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // The refreshed list arrives later, in askStateOfCommand, under
            // CommandType.GetSiemensPersonelOut.
            MessageTransfer m = MessagesSender.Instance.SetCommandRefreshSiemensPerson(deviceId);
            HandleCommand(m);
        }

        private void SaveOnCentral()
        {
            // In server read-only mode the user only gets a message and no command is sent.
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                return;
            }
            // The selected row is sent as is; askStateOfCommand later copies the returned code
            // into the snapshot.
            MessageTransfer m = MessagesSender.Instance.SetCommandSetSiemensPersonPinCode(listViewSiemensPersonel.SelectedItem as SiemensPersonel);
            HandleCommand(m);
        }

        /// <summary>
        /// Only a command the server accepted (commandResult OK) starts polling. A null result or
        /// any other result does nothing, and the UI stays enabled. Otherwise the cursor, progress
        /// bar and mainBorder are locked until askStateOfCommand restores them.
        /// </summary>
        private void HandleCommand(MessageTransfer msgTransfer)
        {
            int commandId;
            if (msgTransfer != null)
            {
                if (msgTransfer.commandResult == CommandResult.OK)
                {
                    // Copied into a local so the background task gets the id of this command.
                    commandId = msgTransfer.id;
                    Mouse.OverrideCursor = Cursors.Wait;
                    progressBarSearch.Visibility = Visibility.Visible;
                    mainBorder.IsEnabled = false;
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        askStateOfCommand(commandId);
                    });
                }
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SaveOnCentral();

        }

        private void copyPropertyToCloneObject(SiemensPersonel copyPerson)
        {
            if (copyPerson != null)
            {
                SiemensPersonel resultPersonel = copyOfPersonel.Where(xx => xx.number == copyPerson.number).FirstOrDefault();
                if (resultPersonel != null)
                {
                    resultPersonel.code = copyPerson.code;
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread, so every control access goes through a Dispatcher.Invoke. Polls
        /// every 500 ms while the state is InProgress or OK; for example progress 40 shows "Working
        /// 40 %", while OK shows only "Working". Any other state ends the loop.
        /// </summary>
        private void askStateOfCommand(int id)
        {
            bool commandFinished = false;
            while (commandFinished == false)
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.AskCommandState(id);
                // A null reply, or a reply for a different command id, is treated as a
                // communication error and stops polling.
                if (msgTransfer != null && msgTransfer != null && msgTransfer.id == id)
                {
                    if (msgTransfer.commandResult == CommandResult.InProgress || msgTransfer.commandResult == CommandResult.OK)
                    {
                        string progres = "";
                        if (msgTransfer.commandResult == CommandResult.InProgress)
                        {
                            progres = msgTransfer.progress.ToString() + " %";
                        }
                        StatusLabel.Dispatcher.Invoke(new Action(() =>
                        {
                            StatusLabel.Content = Translation.dictionary.Instance["Working"] + " " + progres;
                        }));
                        AlertLabel.Dispatcher.Invoke(new Action(() =>
                        {
                            AlertLabel.Content = "";
                        }));
                        System.Threading.Thread.Sleep(500);
                    }
                    else
                    {

                        if (msgTransfer.commandResult == CommandResult.Completed)
                        {
                            if (msgTransfer.commandType == CommandType.GetSiemensPersonelOut)
                            {
                                // A refresh result replaces both People, sorted by number, and the
                                // snapshot, so no row counts as changed afterwards.
                                List<SiemensPersonel> newPersonel = msgTransfer.result as List<SiemensPersonel>;
                                listViewSiemensPersonel.Dispatcher.Invoke(new Action(() =>
                                {
                                 
                                    People = newPersonel.OrderBy(x=> x.number).ToList();
                                    copyOfPersonel = Cloner.CloneObject(newPersonel);
                                }));
                            }
                            else if (msgTransfer.commandType == CommandType.SetSiemensPinCodeOut)
                            {
                                // Updating the snapshot's code after a save means the saved person
                                // no longer triggers the save prompt.
                                copyPropertyToCloneObject(msgTransfer.result as SiemensPersonel);
                                // The PIN is reported as not active when the returned code is
                                // null, empty, or passes Tools.checkIfStringConsistOneChar with
                                // '0'.
                                if(msgTransfer.result is SiemensPersonel && ((msgTransfer.result as SiemensPersonel).code == null || (msgTransfer.result as SiemensPersonel).code == "" ||
                                    Tools.checkIfStringConsistOneChar((msgTransfer.result as SiemensPersonel).code, '0')))
                                {
                                    pinLabelInformation.Dispatcher.Invoke(new Action(() =>
                                    {
                                        pinLabelInformation.Content = Translation.dictionary.Instance["Pin is not active"];
                                    }));
                                }
                            }
                            StatusLabel.Dispatcher.Invoke(new Action(() =>
                            {
                                StatusLabel.Content = Translation.dictionary.Instance["Complete"];
                            }));
                            AlertLabel.Dispatcher.Invoke(new Action(() =>
                            {
                                AlertLabel.Content = "";
                            }));
                        }
                        if (msgTransfer.commandResult == CommandResult.Failed)
                        {
                            StatusLabel.Dispatcher.Invoke(new Action(() =>
                           {
                               StatusLabel.Content = "";
                           }));
                            AlertLabel.Dispatcher.Invoke(new Action(() =>
                           {
                               // On failure the result is expected to be the message text and is
                               // shown as the alert.
                               AlertLabel.Content = (string)msgTransfer.result;
                           }));

                        }

                        // Completed, Failed and any other final state all end the loop; labels
                        // change only for Completed and Failed.
                        commandFinished = true;
                    }
                }
                else
                {
                    AlertLabel.Dispatcher.Invoke(new Action(() =>
                    {
                        AlertLabel.Content = Translation.dictionary.Instance["Communication error"];
                    }));
                    StatusLabel.Dispatcher.Invoke(new Action(() =>
                    {
                        StatusLabel.Content = "";
                    }));
                    commandFinished = true;
                }
            }

            // The UI is unlocked after every exit from the loop, including communication errors.
            Application.Current.Dispatcher.Invoke(new Action(() =>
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
        /// Opposite direction to copyPropertyToCloneObject: writes the snapshot code into the live
        /// object, matched by number. It does nothing for null or for a person not in the snapshot.
        /// </summary>
        private void revertChanges(SiemensPersonel copyPerson)
        {
            if (copyPerson != null)
            {
                SiemensPersonel resultPersonel = copyOfPersonel.Where(xx => xx.number == copyPerson.number).FirstOrDefault();
                if (resultPersonel != null)
                {
                    copyPerson.code = resultPersonel.code;
                }

            }
        }
    }
}
