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
