/*
 * Provides a dialog that changes the logged-in user's password. CheckPassword runs at construction
 * and on each password change, and sets the strength score, ValidationError and NoValidationError.
 * OnSave turns an empty ValidationError into an OK result. After Show.ControlInWindow returns,
 * ShowInput reads that result and sends the encoded new password through MessagesSender.
 */
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common.Password;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для UserPasswordChangeWindow.xaml
    /// </summary>
    public partial class UserPasswordChangeWindow : Client.Controls.CfgControl, IDialogResult
    {
        public override string WindowName => Translation.dictionary.Instance["Password change"];

        public override Size WindowSize => new Size(450, 400);

        /// <summary>
        /// Only the height follows the content, so the 450 width from WindowSize stays fixed.
        /// </summary>
        public override SizeToContent SizeToContentProperty
        {
            get { return SizeToContent.Height; }
        }

        public override Controls.EnumButtons WindowButtons => Client.Controls.EnumButtons.Ok | Client.Controls.EnumButtons.Cancel;

        public System.Windows.Forms.DialogResult DialogResult { get; set; }

        public LoggedUser CurrentLoggedUser => LoggedUser.Instance;

        public UserPasswordChangeWindow()
        {
            InitializeComponent();
            CheckPassword();
        }

        /// <summary>
        /// Returns true whenever the dialog ended with OK, even if the server reported a failure.
        /// The user sees that outcome only in the message window.
        /// </summary>
        public static bool ShowInput()
        {
            UserPasswordChangeWindow win = new UserPasswordChangeWindow();
            Show.ControlInWindow(win);
            if (((IDialogResult)win).DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (MessagesSender.Instance.ChangePassword(Calsavex.NIS.Common.N_MD5.EncodePassword(win.passwordBox.Password)))
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Operation is completed."]);
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Operation failed."]);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        private void CheckPassword()
        {
            string passwordBoxText = passwordBox.Password;
            string encodedPassword = Calsavex.NIS.Common.N_MD5.EncodePassword(passwordBoxText);
            string repeatBoxText = repeatBox.Password;
            string oldPasswordBoxText = oldPasswordBox.Password;

            // The score is set before any early return, so the strength indicator updates on every
            // keystroke, even when the fields are empty.
            scoreControl.PasswordScore = PasswordAdvisor.CheckStrength(passwordBoxText);

            ValidationError = "";
            // When all three fields are empty, the form is marked invalid but no message is shown.
            if (string.IsNullOrEmpty(passwordBoxText) && string.IsNullOrEmpty(repeatBoxText) && string.IsNullOrEmpty(oldPasswordBoxText))
            {
                NoValidationError = false;
                return;
            }
            // The old password is checked by comparing its encoded form with the stored encoded
            // password of the logged-in user.
            if (CurrentLoggedUser.EncodedPass != Calsavex.NIS.Common.N_MD5.EncodePassword(oldPasswordBoxText))
            {
                NoValidationError = false;
                ValidationError = Translation.dictionary.Instance["Password error"];
                return;
            }
            // For example, "abc" and "abd" stop here with the mismatch message.
            if (passwordBoxText != repeatBoxText)
            {
                NoValidationError = false;
                ValidationError = Translation.dictionary.Instance["Retyped password does not match"];
                return;
            }
            // The encoded new password is checked against the user's rules for reuse.
            if (!CurrentLoggedUser.CanChangePassword(encodedPassword))
            {
                NoValidationError = false;
                ValidationError = Translation.dictionary.Instance["Password was used"];
                return;
            }
            // The form is marked valid only when all three fields are filled and every earlier
            // check has passed.
            if (!(string.IsNullOrEmpty(passwordBoxText) || string.IsNullOrEmpty(repeatBoxText) || string.IsNullOrEmpty(oldPasswordBoxText)))
            {
                NoValidationError = true;
                ValidationError = "";
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            CheckPassword();
        }

        internal override void OnSave()
        {
            // A non-empty ValidationError turns Save into Cancel, so ShowInput sends nothing.
            if (ValidationError == "")
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        internal override void OnCancel()
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
    }
}
