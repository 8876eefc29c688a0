/*
 * Tree view whose node check controls push their state down: checking or unchecking a node sets
 * IsChecked on each property adapter held in that node's TreeNode values.
 */
using System.Windows.Controls;
using CustomControls;
using Calsavex.NIS.Common.Collections;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Логика взаимодействия для AppObjectsRestrictionsTreeView.xaml
    /// </summary>
    public partial class AppObjectsRestrictionsTreeView : TreeView
    {
        public AppObjectsRestrictionsTreeView()
        {
            InitializeComponent();
        }

        private void CheckUncheckControl_Check(object sender, System.EventArgs e)
        {
            Check(sender, true);
        }

        private void CheckUncheckControl_Uncheck(object sender, System.EventArgs e)
        {
            Check(sender, false);
        }

        private void Check(object sender, bool isChecked)
        {
            foreach (var propertyAdapter in ((sender as CheckUncheckControl).DataContext as TreeNode<AppObjectRestrictionPropertyAdapter>).Values)
            {
                // Adapters whose CanCheck is false are skipped, so they keep the state they had
                // when the node was toggled.
                if (propertyAdapter.CanCheck)
                {
                    propertyAdapter.IsChecked = isChecked;
                }
            }
        }
    }
}
