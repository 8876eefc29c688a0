/*
 * A tool window that copies one person's data and rights to several Integra devices and sends a
 * create-person command to each one that is both checked and connected. The constructor clones the
 * given person once per integra, giving each clone a new Id and that integra's deviceId, and pairs
 * each clone with a checkbox adapter. On save, CreatePersonnelToSave copies name, password, card
 * and every right from Person into the selected clones, and each is sent through MessagesSender. A
 * reply in PreInProgress starts a background task that polls the command state and updates the
 * status labels through the dispatchers. The shared pollers counter lets only the last task to
 * finish restore the cursor, progress bar and form, and unloading the window sets stop and asks
 * the server to stop the current command.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Calsavex.NIS.Client.Permissions
{
    using System.Collections.ObjectModel;
    using Calsavex.NIS.Common;
    using Calsavex.NIS.Common.ClientSide;
    using Calsavex.NIS.Common.Comunication;
    using Utilities.ExtensionMethods;

    public partial class AddUserToSeveralIntegras : ToolWindowBase, INotifyPropertyChanged
    {
        private List<Common.AppObject> appObjects;
        /// <summary>
        /// Devices passed to the constructor; one cloned person and one adapter are built for each
        /// entry.
        /// </summary>
        private IEnumerable<Calsavex.NIS.Common.IntegraEthn> _integras;
        private IList<Calsavex.NIS.Common.Personnel> _People;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Set true by runAddMode and false by disableAddMode.
        /// </summary>
        private bool addMode = false;
        /// <summary>
        /// When true, each polling loop in askStateOfCommand exits at its next check.
        /// UserControl_Unloaded sets it, and HandleCommand clears it whenever a new command starts.
        /// </summary>
        private bool stop;
        /// <summary>
        /// Count of running askStateOfCommand tasks. It is raised before each task starts and
        /// lowered with Interlocked as each one ends. Example: two saves raise it to 2; the first
        /// task to end drops it to 1 and returns, and the second drops it to 0 and restores the UI.
        /// </summary>
        private int pollers;
        /// <summary>
        /// CallerMemberName supplies the name when this is called from a property setter; the
        /// constructor passes its names explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        List<Calsavex.NIS.Common.Personnel> copyOfPersonel = new List<Calsavex.NIS.Common.Personnel>();

        /// <summary>
        /// person is the template; the window never sends it, only its clones, one per integra.
        /// </summary>
        public AddUserToSeveralIntegras(Calsavex.NIS.Common.Personnel person, IEnumerable<Calsavex.NIS.Common.IntegraEthn> integras, List<Common.AppObject> appObjects)
        {
            InitializeComponent();

            Title = Translation.Texts.SaveToChosenIntegrations;

            Person = person;
            this._integras = integras;
            NotifyPropertyChanged("Person");
           
            IntegrasWithElements = new ObservableCollection<IntegraWithElements>();
            IntegraAdapters = new ObservableCollection<IntegraAdapter>();

            this.PersonnelToSave = new List<Calsavex.NIS.Common.Personnel>();

            foreach (var integra in _integras)
            {
                // Each clone gets a fresh Id from Kernel and the deviceId of its integra, so the
                // clones are separate records bound to their devices. FillDataAndRightsToPersonnel
                // later overwrites their data but not these two fields.
                var viewedPerson = person.CloneObject();
                viewedPerson.Id = Kernel.GetNewId();
                viewedPerson.deviceId = integra.Id;
                
                IntegrasWithElements.Add(new IntegraWithElements(integra, viewedPerson, appObjects));
                // The adapter holds the checkbox state. CreatePersonnelToSave matches it to
                // IntegrasWithElements by integra Id, not by position.
                IntegraAdapters.Add(new IntegraAdapter(integra));
            }
          

            NotifyPropertyChanged("IntegrasWithElements");
            NotifyPropertyChanged("IntegraAdapters");
            // The condition holds for any non-empty code, whitespace included. In that case a
            // password is already set, so the password statement is hidden.
            string code = person.getNewPassword();
            if (!String.IsNullOrEmpty(code) || !String.IsNullOrWhiteSpace(code))
            {
                PasswordStatement.Visibility = System.Windows.Visibility.Collapsed;
            }
           
        }
        public ObservableCollection<IntegraWithElements> IntegrasWithElements { get; set; }

        public Calsavex.NIS.Common.Personnel Person { get; set; }

        public ObservableCollection<IntegraAdapter> IntegraAdapters { get; set; }


        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            displayAdditionalParametr();
        }

        /// <summary>
        /// Shows and configures numberOfDays and numberOfSchedule according to the selected user
        /// type. Nothing happens while either control is still null. Each matched case returns at
        /// once, so only the last two lines handle the remaining indexes.
        /// </summary>
        private void displayAdditionalParametr()
        {
            if (numberOfDays == null || numberOfSchedule == null)
                return;
            int index = satelUserType.cb.SelectedIndex; // <---сохраняем SelectedIndex, так как перебиваем Minimum и Maximum
                                                        //ставим интервал возможной установки дней (Актуально когда есть два поля);
            if (index == 2 || index == 3) //случай с таймером снятия и таймером шс
            {
                // Index 2 or 3 shows a single field labelled Days with range 1..255.
                numberOfDays.Visibility = System.Windows.Visibility.Visible;
                numberOfDays.textBlock_Title.Content = Translation.dictionary.Instance["Days"];
                numberOfSchedule.Visibility = System.Windows.Visibility.Collapsed;
                numberOfDays.Max = 255;
                numberOfDays.Min = 1;
                return;
            }
            if (index == 7) //случай с таймером защиты
            {
                // Index 7 shows a single field labelled Minutes with range 1..109.
                numberOfDays.Visibility = System.Windows.Visibility.Visible;
                numberOfDays.textBlock_Title.Content = Translation.dictionary.Instance["Minutes"];
                numberOfSchedule.Visibility = System.Windows.Visibility.Collapsed;
                numberOfDays.Max = 109;
                numberOfDays.Min = 1;
                return;
            }
            if (index == 10) //случай с расписанием
            {
                // Index 10 shows both fields. The first is labelled Schedule with range 1..8; the
                // second is labelled Days with range 0..254.
                numberOfDays.Visibility = System.Windows.Visibility.Visible;
                numberOfDays.textBlock_Title.Content = Translation.dictionary.Instance["Schedule"];
                numberOfDays.Min = 1;
                numberOfDays.Max = 8;
                numberOfSchedule.Min = 0;
                numberOfSchedule.Max = 254;
                numberOfSchedule.textBlock_Title.Content = Translation.dictionary.Instance["Days"];
                numberOfSchedule.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            // Any other index hides both fields.
            numberOfDays.Visibility = System.Windows.Visibility.Collapsed;
            numberOfSchedule.Visibility = System.Windows.Visibility.Collapsed;
        }


        /// <summary>
        /// Read by runAddMode as the new person's deviceId.
        /// </summary>
        private long deviceId { get; set; }

        public IList<Personnel> People
        {
            set
            {
                // Assigning the same reference raises no notification.
                if (value == _People)
                {
                    return;
                }
                _People = value;
                NotifyPropertyChanged("People");
            }
            get
            {
                return _People;
            }
        }


        /// <summary>
        /// The password is accepted only if the dialog is confirmed and the text is non-blank, 4 to
        /// 8 characters long and digits only. For example "1234" is stored, while "123" or "12a4"
        /// is ignored without any message. It is stored on Person, and FillDataAndRightsToPersonnel
        /// later copies it to every selected clone.
        /// </summary>
        private void buttonChangePass_Click(object sender, RoutedEventArgs e)
        {


            var results = string.Empty;
            if (InputPasswordCentral.ShowInput(Translation.dictionary.Instance["Password"], ref results))
                if (!string.IsNullOrWhiteSpace(results))
                    if (results.Length >= 4 && results.Length <= 8 && results.IsDigitsOnly())
                    {
                        if (Person != null)
                        {
                            Person.setNewPassword(results);
                            PasswordStatementGrid.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
        }

        /// <summary>
        /// Builds a blank person with zeroed byte arrays of lengths 8, 3 and 4 and a name made from
        /// its Id (Id 42 gives "Person42"). It then adds the person to People and enters add mode.
        /// </summary>
        private void runAddMode()
        {
            
            Personnel person = new Personnel();
            person.Id = Kernel.GetNewId();
            person.Name = "Person" + person.Id.ToString();
            person.UserLocks = new byte[8];
            person.UserRights = new byte[3];
            person.UserPartitions = new byte[4];
            person.number = 0;
            person.CardNumber = "";
            person.deviceId = deviceId;
            addMode = true;

            People.Add(person);

            // Refreshes the extra fields for the currently selected user type.
            displayAdditionalParametr();

            PasswordStatementGrid.Visibility = System.Windows.Visibility.Visible;
        }


        /// <summary>
        /// Id of the most recently started command; 0 means none. UserControl_Unloaded checks this
        /// before asking the server to stop.
        /// </summary>
        private int commandId { get; set; }

        /// <summary>
        /// Polls the server for the state of command id until it reaches a final state or stop is
        /// set. A null reply, or a reply for another id, is ignored and the state is asked again.
        /// Every label update is marshalled through the label's dispatcher because this runs on a
        /// task thread.
        /// </summary>
        private void askStateOfCommand(int id)
        {
            bool done = false;
            while (!stop && !done)
            {
                var res = Common.ClientSide.MessagesSender.Instance.AskCommandState(id);
                if (res != null && res != null && res.id == id)
                {
                    // InProgress shows the percentage; PreInProgress shows only the "Working"
                    // text.
                    if (res.commandResult == CommandResult.InProgress || res.commandResult == CommandResult.PreInProgress)
                    {
                        string progres = "";
                        if (res.commandResult == CommandResult.InProgress)
                        {
                            progres = res.progress.ToString() + " %";
                        }

                        StatusLabel.Dispatcher.Invoke(new Action(() =>
                        {
                            StatusLabel.Content = Translation.dictionary.Instance["Working"] + " " + progres;
                        }));

                        AlertLabel.Dispatcher.Invoke(new Action(() =>
                        {
                            AlertLabel.Content = "";

                        }));

                        // Waits between polls only while the command is still running.
                        System.Threading.Thread.Sleep(500);

                    }
                    else
                    {
                        // On success both labels are updated for the four listed command types.
                        // CreatePerson also leaves add mode, and CreatePersonnelOnSatel also
                        // closes the window. Other command types leave the labels as they were.
                        if (res.commandResult == CommandResult.OperationOver)
                        {
                            if (res.commandType == CommandType.CommandDownload)
                            {
                                StatusLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    StatusLabel.Content = Translation.dictionary.Instance["Complete"];

                                }));

                                AlertLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    AlertLabel.Content = "";
                                }));
                            }
                            else if (res.commandType == CommandType.CommandCreatePerson)
                            {
                                StatusLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    StatusLabel.Content = Translation.dictionary.Instance["Complete"];

                                }));

                                AlertLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    AlertLabel.Content = "";
                                }));

                                // disableAddMode changes UI elements, so it runs on the
                                // application dispatcher.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    disableAddMode();
                                }));
                               
                            }
                            else if (res.commandType == CommandType.CommandStartLearnCards)
                            {
                                StatusLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    StatusLabel.Content = Translation.dictionary.Instance["Complete"];

                                }));

                                AlertLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    AlertLabel.Content = "";
                                }));


                            }
                            else if (res.commandType == CommandType.CommandCreatePersonnelOnSatel)
                            {
                                StatusLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    StatusLabel.Content = Translation.dictionary.Instance["Complete"];
                                }));

                                AlertLabel.Dispatcher.Invoke(new Action(() =>
                                {
                                    AlertLabel.Content = "";
                                }));


                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    disableAddMode();
                                    DoClose();
                                }));
                            }
                        }
                        // On failure the status is cleared and the alert shows the server's
                        // result, cast to string.
                        if (res.commandResult == CommandResult.OperationFailed)
                        {
                            StatusLabel.Dispatcher.Invoke(new Action(() =>
                            {
                                StatusLabel.Content = "";
                            }));

                            AlertLabel.Dispatcher.Invoke(new Action(() =>
                            {
                                AlertLabel.Content = (string)res.result;
                            }));
                        }

                        // Any state other than InProgress or PreInProgress ends the loop,
                        // including states handled by neither branch above.
                        done = true;
                    }
                }

            }
            // Cleanup runs when the last poller ends, also when stop was set by Unloaded, so the
            // cursor, progress bar and form are always restored.
            if (System.Threading.Interlocked.Decrement(ref pollers) > 0)
                return;
            // Resetting to 0 keeps a later Unloaded from trying to stop a command that has already
            // finished.
            commandId = 0;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Mouse.OverrideCursor = null;
            }));
            progressBarSearch.Dispatcher.Invoke(new Action(() =>
            {
                progressBarSearch.Visibility = System.Windows.Visibility.Hidden;
            }));
            mainBorder.Dispatcher.Invoke(new Action(() =>
            {
                mainBorder.IsEnabled = true;
            }));
        }


        /// <summary>
        /// Only a PreInProgress reply starts polling; a null reply or any other result is ignored
        /// and the form stays enabled. The id is copied to a local variable so the task polls this
        /// command even if the next save in the loop overwrites commandId. The lock serialises the
        /// setup of stop, commandId and the counter.
        /// </summary>
        private void HandleCommand(Common.Comunication.MessageTransfer msgTransfer)
        {
            if (msgTransfer != null && msgTransfer.commandResult == CommandResult.PreInProgress)
            {
                lock (this)
                {
                    stop = false;
                    commandId = msgTransfer.id;
                    Mouse.OverrideCursor = Cursors.Wait;
                    progressBarSearch.Visibility = System.Windows.Visibility.Visible;
                    mainBorder.IsEnabled = false;
                    var id = commandId;
                    System.Threading.Interlocked.Increment(ref pollers);
                    Task.Factory.StartNew(() => { askStateOfCommand(id); });
                }
            }
        }

        /// <summary>
        /// Leaves add mode and hides the password prompt; askStateOfCommand calls it when a create
        /// command completes.
        /// </summary>
        private void disableAddMode()
        {
            addMode = false;
            PasswordStatementGrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The new value arrives as the sender, boxed as Int64; other sender types are ignored.
        /// Example: 1099511627776 shows the card statement, while 1099511627775 hides it.
        /// </summary>
        private void UserCardNumberControl_ValueChanged(object sender, EventArgs e)
        {
            if (sender is Int64)
            {
                var val = ((Int64)sender);
                if(val > 1099511627775)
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
        /// Acts only while a command is running. Setting stop ends the polling loops, and their
        /// cleanup then restores the UI.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (commandId != 0)
            {
                this.stop = true;
                Common.ClientSide.MessagesSender.Instance.StopCommand(commandId);
            }
        }

        /// <summary>
        /// Closes the window without sending anything.
        /// </summary>
        private void CancelButton(object sender, RoutedEventArgs e)
        {
            DoClose();
        }
        /// <summary>
        /// Rebuilt from scratch on every save.
        /// </summary>
        internal List<Personnel> PersonnelToSave { get; set; }

        /// <summary>
        /// Includes an integra only if its adapter is checked and it is connected. Example: with
        /// three integras, two checked and one of those disconnected, only one person is collected.
        /// The id query is deferred, so it reads the current checkbox states each time Contains
        /// runs.
        /// </summary>
        private void CreatePersonnelToSave()
        {
            PersonnelToSave.Clear();
            var id = IntegraAdapters.Where(x => x.IsChecked).Select(x => x.Id);
            foreach (var integra in IntegrasWithElements)
            {
                if (id.Contains(integra.Integra.Id) && integra.Integra.IsConnected)
                {
                    FillDataAndRightsToPersonnel(integra);
                    this.PersonnelToSave.Add(integra.Person);
                }

            }
        }

        /// <summary>
        /// Copies the template's name, password, card, type, times and every rights flag into the
        /// clone. The clone's Id and deviceId stay as the constructor set them.
        /// </summary>
        private void FillDataAndRightsToPersonnel(IntegraWithElements integra)
        {
            integra.Person.Name = Person.Name;
            integra.Person.setNewPassword(Person.getNewPassword());
            integra.Person.cardNumber = Person.cardNumber;

            integra.Person.typePerson = Person.typePerson;
            integra.Person.time = Person.time;
            integra.Person.temptime = Person.temptime;
            integra.Person.armingRights = Person.armingRights;
            integra.Person.disarmingRights = Person.disarmingRights;
            integra.Person.alarmClearingInOwnPartitionsRights = Person.alarmClearingInOwnPartitionsRights;
            integra.Person.alarmClearingInOwnObjectRights = Person.alarmClearingInOwnObjectRights;
            integra.Person.alarmClearingInWholeSystemRights = Person.alarmClearingInWholeSystemRights;
            integra.Person.armDeferringRights = Person.armDeferringRights;
            integra.Person.codeChangingRights = Person.codeChangingRights;
            integra.Person.usersEditingRights = Person.usersEditingRights;
            integra.Person.zonesBypassingRights = Person.zonesBypassingRights;
            integra.Person.clockSettingRights = Person.clockSettingRights;
            integra.Person.troublesViewingRights = Person.troublesViewingRights;
            integra.Person.eventsViewingRights = Person.eventsViewingRights;
            integra.Person.zonesResettingRights = Person.zonesResettingRights;
            integra.Person.optionsChangingRights = Person.optionsChangingRights;
            integra.Person.testsRights = Person.testsRights;
            integra.Person.downloadingRights = Person.downloadingRights;
            integra.Person.canAlwaysDisarmRights = Person.canAlwaysDisarmRights;
            integra.Person.voiceMessagingClearingRights = Person.voiceMessagingClearingRights;
            integra.Person.guardXusingRights = Person.guardXusingRights;
            integra.Person.accessToTemporaryBlockedPartitionsRights = Person.accessToTemporaryBlockedPartitionsRights;
            integra.Person.entering1stCodeRights = Person.entering1stCodeRights;
            integra.Person.entering2ndCodeRights = Person.entering2ndCodeRights;
            integra.Person.outputsControlRights = Person.outputsControlRights;
            integra.Person.clearingLatchedOutputsRights = Person.clearingLatchedOutputsRights;
            integra.Person.zoneIsolating = Person.zoneIsolating;
            integra.Person.simpleUser = Person.simpleUser;
            integra.Person.masterUser = Person.masterUser;
        }

        /// <summary>
        /// Refuses to save in read-only mode. Otherwise it sends one create command per collected
        /// person and handles each reply separately, so several polling tasks can run at once and
        /// are tracked by pollers.
        /// </summary>
        private void SaveButton(object sender, RoutedEventArgs e)
        {
            //1. Собираем PersonnelToSave  после нажатия кнопки
            if (ClientMethods.CheckServerReadOnlyMode())
            {
                ClientMethods.ShowMessageWindow(Translation.Texts.ReadOnlyMode);
                return;
            }
                
            CreatePersonnelToSave();
            //2. Передаем их для записи

            foreach (var item in PersonnelToSave)
            {
                var res = Calsavex.NIS.Common.ClientSide.MessagesSender.Instance.SetCommmandCreatePerson(item);
                HandleCommand(res);
            }
        }

    }

    /// <summary>
    /// Checkbox row for one integra. Id and Name are copied once at construction, and IsChecked is
    /// bound from the UI.
    /// </summary>
    public class IntegraAdapter
    {
        public long Id { get; private set; }
        public string Name { get; private set; }

        public bool IsChecked { get; set; }
        public IntegraAdapter(Calsavex.NIS.Common.IntegraEthn integra)
        {
            this.Id = integra.Id;
            this.Name = integra.Name;


        }

    }

}
