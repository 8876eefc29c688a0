/*
 * Grid check box column whose cells come from an NDataGridViewCheckBoxCell template, and which
 * disposes that template before disposing itself.
 */
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls.DataGrid
{
    public class NDataGridViewCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public NDataGridViewCheckBoxColumn()
        {
            this.CellTemplate = new NDataGridViewCheckBoxCell();
        }

        protected override void
            Dispose(bool disposing)
        {
            if (this.CellTemplate != null) this.CellTemplate.Dispose();

            base.Dispose(disposing);
        }
    }
}
