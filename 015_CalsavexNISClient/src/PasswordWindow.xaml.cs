/*
 * Asks the logged-in user to re-enter their password. DialogResult becomes true only when the
 * N_MD5 encoding of the input equals the encoded password fetched through MessagesSender for the
 * current login.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    public partial class PasswordWindow : ToolWindowBase
    {
        public PasswordWindow()
        {
            InitializeComponent();
            this.nTextBoxPassword.Title = Translation.dictionary.Instance["Password"];
            this.buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // A missing user or a mismatched encoding shows an error message, and DoClose is
            // called after either outcome.
            lock (this)
            {
                string passInCoded = Calsavex.NIS.Common.N_MD5.EncodePassword(this.nTextBoxPassword.Value);
                string user = LoggedUser.Instance.Login;
                var usr = MessagesSender.Instance.GetUser(user);
                if (usr != null && usr.EncodedPass == passInCoded)
                    this.DialogResult = true;
                else
                    MessageWindow.Show(Translation.dictionary.Instance["Password error"], MessageBoxButton.OK);
            }
            this.DoClose();
        }

        private void nTextBoxPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the OK path with null event args, which that handler never reads.
            if (e.Key == Key.Return)
                buttonOk_Click(this,null);
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
