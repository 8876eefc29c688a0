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
    }
}
