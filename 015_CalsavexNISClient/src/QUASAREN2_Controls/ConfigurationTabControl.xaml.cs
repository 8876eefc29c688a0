using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Utilities.WPF;

namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    public partial class ConfigurationTabControl
    {
        public ConfigurationTabControl()
        {
            InitializeComponent();

            Visibility = TabControllerHelper.GetTabControlVisibility(tabControl);

            TabControllerHelper.SelectFirstAvailableTab(tabControl);
        }

        public void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Non-TabControl selection events are handled here so outer TabControls do not react
            // to selections inside the pages.
            if (!(e.Source is TabControl))
            {
                e.Handled = true;
            }
        }
    }
}
