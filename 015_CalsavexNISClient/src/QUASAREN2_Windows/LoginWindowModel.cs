/*
 * Holds the login form's fields and turns login attempts into error text and window changes. The
 * constructor reads the first entry of the local server list and logs in with it at once if its
 * Autologin flag is set. Try_Login hashes the typed password, points ClientSide at the chosen
 * server and runs LoginTry. Both paths pass the result to UpdateStatus. On success it opens the
 * startup panels and hides login windows. On failure it sets LastError and starts a two-second
 * lock, during which Try_Login returns false.
 */
using Calsavex.NIS.Client.QUASAREN2_Windows;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using Translation;

namespace Calsavex.NIS.Client.QUASAREN2_Windows
{
    public class LoginWindowModel
    {
        public delegate void LoginErrorHandler();
        public delegate void LoginActiveHandler();
        public event LoginErrorHandler LoginErrorEvent;
        public event LoginActiveHandler LoginActive;
        public string Login = "";
        public string Password = "";
        public string LastError = "";

        /// <summary>
        /// Set by LockWindow for two seconds after a failed login; while it is true, Try_Login
        /// returns false without contacting the server.
        /// </summary>
        private bool IsLoginLocked = false;

        public bool IsAutoLoginCorrect = false;

        public LoginWindowModel()
        {
            ObservableCollection<ServerElement> obj;
            int localHostOnly = 1;
            ServerElement _servers = null;
            // Only the first entry is used; a missing or empty list leaves _servers null, which
            // skips autologin.
            obj = Common.Loader.Load<ObservableCollection<ServerElement>>("Config\\LocalServerList.xml", null);
            if (obj != null && obj.Count > 0)
            {
                _servers = obj[0];
            }

            if (localHostOnly != 0)
            {
                if (_servers != null && _servers.Autologin)
                {
                    IsAutoLoginCorrect = false;
                    GlobalMethods.Initialize(ShowLoginWindow);
                    // The stored password is passed as it is, while Try_Login first hashes the
                    // typed one with N_MD5.
                    IsAutoLoginCorrect = UpdateStatus(LoginTry.Do(_servers.Login, _servers.Password));
                }
            }
            else
            {
                MessageWindow.Show(dictionary.Instance["Application already running"]);
            }
        }

        public void ShowLoginWindow()
        {
            LoginActive();
        }

        public bool Try_Login(ServerElement server)
        {
            if (IsLoginLocked)
            {
                return false;
            }

            string passMD5 = N_MD5.EncodePassword(Password);

            if (server != null)
            {
                ClientSide.Instance.sServerIP = server.Url;
                ushort loginConfPort;
                // A port outside 0 to 65535, or one that is not a number, keeps the previous
                // ConfigurationPort.
                if (ushort.TryParse(server.ConfigurationPort, out loginConfPort))
                {
                    ClientSide.Instance.ConfigurationPort = loginConfPort;
                }
                GlobalMethods.Initialize(ShowLoginWindow);
                return UpdateStatus(LoginTry.Do(Login, passMD5));
            }
            // A null server returns false without raising LoginErrorEvent or starting the lock.
            return false;
        }

        private bool UpdateStatus(Utilities.Communication.LoginResult result)
        {
            if (result == Utilities.Communication.LoginResult.Success)
            {
                LastError = "";

                // Raised with LastError empty so that listeners can clear any error they show.
                if (LoginErrorEvent != null)
                {
                    LoginErrorEvent();
                }
                Visualization.Instance.OpenStartupPanelsAndWindowsForCurrentUserNewUI();
                foreach (Window item in Application.Current.Windows)
                {
                    if (item is LoginWindow)
                    {
                        Visibility vis = Visibility.Hidden;
                        item.Visibility = vis;
                    }
                }

                return true;
            }
            else
            {
                // The enum member's name becomes the error text.
                LastError = result.ToString();
                if (LoginErrorEvent != null)
                {
                    LoginErrorEvent();
                }
                // Runs on its own thread so the two-second wait does not block the caller.
                Thread lockThread = new Thread(LockWindow);
                lockThread.Start();
                return false;
            }
        }

        private void LockWindow()
        {
            IsLoginLocked = true;
            Thread.Sleep(2000);
            // Clears the error and notifies listeners again from this background thread before
            // unlocking.
            LastError = "";
            if (LoginErrorEvent != null)
            {
                LoginErrorEvent();
            }
            IsLoginLocked = false;
        }
    }
}
