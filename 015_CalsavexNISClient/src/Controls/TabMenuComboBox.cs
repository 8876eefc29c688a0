/*
 * A combo box that marks its SelectionChanged events handled, so they stop bubbling to enclosing
 * selectors such as a tab control.
 */
namespace Calsavex.NIS.Client.Controls
{
    using System.Windows.Controls;

    internal class TabMenuComboBox : ComboBox
    {
        public TabMenuComboBox()
        {
            this.SelectionChanged += this.TabMenuComboBox_SelectionChanged;
        }

        private void TabMenuComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
