using System.Windows.Controls;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common.Saik;

namespace Calsavex.NIS.Client.Permissions.Saik
{
    /// <summary>
    /// The SAIK persons screen of ConfigPermission: its view model asks the server for the
    /// personnel at once and saves the edits with SaveModifiedSaikPersons.
    /// </summary>
    public partial class SaikPersonsView : UserControl
    {
        public SaikPersonsView(SaikServer s)
        {
            InitializeComponent();
            DataContext = new SaikPersonsViewModel(s, new Navigator());
        }
    }
}
