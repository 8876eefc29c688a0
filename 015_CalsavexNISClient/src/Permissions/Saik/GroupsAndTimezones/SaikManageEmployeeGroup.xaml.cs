/*
 * The parameterless constructor builds the XAML controls, and the view-model constructor chains to
 * it before binding.
 */
using System.Windows;
using System.Windows.Threading;
using Calsavex.NIS.Client.Controls;


namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
    public partial class SaikManageEmployeeGroup : ToolWindowBase
    {
        public SaikManageEmployeeGroup()
        {
            InitializeComponent();
        }
    }
}
