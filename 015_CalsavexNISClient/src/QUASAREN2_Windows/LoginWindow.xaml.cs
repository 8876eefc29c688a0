/*
 * Login window code-behind that creates a LoginWindowViewModel as its DataContext and copies the
 * login text and password into the view model's LoginModel on every edit. It also shows a
 * translated placeholder in the password box's Tag while the box is empty. The login button only
 * hides the window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Calsavex.NIS.Client.QUASAREN2_Windows
{

    public partial class LoginWindow : Window
    {
        LoginWindowViewModel viewModel;
        public LoginWindow()
        {
            InitializeComponent();
            viewModel = new LoginWindowViewModel();
            DataContext = viewModel;
            // Run once at construction so the placeholder is set before the user types anything.
            PasswordWatermark();
            TextBoxLogin.Focus();
        }

        private void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            // Hiding rather than closing keeps the window and its view model alive.
            Visibility = Visibility.Hidden;
        }

        private void Window_KeyDown_1(object sender, KeyEventArgs e)
        {
        }

        public void PasswordWatermark() // для отображения текста о пароле
        {
            if (PasswordBoxPassword.Password.Length == 0)
            {

                // The prompt stays in Tag only while no character has been typed; any input clears
                // it below.
                PasswordBoxPassword.Tag = Translation.dictionary.Instance["Enter your password here..."];
            }
            else
            {
                PasswordBoxPassword.Tag = "";
            }
        }

        private void PasswordBoxPassword_PasswordChanged_1(object sender, RoutedEventArgs e)
        {
            // The Password property is copied into the model by hand on each change instead of
            // through a binding.
            PasswordWatermark();
            ((this.DataContext as LoginWindowViewModel).LoginModel).Password = PasswordBoxPassword.Password;
        }

        private void TextBoxLogin_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            (this.DataContext as LoginWindowViewModel).LoginModel.Login = TextBoxLogin.Text;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
