/*
 * Builds the editing state for a condition on application log events: a fixed list of log types
 * with their descriptions, and one selectable adapter per user. Choosing a log type through
 * SelectedLogApp affects the users. For exit, login and logout types it unchecks and disables
 * every user, and for any other type it re-enables them. Initialize replays a stored
 * AppEventCondition through the same setter. GetConditions then turns the chosen type and the
 * checked users into a flat token list, placing the selected operator between per-user conditions.
 */
using Logs;
using Logs.Enum;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;

namespace Calsavex.NIS.Client.ActionTriggers
{
    class ApplicationConditionViewModel : ConditionViewModelBase
    {
        /// <summary>
        /// Backing field for SelectedLogApp. It stays null until a type is chosen, and while it is
        /// null GetConditions returns an empty list.
        /// </summary>
        private Tuple<LogType, string> selectedLogApp;

        /// <summary>
        /// LogsApp is built before the user adapters. A null or empty user list gives an empty
        /// adapter list rather than null.
        /// </summary>
        public ApplicationConditionViewModel(List<User> users)
        {
            this.LogsApp = CreateLogsApp();
            this.UsersAdapters = ApplicationConditionViewModel.CreateUserAdapters(users);
        }

        public List<UserAdapter> UsersAdapters { get; private set; }
        public List<Tuple<LogType, string>> LogsApp { get; private set; }

        public override List<ConditionToken> GetConditions()
        {
            List<ConditionToken> tokens = new List<ConditionToken>();

            this.SaveLogsApp(tokens);

            return tokens;
        }

        public Tuple<LogType, string> SelectedLogApp
        {
            get { return this.selectedLogApp; }
            // Disabling users here is what lets SaveLogsApp emit one user-less condition for these
            // three types. Switching back to another type only re-enables the adapters and leaves
            // them unchecked.
            set
            {
                if (value.Item1 == LogType.ExitProg || value.Item1 == LogType.LoginSystem || value.Item1 == LogType.LogoutSystem)
                {
                    foreach (UserAdapter ua in this.UsersAdapters)
                    {
                        ua.IsChecked = false;
                        ua.IsEnabled = false;

                    }
                    SetProperty(ref selectedLogApp, value);
                }
                else
                {
                    foreach (UserAdapter ua in this.UsersAdapters)
                    {
                        ua.IsEnabled = true;

                    }
                    SetProperty(ref selectedLogApp, value);
                }
            }
        }

        /// <summary>
        /// Rebuilds the editor from a stored condition. The log type is looked up by value in
        /// LogsApp and applied through SelectedLogApp, so the enable rules run; a type not in
        /// LogsApp leaves the selection unchanged. Earlier checks on other users are not cleared,
        /// so the stored user is added to whatever is already checked.
        /// </summary>
        public void Initialize(AppEventCondition eventAppCondition)
        {
            var selLog = GetTupleFromList<LogType>(eventAppCondition.ActivateLogType, this.LogsApp);
            if (selLog != null)
            {
                this.SelectedLogApp = selLog;
            }

            foreach (UserAdapter ua in this.UsersAdapters)
            {
                // For exit, login and logout types the stored user id is ignored, and every
                // adapter is unchecked and disabled.
                if (eventAppCondition.ActivateLogType == LogType.ExitProg || eventAppCondition.ActivateLogType == LogType.LoginSystem || eventAppCondition.ActivateLogType == LogType.LogoutSystem)
                {
                    ua.IsChecked = false;
                    ua.IsEnabled = false;
                }
                else if (ua.Id == eventAppCondition.IdUser)
                {
                    ua.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Appends one AppEventCondition per checked user, in adapter order, with the operator
        /// after every user but the last. Example with three checked users and an operator
        /// selected: cond(A), op, cond(B), op, cond(C). With exactly one checked user the operator
        /// is still appended after its condition. When no operator is selected, no operator tokens
        /// are added.
        /// </summary>
        private void SaveLogsApp(List<ConditionToken> tokens)
        {
            if (this.SelectedLogApp != null)
            {
                List<UserAdapter> userAdapters = new List<UserAdapter>();
                if (this.UsersAdapters != null)
                {
                    foreach (UserAdapter ua in this.UsersAdapters)
                    {
                        if (ua.IsChecked)
                        {
                            userAdapters.Add(ua);
                        }
                    }
                    if (userAdapters != null)
                    {
                        int userAdapterCount = userAdapters.Count;
                        if (userAdapterCount > 0)
                        {
                            for (int i = 0; i < userAdapterCount; i++)
                            {
                                AppEventCondition evCond = new AppEventCondition(userAdapters[i].Id, this.SelectedLogApp.Item1);
                                tokens.Add(evCond);

                                if (i < userAdapterCount - 1 || userAdapterCount == 1)
                                {
                                    if (this.SelectedOperator != null)
                                    {
                                        tokens.Add(this.SelectedOperator.Item1);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no user checked, only exit, login and logout produce a token,
                            // and it carries user id -1. Any other type with no users checked
                            // yields no tokens.
                            if (SelectedLogApp.Item1 == LogType.ExitProg || SelectedLogApp.Item1 == LogType.LoginSystem || SelectedLogApp.Item1 == LogType.LogoutSystem)
                            {
                                AppEventCondition evCond = new AppEventCondition(-1, this.SelectedLogApp.Item1);
                                tokens.Add(evCond);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Wraps each user in a UserAdapter, keeping the input order.
        /// </summary>
        private static List<UserAdapter> CreateUserAdapters(List<User> usersList)
        {
            List<UserAdapter> userAdapterList = new List<UserAdapter>();
            if (usersList != null && usersList.Count > 0)
            {
                foreach (User u in usersList)
                {
                    userAdapterList.Add(new UserAdapter(u));
                }
            }
            return userAdapterList;
        }

        /// <summary>
        /// Returns a new list on each call, pairing fourteen log types with their
        /// Log.GetTypeDescription text. Initialize can only select stored types that appear here.
        /// </summary>
        public static List<Tuple<LogType, string>> CreateLogsApp()
        {
            return new List<Tuple<LogType, string>>()
            {
                new Tuple<LogType, string>(LogType.Edit, Log.GetTypeDescription(LogType.Edit)),
                new Tuple<LogType, string>(LogType.Add, Log.GetTypeDescription(LogType.Add)),
                new Tuple<LogType, string>(LogType.Remove, Log.GetTypeDescription(LogType.Remove)),
                new Tuple<LogType, string>(LogType.View, Log.GetTypeDescription(LogType.View)),
                new Tuple<LogType, string>(LogType.PlaySound, Log.GetTypeDescription(LogType.PlaySound)),
                new Tuple<LogType, string>(LogType.StopSound, Log.GetTypeDescription(LogType.StopSound)),
                new Tuple<LogType, string>(LogType.ExportToExcel, Log.GetTypeDescription(LogType.ExportToExcel)),
                new Tuple<LogType, string>(LogType.ExitProg, Log.GetTypeDescription(LogType.ExitProg)),
                new Tuple<LogType, string>(LogType.AvailablePrg, Log.GetTypeDescription(LogType.AvailablePrg)),
                new Tuple<LogType, string>(LogType.LoginSystem, Log.GetTypeDescription(LogType.LoginSystem)),
                new Tuple<LogType, string>(LogType.LogoutSystem, Log.GetTypeDescription(LogType.LogoutSystem)),
                new Tuple<LogType, string>(LogType.RenewSession, Log.GetTypeDescription(LogType.RenewSession)),
                new Tuple<LogType, string>(LogType.LicenseExpired, Log.GetTypeDescription(LogType.LicenseExpired)),
                new Tuple<LogType, string>(LogType.LicenseRenewed, Log.GetTypeDescription(LogType.LicenseRenewed)),
             };
        }
    }
}
