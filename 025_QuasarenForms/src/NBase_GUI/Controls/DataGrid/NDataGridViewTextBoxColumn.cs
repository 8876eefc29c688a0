/*
 * Text column whose cell template is an NDataGridViewTextBoxCell, so the column's new cells use
 * that type.
 */
namespace Quasaren.Forms.NBase_GUI.Controls.DataGrid
{
    public class NDataGridViewTextBoxColumn :  System.Windows.Forms.DataGridViewTextBoxColumn
    {
        public NDataGridViewTextBoxColumn() =>
            CellTemplate = new NDataGridViewTextBoxCell();
    }
}
