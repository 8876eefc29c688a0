/*
 * Plain text box whose only change is a 128-character limit on typed or pasted input.
 */
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NTextBox : TextBox
    {
        public NTextBox()
            : base()
        {
            this.MaxLength = 128;
        }
    }
}
