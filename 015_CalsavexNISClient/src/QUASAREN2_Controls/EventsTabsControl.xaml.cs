using Calsavex.NIS.Client.QUASAREN2_Controls.MenuControl;
using System.Windows;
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

            TabControllerHelper.SetTabsFromPages(tabControl);
            Visibility = TabControllerHelper.GetTabControlVisibility(tabControl);
            TabControllerHelper.SelectFirstAvailableTab(tabControl);
        }

        public void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == tabControl)
                ((TabController)DataContext).TabsChangedCmd.Execute(tabControl);

            // Selection events from any TabControl pass on; those bubbling up from other selectors
            // inside a tab stop here.
            if (e.Source is TabControl) return;
            e.Handled = true;
        }

        /// <summary>
        /// Showing the host counts as selecting its current tab, so the event list enters the
        /// back history before a filter or category it links to is opened.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ((TabController)DataContext).TabsChangedCmd.Execute(tabControl);
        }
    }
}
