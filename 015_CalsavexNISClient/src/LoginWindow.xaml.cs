/*
 * Drives the client login screen: it takes credentials, sends them to the server through
 * LoginTry.Do, and turns the result into a translated message, a settings-icon colour and, when
 * the server is newer, an offer to update the client. The constructor can log in automatically
 * with stored credentials and keeps asking to retry while the server is unreachable, restarting or
 * restoring backups. DoLogin is the single path shared by manual, automatic and external logins.
 * After each attempt the input fields are locked until a two-second timer re-enables them.
 * CanShutdown decides whether closing this window shuts the whole application down.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Translation;
using Utilities;
using Utilities.Communication;
using LogSectionType = Utilities.Enums.LogSectionType;
using LogType = Utilities.Enums.LogsType;

namespace Calsavex.NIS.Client
{
    public partial class LoginWindow : ToolWindowBase
    {
        /// <summary>
        /// Set by DoLogin: false only after BadLoginPassword, and picks the orange rather than the
        /// black settings icon.
        /// </summary>
        bool changeSettingsNeeded = false;
        /// <summary>
        /// Cleared at the start of each DoLogin and set only when the server reports a newer
        /// version than the client.
        /// </summary>
        bool updateClientNeeded = false;
        private LoggedUser CurrentLoggedUser => LoggedUser.Instance;
        /// <summary>
        /// One-shot lockout timer: DoLogin starts it and timer1_Tick stops it, so the fields stay
        /// disabled for about two seconds per attempt.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Starts as CantConnectToServer, so SetErrorText has a connection message before any
        /// attempt is made.
        /// </summary>
        private LoginResult loginResult = LoginResult.CantConnectToServer;

        public LoginWindow()
            : this(true)
        {
        }

        /// <summary>
        /// Stays false while the constructor runs and is set true at its end; ShowLoginWindow sets
        /// it false on the old window so replacing it does not end the application.
        /// </summary>
        internal bool CanShutdown { get; set; } = false;

        private void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = false;
            Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Global: " + e.Exception.StackTrace.ToString(), e.Exception);
        }

        public LoginWindow(bool autoLoginIfSet)
        {
            InitializeComponent();

            timer.Interval = TimeSpan.FromSeconds(2);
            timer.Tick += timer1_Tick;

            // The stored password is passed to DoLogin unchanged, while Login hashes what the user
            // typed.
            if (autoLoginIfSet && ClientSide.Instance.AutoLogin)
            {
                DoLogin(ClientSide.Instance.UserName, ClientSide.Instance.Password);

                // These three results are treated as temporary, so the user is offered retries;
                // any other failure is shown once.
                if (loginResult == LoginResult.CantConnectToServer
                || loginResult == LoginResult.ServerIsRestartingItsService
                || loginResult == LoginResult.ServerIsRestoringBackups)
                {
                    // Computed once, so every retry prompt repeats the text of the first failure.
                    var info = SetErrorText();
                    // The loop also ends when a retry returns a result outside the three temporary
                    // ones, leaving the message DoLogin wrote in the label.
                    while (loginResult == LoginResult.CantConnectToServer
                        || loginResult == LoginResult.ServerIsRestartingItsService
                        || loginResult == LoginResult.ServerIsRestoringBackups)
                    {
                        var result = MessageWindow.Show(info + Environment.NewLine + dictionary.Instance["ContinueAutologin?"], dictionary.Instance["AutologinFailed"], MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            DoLogin(ClientSide.Instance.UserName, ClientSide.Instance.Password);

                            if (loginResult == LoginResult.Ok)
                                break;
                        }
                        else
                        {
                            // On No the username is prefilled and the first failure text shown, so
                            // the user can finish logging in by hand.
                            textBox_Login.Value = ClientSide.Instance.UserName;
                            label_loginFailed.Text = info;
                            break;
                        }
                    }
                }
                else
                {
                    textBox_Login.Value = ClientSide.Instance.UserName;
                    label_loginFailed.Text = SetErrorText();
                }
            }
            SetStrings();
            textBox_Login.textBox_Value.Focus();

            // Set last, so after this point closing the window ends the application through
            // LoginWindow_Closed.
            CanShutdown = true;
        }

        /// <summary>
        /// Returns true if client version is older than server version
        /// </summary>
        private static bool IsServerVersionHigher(string serverVer, string clientVer)
        {
            // With parsed values 2.1 and 2.0.5, Version comparison makes 2.1 greater and the
            // method returns true; equal versions return false.
            Version serverVersion = Common.Tools.ParseVersion(serverVer);
            Version clientVersion = Common.Tools.ParseVersion(clientVer);
            return serverVersion > clientVersion;
        }

        #region Functions

        private void SetStrings()
        {
            Title = Kernel.AppName + " " + Kernel.Version;
            button_exit.Content = dictionary.Instance["Exit"];
            button_login.Content = dictionary.Instance["Log in"];
            textBox_Login.textBlock_Title.Content = dictionary.Instance["Login"];
            textBox_Password.textBlock_Title.Content = dictionary.Instance["Password"];
        } // SetStrings()

        private void button_login_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void button_exit_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        #endregion

        #region Functions

        private void Login()
        {
            var passMD5 = N_MD5.EncodePassword(textBox_Password.Value);

            DoLogin(textBox_Login.Value, passMD5);
        }

        public void DoAutoLogin(string user, string passMD5)
        {
            DoLogin(user, passMD5);
        }


        #endregion // Functions

        /// <summary>
        /// Maps the current loginResult to a translated message; any result not listed here, Ok
        /// included, gives the "Unknown error" text.
        /// </summary>
        private string SetErrorText()
        {
            string text = "";
            if (loginResult == LoginResult.DifferentVersion)
            {
                // Also stores the server version in ServerVersion as a side effect.
                ServerVersion = ClientSide.Instance.ServerVersion;
                // The server version is appended only when both versions are known and the
                // server's is higher; otherwise the plain version-mismatch text is used.
                if (ServerVersion != null && ClientSide.Instance.ClientVersion != null
                    && IsServerVersionHigher(ServerVersion, ClientSide.Instance.ClientVersion))
                {
                    text = dictionary.Instance["DifferentVersionServerVersionIs"] + " " + ServerVersion;
                }
                else
                {
                    text = dictionary.Instance["DifferentVersion"];
                }
            }
            else if (loginResult == LoginResult.CantConnectToServer)
            {
                text = dictionary.Instance["Can't connect to server."];
            }
            else if (loginResult == LoginResult.ServerEncryptionIsNotExpected)
            {
                text = dictionary.Instance["Can't connect to server due to encryption setting error."];
            }
            else if (loginResult == LoginResult.DecryptError)
            {
                text = dictionary.Instance["Can't connect to server due to encryption key error."];
            }
            else if (loginResult == LoginResult.TooManyClientsConnected)
            {
                text = dictionary.Instance["Excessive number of client stations connected to the program - exceed the limit specified in the license."];
            }
            else if (loginResult == LoginResult.ServerIsRestartingItsService)
            {
                text = dictionary.Instance["Server is already running"];
            }
            else if (loginResult == LoginResult.ServerIsRestoringBackups)
            {
                text = dictionary.Instance["Server is restoring backup"];
            }
            else if (loginResult == LoginResult.BadLoginPassword)
            {
                text = dictionary.Instance["Bad login or password"];
            }
            else
            {
                text = dictionary.Instance["Unknown error"];
            }

            return text;
        }

        private void DoLogin(string user, string passMD5)
        {
            // Hands ShowLoginWindow to GlobalMethods.Initialize before each attempt.
            GlobalMethods.Initialize(ShowLoginWindow);

            this.updateClientNeeded = false;
            loginResult = QUASAREN2_Windows.LoginTry.Do(user, passMD5);

            if (loginResult == LoginResult.Ok)
            {
                LogsTools.AddLog("Client - Initailazing:", LogSectionType.Login, LogType.Info);
                // On success the window is hidden rather than closed, so closing it later can
                // still shut the application down.
                Visibility = Visibility.Hidden;
                Visualization.Instance.StartBuffers();

                Visualization.Instance.OpenStartupPanelsAndWindowsForCurrentUser();
                LogsTools.AddLog("Client - Downloaded configuration", LogSectionType.Login, LogType.Info);

                //Sleeper
                Calsavex.NIS.Common.Tools.DispatcherInvoke(() =>
                {
                    if (CurrentLoggedUser.EnabledSleeper)
                    {
                        Calsavex.NIS.Client.Sleeper.SleeperRun.Instance.Start();
                    }
                }, DispatcherPriority.Send);
            }

            // Only a bad login or password leaves the settings icon black; every other result
            // marks the settings as worth checking.
            if (loginResult == LoginResult.BadLoginPassword)
            {
                label_loginFailed.Text = dictionary.Instance["Bad login or password"];
                changeSettingsNeeded = false;
            }
            else
            {
                changeSettingsNeeded = true;
                if (loginResult == LoginResult.DifferentVersion)
                {
                    ServerVersion = ClientSide.Instance.ServerVersion;
                    if (ServerVersion != null && ClientSide.Instance.ClientVersion != null
                    && IsServerVersionHigher(ServerVersion, ClientSide.Instance.ClientVersion))
                    {
                        updateClientNeeded = true;
                    }
                    label_loginFailed.Text = SetErrorText();
                }
                else
                {
                    label_loginFailed.Text = SetErrorText();
                }
            }

            // Runs after every attempt: the message is shown and both fields stay disabled until
            // timer1_Tick.
            label_loginFailed.Visibility = Visibility.Visible;
            textBox_Login.IsEnabled = false;
            textBox_Password.IsEnabled = false;

            timer.Start();

            var source = "login_configBlack";
            if (changeSettingsNeeded)
                source = "login_configOrange";
            img_settings.Source = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromUri("Client", source);

            if (updateClientNeeded)
            {
                LogsTools.AddLog("Client - UpdateClient", LogSectionType.Login, LogType.Info);
                // Queued on the dispatcher, so the update prompt appears only after DoLogin has
                // finished updating the window.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    askIfUpdate();
                }));
            }
            LogsTools.AddLog("Client  - Ready", LogSectionType.Login, LogType.Info);
        }

        /// <summary>
        /// Offers an update only when the updater reports it can download and the user answers Yes;
        /// otherwise nothing happens.
        /// </summary>
        private void askIfUpdate()
        {
            var updater = new global::Client.Core.ClientUpdater.ClientUpdaterBase();
            if (updater.CanDownload() && MessageWindow.Show(dictionary.Instance["DoYouWantToUpdateTheApplication"], MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The completion flag is passed to OnUpdateDownloadCompleted as failed, and the
                // handler is moved onto the dispatcher before it touches the window.
                updater.DownloadCompleted += new EventHandler<bool>((s, e) =>
                {
                    Common.Tools.DispatcherBeginInvoke(() => OnUpdateDownloadCompleted(e), System.Windows.Threading.DispatcherPriority.Normal);
                });
                updater.StartDownloadUpdate();
                // The window is blocked while the download runs and is released only by
                // OnUpdateDownloadCompleted.
                Waiting(true);
            }
        }

        /// <summary>
        /// A failed download unblocks the window so the user can retry; a successful one closes the
        /// window.
        /// </summary>
        private void OnUpdateDownloadCompleted(bool failed)
        {
            if (failed)
            {
                Waiting(false);
                MessageWindow.Show(dictionary.Instance["TryAgain"], dictionary.Instance["Error"]);
            }
            else
            {
                DoClose();
            }
        }

        /// <summary>
        /// Disables the whole window, shows the progress bar and forces the wait cursor; passing
        /// false undoes all three.
        /// </summary>
        private void Waiting(bool enable)
        {
            this.IsEnabled = !enable;
            updateProggresBar.Visibility = enable ? Visibility.Visible : Visibility.Collapsed;
            System.Windows.Input.Mouse.OverrideCursor = enable ? System.Windows.Input.Cursors.Wait : null;
        }


        private string ServerVersion { get; set; }

        /// <summary>
        /// Stops the timer first, so the tick fires once per started lockout.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            textBox_Login.IsEnabled = true;
            textBox_Password.IsEnabled = true;

        }

        /// <summary>
        /// Enter logs in with the typed credentials, the same as the login button; Escape closes
        /// the window, the same as the exit button.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Login();
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                DoClose();
            }
        }

        private void LoginWindow_Closed(object sender, EventArgs e)
        {
            if (CanShutdown)
                System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Closes the first open LoginWindow with CanShutdown cleared so the application keeps
        /// running, then opens a new one without auto-login.
        /// </summary>
        private void ShowLoginWindow()
        {
            foreach (var window in Application.Current.Windows)
            {
                if (window is LoginWindow loginWindow)
                {
                    loginWindow.CanShutdown = false;
                    loginWindow.DoClose();
                    break;
                }
            }

            LoginWindow newLogin = new LoginWindow(false);
            newLogin.Show();
        }



        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            // Hides the last login message before the settings dialog opens.
            label_loginFailed.Visibility = Visibility.Hidden;
            Calsavex.NIS.Client.Show.DialogWindow(new ConfigClientSettings(true));
        }

    }
}
