/*
 * Dialog wrapped around a XAML element named data. The second constructor gives that element its
 * maximum count, per-row count and the user's mask, then has it draw its toggle buttons. OK and
 * Cancel only set DialogResult; nothing is read back here.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for SelectionNumberWindow.xaml
    /// </summary>
    public partial class SelectionNumberWindow : ToolWindowBase
    {
        public SelectionNumberWindow()
        {
            InitializeComponent();
        }

        public SelectionNumberWindow(int maxElements, int maxElementsInRow, List<int> userMask)
            : this()
        {
            data.MaxElements = maxElements;
            data.MaxElementsInRow = maxElementsInRow;
            data.DrawToggleBtns(userMask);
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
