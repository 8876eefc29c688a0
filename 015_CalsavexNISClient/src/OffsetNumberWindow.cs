/*
 * Shows a modal dialog whose numeric up-down is bounded by the order's Min and Max, and writes the
 * chosen value back into that order only when OK is pressed.
 */
namespace Calsavex.NIS.Client {
    using Calsavex.NIS.Common;
    using System.Windows;

    public partial class OffsetNumberWindow : CommandWindow {
        OffsetOrder numericOrder;

        public OffsetNumberWindow(OffsetOrder order) {
            InitializeComponent();

            numericOrder = order;
            nUpDown.Min = numericOrder.Min;
            nUpDown.Max = numericOrder.Max;
            nUpDown.Title = Translation.Texts.Value;
        }

        internal override bool Handle() {
            var result = ShowDialog();

            // ShowDialog returns a nullable bool, so a dialog closed without OK returns false and
            // leaves the order's Value unchanged.
            if(result != null && result == true) {
                numericOrder.Value = nUpDown.Value;
            }
            else {
                return false;
            }

            return true;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
