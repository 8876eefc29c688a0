using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Seldelor.Utilities.Bindable;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Translation;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
    /// <summary>
    /// One user of a Calteto lock server on the permissions screen: the fields of its record, its
    /// permission lists and the key commands (add, update, cancel a key) that the server carries
    /// out on the lock system. CaltetoPermissionViewModel listens to its notifications:
    /// ButtonsEnabled enables Save, IsBanned saves at once, HasError blocks the selection and
    /// ToReload, raised when a key command ends, reloads the list.
    /// </summary>
    class CaltetoPersonViewModel : SimpleViewModelWithValidation
    {
        private readonly bool _caltetoOffline;

        public CaltetoPersonViewModel(CaltetoPerson person, bool caltetoOffline)
        {
            Person = person;
            _caltetoOffline = caltetoOffline;
            PersonPermissions = new CaltetoPersonPermissionsViewModel(person, caltetoOffline);
            PersonPermissions.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "HasError")
                    OnPropertyChanged("HasError");
            };
            foreach (var permissions in new[] { PersonPermissions.DoorPermissions, PersonPermissions.UserLevelPermissions,
                PersonPermissions.ZonePermissions, PersonPermissions.LocationPermissions, PersonPermissions.FunctionPermissions })
            {
                permissions.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "SaveButtonEnabled")
                        OnPropertyChanged("ButtonsEnabled");
                };
            }
            AddKeyCommand = new RelayCommand(o => SendKeyCommand(CommandType.caltetoAddKey), CanUseKey);
            UpdateKeyCommand = new RelayCommand(o => SendKeyCommand(CommandType.caltetoUpdateKey), CanUseKey);
            CancelKeyCommand = new RelayCommand(o => SendKeyCommand(CommandType.caltetoCancelKey), CanUseKey);
        }

        public CaltetoPerson Person { get; private set; }
        public CaltetoPersonPermissionsViewModel PersonPermissions { get; private set; }

        public RelayCommand AddKeyCommand { get; private set; }
        public RelayCommand UpdateKeyCommand { get; private set; }
        public RelayCommand CancelKeyCommand { get; private set; }

        public bool ButtonsEnabled => !_caltetoOffline;
        public bool HasError => PersonPermissions.HasError;

        public string FirstName
        {
            get => Person.FirstName;
            set { Person.FirstName = value; OnEdited(); }
        }

        public string LastName
        {
            get => Person.LastName;
            set { Person.LastName = value; OnEdited(); }
        }

        public DateTime UserActivation
        {
            get => Person.UserActivation;
            set { Person.UserActivation = value; OnEdited(); }
        }

        public DateTime UserExpiration
        {
            get => Person.UserExpiration;
            set { Person.UserExpiration = value; OnEdited(); }
        }

        /// <summary>
        /// The ban lives in the lock database record only, which CompareTo does not look at, so a
        /// change marks the person modified itself.
        /// </summary>
        public bool IsBanned
        {
            get => Person.CaltetoUser != null && Person.CaltetoUser.IsBanned;
            set
            {
                if (Person.CaltetoUser == null || Person.CaltetoUser.IsBanned == value)
                    return;
                Person.CaltetoUser.IsBanned = value;
                if (Person.Changed == PersonModified.NoChange)
                    Person.Changed = PersonModified.Modified;
                OnPropertyChanged();
            }
        }

        private void OnEdited([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
            OnPropertyChanged("ButtonsEnabled");
        }

        /// <summary>
        /// Keys are written for a person the lock system knows, which a new person is not until it
        /// is saved.
        /// </summary>
        private bool CanUseKey(object parameter)
        {
            return !_caltetoOffline && Person.Changed != PersonModified.New;
        }

        private void SendKeyCommand(CommandType commandType)
        {
            MessageTransfer msgTransfer = MessagesSender.Instance.SetCommandCaltetoKey(commandType, Person.Id);
            if (msgTransfer != null && (msgTransfer.commandResult == CommandResult.initialState || msgTransfer.commandResult == CommandResult.isWorking))
            {
                int commandId = msgTransfer.id;
                Task.Factory.StartNew(() => AskStateOfCommand(commandId));
            }
            else
            {
                ShowResult(msgTransfer);
            }
        }

        private void AskStateOfCommand(int id)
        {
            while (true)
            {
                MessageTransfer msgTransfer = MessagesSender.Instance.AskCommandState(id);
                if (msgTransfer != null && msgTransfer.id == id &&
                    (msgTransfer.commandResult == CommandResult.initialState || msgTransfer.commandResult == CommandResult.isWorking))
                {
                    Thread.Sleep(500);
                    continue;
                }
                Application.Current.Dispatcher.Invoke(new Action(() => ShowResult(msgTransfer != null && msgTransfer.id == id ? msgTransfer : null)));
                return;
            }
        }

        /// <summary>
        /// A finished command returns the person's id; any other result is the lock system's
        /// message.
        /// </summary>
        private void ShowResult(MessageTransfer msgTransfer)
        {
            if (msgTransfer == null)
            {
                MessageWindow.Show(dictionary.Instance["Communication error"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (msgTransfer.commandResult == CommandResult.isFinish && msgTransfer.result is long)
            {
                OnPropertyChanged("ToReload");
            }
            else
            {
                MessageWindow.Show("CALTETO " + msgTransfer.result, dictionary.Instance["Error"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
