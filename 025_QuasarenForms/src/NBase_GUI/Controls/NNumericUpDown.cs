/*
 * Numeric up-down with an upper limit of 32767 and an int view of Value, drawing its own border.
 * Palette colours are applied in the constructor and again whenever PaleteMode changes. Light mode
 * pairs GrayLight with dark text; any other mode pairs Gray1 with light text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NNumericUpDown : NumericUpDown
    {
        private CalsavexPaleteMode paleteMode;

        public NNumericUpDown() : base()
        { 
            this.Maximum = 32767;
            // Runs with the default PaleteMode value, so colours are set even if the property is
            // never assigned.
            this.InitializeControlsColor();
        }

        private void InitializeControlsColor()
        {
            if (this.paleteMode == CalsavexPaleteMode.Light)
            {
                this.BackColor = CalsavexPalette.BasePalette.GrayLight;
                this.ForeColor = CalsavexPalette.BasePalette.TextDark;
            }
            else
            {
                this.BackColor = CalsavexPalette.BasePalette.Gray1;
                this.ForeColor = CalsavexPalette.BasePalette.TextLight;
            }
            this.BorderStyle = BorderStyle.None;
        }

        public int ValueAsInt
        {
            get 
            {
                // Convert.ToInt32 rounds a fractional decimal to the nearest integer, with halves
                // going to even. The setter goes through Value, which throws
                // ArgumentOutOfRangeException outside Minimum to Maximum.
                return Convert.ToInt32(this.Value);
            }
            set 
            {
                this.Value = Convert.ToDecimal(value);
            }
        }

        [Description("Palete Mode")]
        [Category("Calsavex")]
        public CalsavexPaleteMode PaleteMode
        {
            get
            {
                return this.paleteMode;
            }
            set
            {
                this.paleteMode = value;
                this.InitializeControlsColor();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // base.OnPaint is not called, so this override only draws a solid Graphite border
            // around the client area.
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, CalsavexPalette.BasePalette.Graphite, ButtonBorderStyle.Solid);
        }
    }
}
