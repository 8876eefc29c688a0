/*
 * Tool window for changing a password: each edit in either password box is sent to the view model
 * for validation, and closing the window clears the view model's static InUse flag.
 */
using System;
using System.Windows;

namespace Calsavex.NIS.Client
{
    public partial class ChangePassword : ToolWindowBase
    {
        public ChangePassword()
        {
            InitializeComponent();
            this.Closed += ChangePassword_Closed;
        }

        private void ChangePassword_Closed(object sender, EventArgs e)
        {
            ChangePasswordViewModel.InUse = false;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ChangePasswordViewModel vm = this.DataContext as ChangePasswordViewModel;
            // If the DataContext is not a ChangePasswordViewModel, the keystroke is ignored and
            // nothing is validated.
            if(vm != null)
            {
                vm.ValidatePassword(passwordBox.Password, repeatBox.Password);
            }
        }
    }
}
