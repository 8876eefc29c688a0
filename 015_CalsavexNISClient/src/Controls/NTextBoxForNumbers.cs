using System.Linq;
using System.Windows.Input;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled text box that takes digits only.
    /// </summary>
    public class NTextBoxForNumbers : NTextBox
    {
        public NTextBoxForNumbers()
        {
            textBox_Value.PreviewTextInput += (sender, e) => e.Handled = !e.Text.All(char.IsDigit);
        }
    }
}
