/*
 * Modal dialog that asks for a number within the order's Min and Max. It writes the chosen number
 * back into the order only when the user confirms.
 */
using Calsavex.NIS.Common;
using System.Windows;

namespace Calsavex.NIS.Client
{
    public partial class CommandNumberWindow : CommandWindow
    {
        private NumericOrder numericOrder;
        public CommandNumberWindow(NumericOrder order)
        {
            InitializeComponent();
            numericOrder = order;
            nUpDown.Min = numericOrder.Min;
            nUpDown.Max = numericOrder.Max;
            nUpDown.Title = Translation.Texts.Value;
        }
        /// <summary>
        /// Returns false on cancel and leaves numericOrder.Value unchanged.
        /// </summary>
        internal override bool Handle()
        {
            if (ShowDialog() == true)
            {
                numericOrder.Value = nUpDown.Value;
            }
            else
            {
                return false;
            }
            return true;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
