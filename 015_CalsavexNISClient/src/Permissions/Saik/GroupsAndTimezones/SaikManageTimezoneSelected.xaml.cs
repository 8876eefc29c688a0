/*
 * Code-behind for a user control that only loads its XAML layout and holds no logic of its own.
 */
using System.Windows.Controls;
using Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
    /// <summary>
    /// Interaction logic for SaikManageTimezoneSelected.xaml
    /// </summary>
    public partial class SaikManageTimezoneSelected : UserControl
    {
        public SaikManageTimezoneSelected()
        {
            InitializeComponent();
        }
    }
}
