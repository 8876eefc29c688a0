/*
 * Multiline text box for error text, with a fixed foreground colour set in the constructor.
 * Setting PaleteMode stores the mode and recolours the background at once: Light selects GrayLight
 * and any other mode selects Graphite.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NErrorBox : TextBox
    {
        private CalsavexPaleteMode paleteMode;

        public NErrorBox()
            : base()
        {
            this.Multiline = true;
            this.ForeColor = Color.FromArgb(255, 128, 128);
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

        private void InitializeControlsColor()
        {
            // The constructor does not call this, so the background keeps the TextBox default
            // until PaleteMode is assigned.
            if (this.paleteMode == CalsavexPaleteMode.Light)
                this.BackColor = CalsavexPalette.BasePalette.GrayLight;
            else
                this.BackColor = CalsavexPalette.BasePalette.Graphite;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BorderStyle = BorderStyle.None;
            this.ResumeLayout(false);
        }
    }
}
