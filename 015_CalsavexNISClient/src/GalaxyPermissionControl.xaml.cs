/*
 * Lists the users of one Galaxy panel in a WPF control, lets the operator edit the selected user,
 * and sends saves or refresh requests to the server. The constructor fills People and also clones
 * the list into copyOfPersonel, which is the baseline for detecting unsaved edits. Changing the
 * selection compares the person being left with that baseline and asks whether to save, keep the
 * selection, or discard the edits. Save and Refresh both go through HandleCommand, which locks the
 * UI and starts askStateOfCommand on a background task. That method polls the command state,
 * updates the labels through the dispatcher, refreshes the list or the baseline on success, and
 * then unlocks the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using CustomControls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for GalaxyPermissionControl.xaml
    /// </summary>
    public partial class GalaxyPermissionControl : UserControlWithNotifyPropChanged
    {
        /// <summary>
        /// The setter raises PropertyChanged only when a different list reference is assigned, so
        /// reassigning the same list does not refresh the view; a new list has to be built for
        /// that.
        /// </summary>
        public IList<GalaxyPersonel> People
        {
            get => _People;

            set
            {
                if (value == _People) return;
                _People = value;
                OnPropertyChanged(nameof(People));
            }
        }

        /// <summary>
        /// The selected person, guarded by a prompt when the person being left has unsaved edits.
        /// </summary>
        public GalaxyPersonel CurrentPersonCancellable
        {
            get => _CurrentPersonCancellable;

            set
            {
                // The previous person is kept so that the prompt can save, restore or revert that
                // person rather than the newly chosen one.
                var origValue = _CurrentPersonCancellable;
                if (value == _CurrentPersonCancellable) return; // Value has not changed!
                _CurrentPersonCancellable = value;
                // The prompt appears only when both the old and the new selection are non-null and
                // compreChanges reports a difference. A person with no baseline entry also counts
                // as changed.
                if (_CurrentPersonCancellable != null && origValue != null && compreChanges(origValue))
                {
                    MessageBoxResult result = MessageWindow.Show(
                        Translation.dictionary.Instance["Would you like to save changes on the panel?"],
                        MessageBoxButton.YesNoCancel);

                    if (result == MessageBoxResult.Yes)
                    {

                        // Yes: the selection is reset to the edited person at ContextIdle
                        // priority, so the reset runs after the current selection change has been
                        // processed and is not overwritten by it.
                        Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                        {
                            _CurrentPersonCancellable = origValue;
                            OnPropertyChanged(nameof(CurrentPersonCancellable));
                        }), DispatcherPriority.ContextIdle);
                        // The save runs after the deferred reset has been queued. The early return
                        // skips the PropertyChanged at the end, because the deferred block raises
                        // it.
                        SaveOnCentral(origValue);
                        return;
                    }

                    // Cancel: the selection is put back the same way, but nothing is saved.
                    if (result == MessageBoxResult.Cancel)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                        {
                            _CurrentPersonCancellable = origValue;
                            OnPropertyChanged(nameof(CurrentPersonCancellable));
                        }), DispatcherPriority.ContextIdle);
                        return;
                    }

                    if (result == MessageBoxResult.No)
                    {
                        // No: the baseline values are copied back into the person being left. The
                        // deferred block then assigns a new list so the view re-reads the reverted
                        // fields, and selects the newly chosen person again.
                        revertChanges(origValue);
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var ppp = People.ToList();
                            People = ppp;
                            this.listViewGalaxyPersonel.SelectedItem = value;
                        }));
                    }
                }

                // Reached for No and when no prompt was needed.
                OnPropertyChanged(nameof(CurrentPersonCancellable));
            }
        }

        IList<GalaxyPersonel> _People;
        GalaxyPersonel _CurrentPersonCancellable;
        private long deviceId { get; set; }
        private Galaxy central { get; set; }

        /// <summary>
        /// Baseline copies of the last loaded or saved users, matched by number. compreChanges,
        /// revertChanges and copyPropertyToCloneObject all read from it.
        /// </summary>
        private List<GalaxyPersonel> copyOfPersonel = new List<GalaxyPersonel>();

        /// <summary>
        /// Sets the translated captions and attaches the LostFocus handler to the name box. The
        /// other constructor chains to this one.
        /// </summary>
        public GalaxyPermissionControl()
        {
            InitializeComponent();
            this.nameControl.textBlock_Title.Content = Translation.dictionary.Instance["Name"];
            // The RF label stays empty until listViewGalaxyPersonel_SelectionChanged fills it.
            this.RfPilotEnabled.Content = "";
            this.pinControlText.textBlock_Title.Content = Translation.dictionary.Instance["PIN"]; ;
            this.tempCodeControl.textBlock_Title.Content = Translation.dictionary.Instance["Temp. Code"]; ;
            this.scheduleControl.textBlock_Title.Content = Translation.dictionary.Instance["Galaxy-Schedule"]; ;
            this.levelControl.textBlock_Title.Content = Translation.dictionary.Instance["Menu Level"];
            this.templateControl.textBlock_Title.Content = Translation.dictionary.Instance["Template"];
            this.cbDuress.Content = Translation.dictionary.Instance["Duress (#)"];
            this.cbMenuChoice.Content = Translation.dictionary.Instance["Menu Choice (*)"];
            this.cbDual.Content = Translation.dictionary.Instance["Dual"];
            this.cbGroupChoice.Content = Translation.dictionary.Instance["Group Choice"];
            this.maxFunctionControl.textBlock_Title.Content = Translation.dictionary.Instance["Menu Option"];
            this.maxKeyPadControl.textBlock_Title.Content = Translation.dictionary.Instance["Keypad"];
            this.cbDualAccess.Content = Translation.dictionary.Instance["Dual Access"];
            this.cbDualFocus.Content = Translation.dictionary.Instance["Dual Focus"];
            this.cardNumberControl.textBlock_Title.Content = Translation.dictionary.Instance["Tag Number"];
            this.nameControl.textBox_Value.LostFocus += textBox_Value_LostFocus;
            this.refreshBtn.Content = Translation.dictionary.Instance["Refresh"];
            this.btnSave.Content = Translation.dictionary.Instance["Save"];

            this.boxA.textBlock_Title.Content = Translation.dictionary.Instance["Group"] + " A";
            this.boxB.textBlock_Title.Content = Translation.dictionary.Instance["Group"] + " B";
            this.boxC.textBlock_Title.Content = Translation.dictionary.Instance["Group"] + " C";
            this.boxD.textBlock_Title.Content = Translation.dictionary.Instance["Group"] + " D";
            this.refreshBtnAlert.Text = Translation.dictionary.Instance["Press refresh button, to have actual data"];
        }

        /// <summary>
        /// When the name box is left exactly empty, it is filled with "USER". Whitespace-only text
        /// is left as it is.
        /// </summary>
        private void textBox_Value_LostFocus(object sender, RoutedEventArgs e)
        {
            if (((System.Windows.Controls.TextBox)sender).Text == "")
            {
                ((System.Windows.Controls.TextBox)sender).Text = "USER";
            }
        }

        /// <summary>
        /// Returns false as soon as a mask number has no user with that number; an empty mask gives
        /// true. Example: mask [1, 2] with users numbered {1} gives false.
        /// </summary>
        private bool CheckIfMaskIsActual(List<GalaxyPersonel> users, List<int> maskOfUser)
        {
            foreach (var item in maskOfUser)
            {
                if (!users.Any(x => x.number == item))
                    return false;
            }
            return true;
        }

        public GalaxyPermissionControl(List<GalaxyPersonel> users, Galaxy galaxy) : this()
        {
            // central has to be set before UpdateUserList, because that method calls
            // central.UpdateUserIfIsNormal for each user.
            central = galaxy;
            // Each group box is shown or hidden from HasGroups with its own argument; a hidden box
            // keeps its layout space.
            this.boxA.Visibility = galaxy.GalaxyInfoSystem.HasGroups(8) ? Visibility.Visible : Visibility.Hidden;
            this.boxB.Visibility = galaxy.GalaxyInfoSystem.HasGroups(16) ? Visibility.Visible : Visibility.Hidden;
            this.boxC.Visibility = galaxy.GalaxyInfoSystem.HasGroups(24) ? Visibility.Visible : Visibility.Hidden;
            this.boxD.Visibility = galaxy.GalaxyInfoSystem.HasGroups(32) ? Visibility.Visible : Visibility.Hidden;
            UpdateUserList(users);
            // The baseline is taken after UpdateUserList so that it matches the list as shown and
            // does not count as an unsaved edit.
            copyOfPersonel = Cloner.CloneObject(users);

            People = users;
            // The displayed list is sorted by number. The baseline is not sorted, but every lookup
            // in it is by number, so its order does not matter.
            People = People.OrderBy(c => c.number).ToList();
            this.listViewGalaxyPersonel.DataContext = this;
            
            // When the panel's user mask refers to numbers missing from the list, the status is
            // cleared and the operator is asked to refresh.
            if (!CheckIfMaskIsActual(users, galaxy.UserMask))
            {
                StatusLabel.Content = "";
                AlertLabel.Content = Translation.dictionary.Instance["Refresh user"];
            }

            deviceId = galaxy.Id;
            // The PIN validator receives the panel's manager and engineer codes; askStateOfCommand
            // replaces them after a successful refresh.
            pinControlText.validation = new GalaxyPinValidationLogic(galaxy.getManagerCode(), galaxy.getEngineerCode());
            cardNumberControl.validation = new GalaxyCardNumberValidationLogic();
            templateControl.ItemsSource = GalaxyProtocol.GetTemplate(galaxy.GalaxyInfoSystem.TemplateAccess);
            maxFunctionControl.ItemsSource = GalaxyProtocol.GetMenuOption();
            maxKeyPadControl.ItemsSource = GalaxyProtocol.GetKeyPad(galaxy.GalaxyInfoSystem.Keypad);
            levelControl.ItemsSource = GalaxyProtocol.GetLevel();
            tempCodeControl.ItemsSource = GalaxyProtocol.GetTempCode();
            scheduleControl.ItemsSource = GalaxyProtocol.GetSchedule(galaxy.GalaxyInfoSystem.ScheduleAccess);
        }

        /// <summary>
        /// Passes each user to central.UpdateUserIfIsNormal; central must already be assigned.
        /// </summary>
        private void UpdateUserList(List<GalaxyPersonel> users)
        {
            foreach (GalaxyPersonel item in users)
            {
                central.UpdateUserIfIsNormal(item);
            }
        }

        /// <summary>
        /// Runs on a worker task started by HandleCommand, so every UI change goes through
        /// Dispatcher.Invoke. It polls every 500 ms until the command leaves the started or
        /// in-progress state.
        /// </summary>
        private void askStateOfCommand(int id)
        {

            bool isCompleted = false;
            while (!isCompleted)
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.AskCommandState(id);
                // A null reply, or one with a different id, falls to the else branch and ends the
                // loop with a communication error.
                if (msgTransfer != null && msgTransfer is MessageTransfer && msgTransfer.id == id)
                {
                    if (msgTransfer.commandResult == CommandResult.kInProgress || msgTransfer.commandResult == CommandResult.kStarted)
                    {
                        string progres = "";
                        // A percentage is shown only for in-progress; a started command shows just
                        // "Working".
                        if (msgTransfer.commandResult == CommandResult.kInProgress)
                        {
                            progres = msgTransfer.progress.ToString() + " %";
                        }
                        StatusLabel.Dispatcher.Invoke(new Action(() => { this.StatusLabel.Content = Translation.dictionary.Instance["Working"] + " " + progres; }));
                        AlertLabel.Dispatcher.Invoke(new Action(() => { this.AlertLabel.Content = ""; }));
                        System.Threading.Thread.Sleep(500);
                    }
                    else if (msgTransfer.commandResult == CommandResult.kSuccessful)
                    {
                        if (msgTransfer.commandType == CommandType.kRefreshPerson)
                        {
                            // A refresh result is an object array holding the user list, the
                            // manager code and the engineer code, in that order.
                            object[] data = msgTransfer.result as object[];
                            List<GalaxyPersonel> users = data[0] as List<GalaxyPersonel>;
                            string managerCode = data[1] as string;
                            string EngineerCode = data[2] as string;
                            pinControlText.Dispatcher.Invoke(new Action(() => { if (pinControlText.validation is GalaxyPinValidationLogic) { (pinControlText.validation as GalaxyPinValidationLogic).masterManagerCode = managerCode; (pinControlText.validation as GalaxyPinValidationLogic).EngineerCode = EngineerCode; } }));
                            // People and the baseline are replaced together on the UI thread, so
                            // the new list starts with no unsaved changes.
                            listViewGalaxyPersonel.Dispatcher.Invoke(new Action(() =>
                            {
                                UpdateUserList(users);
                                People = users;
                                copyOfPersonel = Cloner.CloneObject(users);

                            }));
                        }
                        else if (msgTransfer.commandType == CommandType.kSetPerson)
                        {
                            // After a save, the server's copy of the person is written into the
                            // baseline, so the saved values no longer count as edits.
                            copyPropertyToCloneObject(msgTransfer.result as GalaxyPersonel);
                        }



                        StatusLabel.Dispatcher.Invoke(new Action(() => { StatusLabel.Content = Translation.dictionary.Instance["Complete"]; }));
                        AlertLabel.Dispatcher.Invoke(new Action(() => { AlertLabel.Content = ""; }));
                    }
                    else if (msgTransfer.commandResult == CommandResult.kFailed)
                    {
                        StatusLabel.Dispatcher.Invoke(new Action(() => { StatusLabel.Content = ""; }));
                        AlertLabel.Dispatcher.Invoke(new Action(() => { AlertLabel.Content = (String)msgTransfer.result; }));
                    }

                    // Any result other than started or in-progress ends the loop, including
                    // results that none of the branches above handle.
                    if (msgTransfer.commandResult != CommandResult.kInProgress && msgTransfer.commandResult != CommandResult.kStarted)
                    {
                        isCompleted = true;
                    }
                }
                else
                {
                    AlertLabel.Dispatcher.Invoke(new Action(() => { AlertLabel.Content = Translation.dictionary.Instance["Communication error"]; }));
                    StatusLabel.Dispatcher.Invoke(new Action(() => { StatusLabel.Content = ""; }));
                    isCompleted = true;
                }
            }

            // Reached on every exit from the loop; it clears the wait cursor, hides the progress
            // bar and re-enables the panel that HandleCommand locked.
            Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = null; }));
            progressBarSearch.Dispatcher.Invoke(new Action(() => { progressBarSearch.Visibility = System.Windows.Visibility.Hidden; }));
            mainBorder.Dispatcher.Invoke(new Action(() => { mainBorder.IsEnabled = true; }));
        }

        /// <summary>
        /// Saves whatever is currently selected in the list.
        /// </summary>
        private void SaveOnCentral()
        {
            SaveOnCentral(listViewGalaxyPersonel.SelectedItem as GalaxyPersonel);
        }

        private void SaveOnCentral(GalaxyPersonel person)
        {
            // In read-only server mode, only a message is shown and nothing is sent.
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                return;
            }
            // Only the PIN and tag-number controls are validated before sending; if either fails,
            // an alert asks the operator to fix the error.
            if (Tools.IsValid(this.pinControlText) && Tools.IsValid(this.cardNumberControl))
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.SetCommandEditGalaxyPerson(person);
                HandleCommand(msgTransfer);
            }
            else
            {
                StatusLabel.Content = "";
                AlertLabel.Content = Translation.dictionary.Instance["Fix the error"];
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SaveOnCentral();
        }

        /// <summary>
        /// Copies the given person's values into the baseline entry with the same number. Nothing
        /// happens when the person is null or has no baseline entry.
        /// </summary>
        private void copyPropertyToCloneObject(GalaxyPersonel copyPerson)
        {
            if (copyPerson != null)
            {
                var existPerson = copyOfPersonel.Where(xx => xx.number == copyPerson.number).FirstOrDefault();
                if (existPerson != null)
                {
                    CopyProperties(copyPerson, existPerson);

                }
            }
        }
        /// <summary>
        /// The reverse of copyPropertyToCloneObject: baseline values are copied into the given
        /// person, discarding its edits.
        /// </summary>
        private void revertChanges(GalaxyPersonel copyPerson)
        {
            if (copyPerson != null)
            {
                var existPerson = copyOfPersonel.Where(xx => xx.number == copyPerson.number).FirstOrDefault();
                if (existPerson != null)
                {
                    CopyProperties(existPerson, copyPerson);

                }
            }
        }

        /// <summary>
        /// Copies the editable fields one by one; number is not copied, because it is the lookup
        /// key. A field missing here is neither reverted nor recorded in the baseline after a save.
        /// </summary>
        private void CopyProperties(GalaxyPersonel from, GalaxyPersonel to)
        {
            to.level = from.level;
            to.Name = from.Name;
            to.schedule = from.schedule;
            to.tempCode = from.tempCode;
            to.groupA = from.groupA;
            to.groupB = from.groupB;
            to.groupC = from.groupC;
            to.groupD = from.groupD;
            to.cardNumber = from.cardNumber;
            to.maxKeypad = from.maxKeypad;
            to.template = from.template;
            to.code = from.code;
            to.maxFunction = from.maxFunction;
            to.duress = from.duress;
            to.menuChoice = from.menuChoice;
            to.dual = from.dual;
            to.groupChoice = from.groupChoice;
            to.dualFocus = from.dualFocus;
            to.dualAccess = from.dualAccess;
            to.hasRfSet = from.hasRfSet;
        }

        /// <summary>
        /// Returns true when the person differs from its baseline entry, and also when there is no
        /// entry. Equality relies on CompareTo returning 0.
        /// </summary>
        private bool compreChanges(GalaxyPersonel person)
        {
            var existPerson = copyOfPersonel.Where(xx => xx.number == person.number).FirstOrDefault();
            if (existPerson != null)
            {
                if (existPerson.CompareTo(person) == 0)
                    return false;
            }

            return true;

        }

        /// <summary>
        /// Clears both labels, then shows whether the selected person has an RF pilot. If the
        /// selected item is not a GalaxyPersonel, the cast yields null, the property access throws,
        /// and the catch empties the label.
        /// </summary>
        private void listViewGalaxyPersonel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            StatusLabel.Content = "";
            AlertLabel.Content = "";
            try
            {
                if (listViewGalaxyPersonel.SelectedItem != null)
                {
                    if ((listViewGalaxyPersonel.SelectedItem as GalaxyPersonel).hasRfSet)
                    {
                        RfPilotEnabled.Content = Translation.dictionary.Instance["Has associated rf pilot"];
                    }
                    else
                    {
                        RfPilotEnabled.Content = Translation.dictionary.Instance["Has no associated rf pilot"];
                    }
                }
            }
            catch (Exception)
            {
                RfPilotEnabled.Content = "";
            }
        }

        /// <summary>
        /// Clears the wait cursor that HandleCommand sets when the control is unloaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = null; }));
        }

        /// <summary>
        /// Asks the server to reload this panel's users; the result arrives through
        /// askStateOfCommand.
        /// </summary>
        private void refreshBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageTransfer msgTransfer = MessagesSender.Instance.SetCommandRefreshGalaxyPerson(deviceId);
            HandleCommand(msgTransfer);
        }

        /// <summary>
        /// Only a reply with kStarted locks the UI and starts polling. A null reply or any other
        /// result is ignored, with no message.
        /// </summary>
        private void HandleCommand(MessageTransfer msgTransfer)
        {
            if (msgTransfer != null)
            {
                if (msgTransfer.commandResult == CommandResult.kStarted)
                {
                    // The id is copied into a local so that the task polls this command.
                    int commandId = msgTransfer.id;
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    progressBarSearch.Visibility = Visibility.Visible;
                    mainBorder.IsEnabled = false;
                    Task.Factory.StartNew(() => { askStateOfCommand(commandId); });
                }
            }
        }
    }
}
