/*
 * Text box that accepts at most six characters. Through the KeyPress handler wired in
 * InitializeComponent, it accepts only digits and control characters such as Backspace. PaleteMode
 * switches background and text colour between a light and a dark pair and sets a single-line
 * border.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NNumericBox : TextBox
    {
        private CalsavexPaleteMode paleteMode;

        public NNumericBox() : base()
        {
            this.InitializeComponent();
            this.MaxLength = 6;
        }

        /// <summary>
        /// Runs only from the PaleteMode setter, so until then the control keeps the default
        /// TextBox colours and border.
        /// </summary>
        private void InitializeControlsColor()
        {
            if (this.paleteMode == CalsavexPaleteMode.Light)
            {
                this.BackColor = CalsavexPalette.BasePalette.GrayLight;
                this.ForeColor = CalsavexPalette.BasePalette.TextDark;
            }
            else
            {
                this.BackColor = CalsavexPalette.BasePalette.Graphite;
                this.ForeColor = CalsavexPalette.BasePalette.TextLight;
            }
            this.BorderStyle = BorderStyle.FixedSingle;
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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.KeyPress += new KeyPressEventHandler(this.NNumericBox_KeyPress);
            this.ResumeLayout(false);
        }

        private void NNumericBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled drops the character. Char.IsDigit also accepts decimal digits from
            // other scripts, and pasted text does not pass through KeyPress.
            e.Handled = !Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar);
        }
    }
}
