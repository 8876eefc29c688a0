using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls.DataGrid
{
    /// <summary>
    /// Text cell of NDataGridViewTextBoxColumn.
    /// </summary>
    public class NDataGridViewTextBoxCell : DataGridViewTextBoxCell
    {
    }
}
