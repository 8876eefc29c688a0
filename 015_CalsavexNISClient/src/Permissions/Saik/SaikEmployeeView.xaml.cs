using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Permissions.Saik
{
    /// <summary>
    /// Interaction logic for SaikEmployeeView.xaml
    /// </summary>
    public partial class SaikEmployeeView : UserControl
    {
        public SaikEmployeeView()
        {
            // Builds the controls named in the XAML; their fields stay null until this call
            // returns.
            InitializeComponent();
        }

        private void textBoxUserLogin_Value_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// A PasswordBox takes no binding: it shows the view model's PIN when the DataContext is set,
        /// and each change is written back, so the PIN rule runs.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            textBoxPIN_Value.Password = (e.NewValue as SaikEmployeeViewModel)?.PIN ?? "";
        }

        private void textBoxPIN_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is SaikEmployeeViewModel vm && (vm.PIN ?? "") != textBoxPIN_Value.Password)
            {
                vm.PIN = textBoxPIN_Value.Password;
            }
        }
    }
}
