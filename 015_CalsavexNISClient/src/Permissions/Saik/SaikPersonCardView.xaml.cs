using System.Windows;

namespace Calsavex.NIS.Client.Permissions.Saik
{
    /// <summary>
    /// Edits one card of a SAIK employee. The employee view model keeps the card only when this
    /// dialog returns true; nothing is sent to the server until the persons are saved.
    /// </summary>
    public partial class SaikPersonCardView : ToolWindowBase
    {
        internal SaikPersonCardView(SaikPersonCardViewModel vm)
        {
            InitializeComponent();
            ViewModel = vm;
            DataContext = vm;
        }

        internal SaikPersonCardViewModel ViewModel { get; private set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A card with an empty or repeated number stays open.
            if (ViewModel.HasAnyError)
            {
                return;
            }
            DialogResult = true;
            DoClose();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            DoClose();
        }
    }
}
