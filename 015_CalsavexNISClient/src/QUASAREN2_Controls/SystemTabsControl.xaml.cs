using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Utilities.WPF;

namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    public partial class SystemTabsControl
    {
        public SystemTabsControl()
        {
            InitializeComponent();

            Visibility = TabControllerHelper.GetTabControlVisibility(tabControl);

            TabControllerHelper.SelectFirstAvailableTab(tabControl);
        }

        public void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only changes raised by a TabControl keep bubbling; others, such as from inner list
            // boxes, stop here.
            if (!(e.Source is TabControl))
            {
                e.Handled = true;
            }
        }
    }
}
