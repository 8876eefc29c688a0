/*
 * Code-behind that only loads the XAML layout and adds no logic.
 */
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions
{
    public partial class SaikPermissions : UserControl
    {
        public SaikPermissions()
        {
            InitializeComponent();
        }
    }
}
