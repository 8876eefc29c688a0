/*
 * Separator that skips base painting and draws through NToolStripRenderer.SeparatorRender with its
 * clip rectangle, after setting black back and white fore colors.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Quasaren.Forms.NBase_GUI.Controls.Menu
{
    public class NToolStripSeparator : ToolStripSeparator
    {
        public NToolStripSeparator() : base()
        {
            this.BackColor = Color.Black;
            this.ForeColor = Color.White;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            NToolStripRenderer.SeparatorRender(e.Graphics, e.ClipRectangle);
        }
    }
}
