/*
 * Asks the logged-in user to re-enter their password to unlock the client, and lets an admin
 * switch to a different user instead. The typed password is hashed with N_MD5 and compared with
 * the stored hash of the user fetched by login through MessagesSender, and a match sets
 * DialogResult to true. The switch path saves panels and monitors first, then passes the
 * ChangeUser dialog's login and hash to ClientSide.
 */
using System;
using System.Windows;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for LockScreenPasswordWindow.xaml
    /// </summary>
    public partial class LockScreenPasswordWindow
    {
        public LockScreenPasswordWindow()
        {
            InitializeComponent();

            nTextBoxPassword.Title = Translation.dictionary.Instance["Password"];
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            btnSwitch.Content = Translation.dictionary.Instance["Change User"];

            // The switch button is made visible only for admin users; other user types keep
            // whatever visibility the markup gives it.
            if (LoggedUser.Instance.Type == UserType.Admin)
                btnSwitch.Visibility = Visibility.Visible;
        }

        private void btnSwitch_Click(object sender, RoutedEventArgs e)
        {
            /// Save current user's monitors to file
            StartupPanelsAndMonitors.Instance.SynchronizeAndSave();

            /// Do LogOut without closing
            var dialog = new ChangeUser { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            // The user is switched only if the ChangeUser dialog is confirmed, but the monitors
            // have already been saved either way.
            if (dialog.ShowDialog() == true)
            {
                var login = dialog.passedValueUser;
                var pswd = dialog.passedMd5;

                ClientSide.Instance.LogoutAndLogInNewUser(login, pswd);
                DoClose();
            }
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            lock (this)
            {
                // The typed text is hashed before the comparison because only the encoded form of
                // the stored password is read.
                var hash = N_MD5.EncodePassword(nTextBoxPassword.Value);
                var login = Common.ClientSide.LoggedUser.Instance.Login;
                var user = Common.ClientSide.MessagesSender.Instance.GetUser(login);
                if (user != null && user.EncodedPass == hash)
                    DialogResult = true;
                else
                    MessageWindow.Show(Translation.dictionary.Instance["Password error"]);
            }
            DoClose();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void nTextBoxPassword_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Pressing Enter in the password box runs the same check as the OK button, passing
            // null event args.
            if (e.Key == System.Windows.Input.Key.Return)
                buttonOk_Click(this, null);
        }
    }
}
