/*
 * Tab whose check/uncheck control selects, or clears, every entry in the visual elements list at
 * once.
 */
using System;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Interaction logic for GroupPanelsTab.xaml
    /// </summary>
    public partial class GroupPanelsTab : UserControl
    {
        public GroupPanelsTab()
        {
            InitializeComponent();
        }

        private void CheckUncheckControl_Check(object sender, System.EventArgs e)
        {
            visualElementsListView.SelectAll();
        }

        private void CheckUncheckControl_Uncheck(object sender, EventArgs e)
        {
            // Unchecking clears the whole selection, including items selected by hand, not just
            // those selected by the earlier check.
            visualElementsListView.UnselectAll();
        }
    }
}
