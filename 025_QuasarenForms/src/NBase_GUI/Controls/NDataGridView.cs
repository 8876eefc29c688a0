/*
 * A DataGridView that starts with a white background and can be switched by SetStyle to a dark,
 * read-only, full-row-select look whose colours come from CalsavexPalette.BasePalette. Copying
 * changes when exactly one row is selected. In that case only one value is copied: the selected
 * text of an NTextBox editor while editing, otherwise the current cell's text. The methods ending
 * in Safe let any thread ask for a refresh, update or resize, posting the call to the UI thread
 * with BeginInvoke when needed. The remaining overrides only forward to the base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NDataGridView : DataGridView
    {
        public NDataGridView()
        {
          BackgroundColor = Color.White;

        }
        /// <summary>
        /// Overwrites the constructor's white background and replaces both default cell styles with
        /// new objects, so earlier edits to ColumnHeadersDefaultCellStyle or DefaultCellStyle are
        /// lost; Dock = Fill also stretches the grid over its parent.
        /// </summary>
        public void SetStyle()
        {

            BackgroundColor = Color.FromArgb(65, 65, 65);
            BorderStyle = BorderStyle.None;
            ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            ForeColor = Color.FromArgb(215, 215, 215);
            Dock = DockStyle.Fill;
            EnableHeadersVisualStyles = false;
            GridColor = Color.Black;
            ReadOnly = true;
            RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            RowHeadersVisible = false;
            RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            TabIndex = 0;
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerStyle.BackColor = CalsavexPalette.BasePalette.BlackLight;
            headerStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            headerStyle.ForeColor = CalsavexPalette.BasePalette.TextLight;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = CalsavexPalette.BasePalette.TextDark;
            headerStyle.WrapMode = DataGridViewTriState.True;
            ColumnHeadersDefaultCellStyle = headerStyle;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            cellStyle.BackColor = CalsavexPalette.BasePalette.GrayLight;
            // Same face and size as the header font; only the last argument, the GDI character
            // set, differs from the header's 0.
            cellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
            cellStyle.ForeColor = CalsavexPalette.BasePalette.TextDark;
            // Cells holding null show a single space instead of the column's default null display.
            cellStyle.NullValue = " ";
            cellStyle.SelectionBackColor = CalsavexPalette.BasePalette.extra29;
            cellStyle.SelectionForeColor = CalsavexPalette.BasePalette.TextDark;
            cellStyle.WrapMode = DataGridViewTriState.True;
           
            DefaultCellStyle = cellStyle;


        }
        public override DataObject GetClipboardContent()
        {
            // With zero or several selected rows the base builds its usual multi-cell content;
            // only a single selected row takes this one-value path.
            if (SelectedRows.Count == 1)
            {
                DataObject dataObj = new DataObject();

                // Only NTextBox editors are handled, so any other editing control yields a
                // DataObject with no text at all.
                if (CurrentCell.IsInEditMode)
                {
                    if (this.EditingControl is Controls.NTextBox)
                    {
                        string selectedText = ((Controls.NTextBox)this.EditingControl).SelectedText;
                        dataObj.SetText(selectedText);
                    }
                }
                else
                {
                    // A null or empty cell value yields an empty data object.
                    string cellText = Convert.ToString(CurrentCell.Value);
                    if (!string.IsNullOrEmpty(cellText))
                        dataObj.SetText(cellText);
                }
                return dataObj;
            }
            return base.GetClipboardContent();
        }
        /// <summary>
        /// Calls the base implementation, so CellFormatting handlers attached to this grid are
        /// raised.
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
        }
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
        }
        protected override void OnCellEnter(DataGridViewCellEventArgs e)
        {
            base.OnCellEnter(e);

        }
        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
        }
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

        }
        protected override void OnRowEnter(DataGridViewCellEventArgs e)
        {
            base.OnRowEnter(e);
        }
        /// <summary>
        /// Off the UI thread the Refresh is queued and this returns at once, so the repaint may not
        /// have happened yet when the caller continues.
        /// </summary>
        public void RefreshSafe()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(this.Refresh));
            else
            {
                this.Refresh();
            }
        }
        /// <summary>
        /// Update only repaints areas that are already invalid, while Refresh also invalidates the
        /// whole control first.
        /// </summary>
        public void UpdateSafe()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(this.Update));
            else
                this.Update();
        }
        /// <summary>
        /// Matches OnResize's signature so that method can be handed to BeginInvoke together with
        /// its single EventArgs argument.
        /// </summary>
        private delegate void InvokeEventArgs(EventArgs e);
        /// <summary>
        /// Runs the grid's resize handling, which includes raising Resize, without changing its
        /// size; from another thread it is posted with a fresh EventArgs packed into the argument
        /// array.
        /// </summary>
        public void UpdateSizeSafe()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new InvokeEventArgs(this.OnResize), new object[] { new EventArgs() });
            else
                this.OnResize(new EventArgs());
        }


    }
}
