using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Calsavex.NIS.Client.Permissions.Saik
{
    /// <summary>
    /// Base of the SAIK screens: the server they work on, the lists they share (persons, employee
    /// groups, timezones) and the server commands they start. A command is polled until it ends,
    /// and its result goes to OnCommandResult, on the polling thread.
    /// </summary>
    internal class SaikBaseViewModel : ValidatableViewModelBase
    {
        private volatile bool stopAsking;

        public SaikBaseViewModel(INavigator navigator, long serverId, string serverName) : base(navigator)
        {
            ServerId = serverId;
            ServerName = serverName;
            OSaikPersons = new ObservableCollection<SaikPersonBaseViewModel>();
            ErrorsChanged += OnErrorsChanged;
        }

        public long ServerId { get; set; }
        public string ServerName { get; set; }
        public ObservableCollection<SaikPersonBaseViewModel> OSaikPersons { get; set; }
        public List<SaikEmployeeGroup> oldGroupsFromServer { get; set; }
        public List<SaikTimeZone> oldTimezonesFromServer { get; set; }

        /// <summary>
        /// A plain operator (UserType.User) may look at the SAIK lists but not change them.
        /// </summary>
        public bool CanManageEmployees => LoggedUser.Instance.Type != UserType.User;
        public bool CanAssignEmployePermissions => LoggedUser.Instance.Type != UserType.User;

        public virtual bool HasAnyError { get { return HasErrors; } }
        public virtual void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e) { }
        public virtual void OnCommandResult(MessageTransfer msgTransfer) { }
        public virtual void OnCommandEnd() { }

        /// <summary>
        /// A command the server took (waiting or working) is polled every half second; any other
        /// reply, null included, goes to OnCommandResult at once.
        /// </summary>
        protected void HandleCommand(MessageTransfer msgTransfer)
        {
            if (msgTransfer != null && (msgTransfer.commandResult == CommandResult.initialState || msgTransfer.commandResult == CommandResult.isWorking))
            {
                stopAsking = false;
                int commandId = msgTransfer.id;
                Task.Factory.StartNew(() => AskStateOfCommand(commandId));
            }
            else
            {
                OnCommandResult(msgTransfer);
            }
        }

        protected void StopAskingForCommand()
        {
            stopAsking = true;
        }

        private void AskStateOfCommand(int commandId)
        {
            while (!stopAsking)
            {
                MessageTransfer state = MessagesSender.Instance.AskCommandState(commandId);
                // A missing reply, or one for another command, is a communication error.
                if (state == null || state.id != commandId)
                {
                    OnCommandResult(null);
                    return;
                }
                if (state.commandResult != CommandResult.initialState && state.commandResult != CommandResult.isWorking)
                {
                    OnCommandResult(state);
                    return;
                }
                Thread.Sleep(500);
            }
        }

        public void ShowError(string result)
        {
            MessageWindow.Show(result, Translation.dictionary.Instance["Error"], System.Windows.MessageBoxButton.OK);
        }

        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> property)
        {
            return SetProperty(ref storage, value, ((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// The entry whose key is the given one, or null.
        /// </summary>
        public static Tuple<T, string> GetTupleFromList<T>(T key, IEnumerable<Tuple<T, string>> list)
        {
            return list.FirstOrDefault(x => Equals(x.Item1, key));
        }

        protected static bool IsObservableColletionEmpty<T>(ObservableCollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
