/*
 * Hosts one inner tab control of pages above Back, Refresh and Save buttons labelled from the
 * translation dictionary. The constructor takes the tabs, the host's own visibility and then the
 * first selection from TabControllerHelper, in that order. Selection changes reach the
 * TabController in DataContext through TabsChangedCmd.
 */
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.QUASAREN2_Controls.MenuControl;
using Utilities.WPF;

namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    public partial class ConfigurationTabControl
    {
        public ConfigurationTabControl()
        {
            InitializeComponent();

            TabControllerHelper.SetTabsFromPages(tabControl);
            BtnBack.Content = Translation.dictionary.Instance["Back"];
            BtnRefresh.Content = Translation.dictionary.Instance["Refresh"];
            BtnSave.Content = Translation.dictionary.Instance["Save"];

            Visibility = TabControllerHelper.GetTabControlVisibility(tabControl);

            TabControllerHelper.SelectFirstAvailableTab(tabControl);
        }

        public void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == tabControl)
                ((TabController)DataContext).TabsChangedCmd.Execute(tabControl);

            // SelectionChanged bubbles, so changes from lists or combo boxes inside a page also
            // arrive here. Marking them handled stops them at this host, while events from any
            // TabControl keep bubbling.
            if (!(e.Source is TabControl))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Showing the host counts as selecting its current tab: the page enters the back history
        /// and the save and refresh buttons follow it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ((TabController)DataContext).TabsChangedCmd.Execute(tabControl);
        }
    }
}
