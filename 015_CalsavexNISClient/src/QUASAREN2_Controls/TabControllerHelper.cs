using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Utilities.WPF;

namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    /// <summary>
    /// Shared steps of the configuration menu's tab hosts: which configuration page a tab holds,
    /// whether a host has a tab to show, and which tab it opens on.
    /// </summary>
    public static class TabControllerHelper
    {
        /// <summary>
        /// The configuration page inside the tab, or null for no tab or a tab without one.
        /// </summary>
        public static CfgControl GetSelectedCfgControl(TabItem selectedTab)
        {
            return selectedTab?.FindChild<CfgControl>();
        }

        /// <summary>
        /// Each tab is headed by its page's window name and shown only to the users the page allows
        /// (CfgControl.TabVisibility).
        /// </summary>
        public static void SetTabsFromPages(TabControl tabControl)
        {
            foreach (var tab in tabControl.Items.OfType<TabItem>())
            {
                var page = GetSelectedCfgControl(tab);
                tab.Header = page.WindowName;
                tab.Visibility = page.TabVisibility;
            }
        }

        /// <summary>
        /// A host whose tabs are all hidden is collapsed too.
        /// </summary>
        public static Visibility GetTabControlVisibility(TabControl tabControl)
        {
            return VisibleTabs(tabControl).Any() ? Visibility.Visible : Visibility.Collapsed;
        }

        public static void SelectFirstAvailableTab(TabControl tabControl)
        {
            var first = VisibleTabs(tabControl).FirstOrDefault();
            if (first != null)
            {
                tabControl.SelectedItem = first;
            }
        }

        private static System.Collections.Generic.IEnumerable<TabItem> VisibleTabs(TabControl tabControl)
        {
            return tabControl.Items.OfType<TabItem>().Where(x => x.Visibility == Visibility.Visible);
        }
    }
}
