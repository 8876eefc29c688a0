using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Utilities.WPF;

// ReSharper disable once CheckNamespace
namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    public partial class CompositionTabsControl
    {
        public CompositionTabsControl()
        {
            InitializeComponent();

            Visibility = TabControllerHelper.GetTabControlVisibility(tabControl);

            TabControllerHelper.SelectFirstAvailableTab(tabControl);
        }

        public void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so changes from nested lists or combo boxes are marked
            // handled here and never reach the outer tab controls.
            if (!(e.Source is TabControl))
            {
                e.Handled = true;
            }
        }
    }
}
