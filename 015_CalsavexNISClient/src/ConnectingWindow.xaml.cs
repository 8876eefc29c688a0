/*
 * Runs one login attempt with a stored or supplied user name and encoded password, then reports
 * success through the AttemptFinished event. Callers construct the window, subscribe to
 * AttemptFinished, then call TryConnect. Both constructors go through Init, which loads the XAML
 * and sets the hidden window as owner.
 */
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows;
using Utilities.Communication;

namespace Calsavex.NIS.Client
{
    public partial class ConnectingWindow : NotClosingWindow
    {
        internal LoginResult LoginResult { get; private set; }
        private string login;
        private string encodedPass;

        internal ConnectingWindow()
        {
            // Reuses the credentials already held by LoggedUser, so it is used after a login has
            // taken place.
            Init(LoggedUser.Instance.Login, LoggedUser.Instance.EncodedPass);
            this.SetOnCenter(MainWindows.Instance.FirstScreenNb());
        }
        internal ConnectingWindow(string userName, string passMD5)
        {
            Init(userName, passMD5);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        private void Init(string userName, string passMD5)
        {
            InitializeComponent();
            login = userName;
            encodedPass = passMD5;
            Owner = BaseClientApp.HiddenWindow;
        }
        internal async void TryConnect()
        {

            // The await resumes on the captured context, so when TryConnect is called from the UI
            // thread, the event is raised there.
            LoginResult = await DoLoginAsync();
            bool hasSucceeded = LoginResult == LoginResult.Success;
            RaiseAttemptFinished(hasSucceeded);
        }
        private System.Threading.Tasks.Task<LoginResult> DoLoginAsync()
        {
            // Wraps the blocking TryLogin call in a task that the caller starts explicitly, so the
            // login runs off the awaiting thread.
            var task = new System.Threading.Tasks.Task<LoginResult>(() =>
            {
                return ClientSide.Instance.TryLogin(login, encodedPass);
            });
            task.Start();
            return task;
        }

        internal event EventHandler<bool> AttemptFinished;
        private void RaiseAttemptFinished(bool hasSucceeded)
        {
            // With no subscribers the result is stored in LoginResult only.
            AttemptFinished?.Invoke(this, hasSucceeded);
        }
    }
}
