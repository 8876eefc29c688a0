/*
 * Extends the grid's checkbox cell with an Enabled switch. Disabling the cell makes it read-only,
 * and Paint then draws a greyed checkbox over the plain background instead of the normal
 * rendering. The Enabled setter, the Value setter and Paint all share one lock object, so a state
 * change and a drawing pass on the same cell cannot interleave. Each setter invalidates the cell
 * when it belongs to a grid, so the change shows on the next repaint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Quasaren.Forms.NBase_GUI.Controls.DataGrid
{
    public class NDataGridViewCheckBoxCell : DataGridViewCheckBoxCell
    {
        private bool enabledValue = true;
        /// <summary>
        /// Each cell has its own lock, and Clone gives every copy a new one.
        /// </summary>
        private object syncPaint = new object();

        public bool Enabled
        {
            get
            {
                return enabledValue;
            }
            set
            {
                // Only a real change takes the lock and repaints, so setting the same value again
                // does nothing.
                if (enabledValue != value)
                    lock (syncPaint)
                    {
                        enabledValue = value;
                        ReadOnly = !value;
                        // A cell not yet added to a grid, such as a column template, has no
                        // DataGridView to invalidate.
                        if (DataGridView!=null)
                            DataGridView.InvalidateCell(this);
                    }
            }
        }

        public override object Clone()
        {
            NDataGridViewCheckBoxCell theClone = (NDataGridViewCheckBoxCell)base.Clone();
            theClone.Enabled= Enabled;
            // Gives the clone its own lock object rather than sharing this cell's.
            theClone.syncPaint = new object();
            return theClone;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            lock (syncPaint)
                if (enabledValue)
                    base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                else
                {
                    SolidBrush br = null;
                    if (Selected)
                        br = new SolidBrush(cellStyle.SelectionBackColor);
                    else
                        br = new SolidBrush(cellStyle.BackColor);
            
                    graphics.FillRectangle(br, cellBounds);
                    br.Dispose();
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

                    Rectangle cBB = cellBounds;
                    Rectangle cBW = BorderWidths(advancedBorderStyle);
                    cBB.X += cBW.X;
                    cBB.Y += cBW.Y;
                    cBB.Height -= cBW.Height;
                    cBB.Width -= cBW.Width;

                    // Offsets the origin 7 pixels up and left of the cell centre. For example, a
                    // 100x20 cell at (0,0) gives origin (43,3).
                    Point CBOrigin = new Point(cellBounds.X + cellBounds.Width / 2 - 7, cellBounds.Y + cellBounds.Height / 2 - 7);

                    // Null, DBNull or any non-bool value is drawn as an unchecked box.
                    if (value is bool && (bool)value)
                        CheckBoxRenderer.DrawCheckBox(graphics, CBOrigin, CheckBoxState.CheckedDisabled);
                    else
                        CheckBoxRenderer.DrawCheckBox(graphics, CBOrigin, CheckBoxState.UncheckedDisabled);
                }

        }

        /// <summary>
        /// Hides the base object Value behind a bool-typed property.
        /// </summary>
        public bool Value
        {
            get
            {
                // The cast throws InvalidCastException when the cell holds null or a non-bool
                // value.
                return (bool)base.Value;
            }
            set
            {
                // Writes when nothing bool is stored yet or the stored bool differs, so the first
                // assignment always takes effect.
                if (!(base.Value is bool) || (bool)base.Value != value)
                    lock (syncPaint)
                    {
                        base.Value = value;
                        if (DataGridView!=null)
                            DataGridView.InvalidateCell(this);
                    }
            }
        }
    }
}
