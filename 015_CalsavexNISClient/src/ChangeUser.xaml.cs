/*
 * Login dialog for switching operators. The typed password is hashed with N_MD5.EncodePassword. A
 * login equal to the current operator is rejected before anything is sent. Otherwise the login and
 * hash are checked through MessagesSender.GetUserWithHisGroup. On success the pair is kept in the
 * public fields and DialogResult is set, so the opener can read them afterwards. Enter runs the
 * same path as the button, and Escape closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ChangeUser.xaml
    /// </summary>
    public partial class ChangeUser : ToolWindowBase
    {
        /// <summary>
        /// Both fields stay null unless the credential check succeeds.
        /// </summary>
        public string passedValueUser;
        public string passedMd5;
        public ChangeUser()
        {
            InitializeComponent();
            this.Title = Translation.dictionary.Instance["Change User"];
            textBox_Login.textBlock_Title.Content = Translation.dictionary.Instance["Login"];
            textBox_Password.textBlock_Title.Content = Translation.dictionary.Instance["Password"];
            button_login.Content = Translation.dictionary.Instance["Log in"];
            textBox_Login.textBox_Value.Focus();
        }

        private void button_login_Click(object sender, RoutedEventArgs e)
        {
            string passMD5 = N_MD5.EncodePassword(textBox_Password.Value);
            DoLogin(textBox_Login.Value, passMD5);
        }

        private void DoLogin(string user, string passMD5)
        {
            string currentUserName = LoggedUser.Instance.Login;
            // string.Equals here is ordinal and case-sensitive.
            if (user.Equals(currentUserName))
            {
                MessageWindow.Show(Translation.dictionary.Instance["OperatorIsAlreadyConnected"], MessageBoxButton.OK, MessageBoxImage.None);
                return;
            }

            if (MessagesSender.Instance.GetUserWithHisGroup(user, passMD5) != null)
            {
                passedValueUser = user;
                passedMd5 = passMD5;

                // In WPF, setting DialogResult closes a window opened with ShowDialog and makes
                // that call return true.
                this.DialogResult = true;
            }
            else
            {
                // On failure the dialog stays open with its fields unchanged, so the user can try
                // again.
                MessageWindow.Show(Translation.dictionary.Instance["Bad login or password"], MessageBoxButton.OK, MessageBoxImage.None);                
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    button_login_Click(this, new RoutedEventArgs());
                    break;
                case Key.Escape:
                    // Escape leaves passedValueUser and passedMd5 unset.
                    DoClose();
                    break;
            }
        }
    }
}
