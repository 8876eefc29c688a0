using Calsavex.NIS.Client.QUASAREN2_Controls.MenuControl;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    /// <summary>
    /// Interaction logic for EventsTabsControl.xaml
    /// </summary>
    public partial class EventsTabsControl : UserControl
    {
        /// <summary>
        /// Visibility is set before selecting so that a host with no usable tab is hidden.
        /// </summary>
        public EventsTabsControl()
        {
            InitializeComponent();

            Visibility = TabControllerHelper.GetTabControlVisibility(tabControl);
            TabControllerHelper.SelectFirstAvailableTab(tabControl);
        }

        public void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events from any TabControl pass on; those bubbling up from other selectors
            // inside a tab stop here.
            if (e.Source is TabControl) return;
            e.Handled = true;
        }
    }
}
