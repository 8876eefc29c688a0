/*
 * A user control that switches its own background and text colors between two palette sets, chosen
 * by PaleteMode. The designer setup supplies the first colors and font, and the palette colors
 * apply only once PaleteMode is assigned.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NBaseControl : UserControl
    {
        private CalsavexPaleteMode paleteMode = CalsavexPaleteMode.Dark;

        public NBaseControl() : base()
        {
            InitializeComponent();
        }

        [Description("Palete Mode"), Category("Calsavex")]
        public CalsavexPaleteMode PaleteMode
        {
            get { return paleteMode; }
            set {
                paleteMode = value;
                // The colors are applied again on every assignment, even when the mode is
                // unchanged.
                InitializeControlsColor();
            }
        }

        /// <summary>
        /// Light picks the light background with dark text, and every other mode, Dark included,
        /// gets the dark background with light text.
        /// </summary>
        private void InitializeControlsColor()
        {
            if (paleteMode == CalsavexPaleteMode.Light)
            {
                BackColor = CalsavexPalette.BasePalette.GrayLight;
                ForeColor = CalsavexPalette.BasePalette.TextDark;
            }
            else
            {
                BackColor = CalsavexPalette.BasePalette.Graphite;
                ForeColor = CalsavexPalette.BasePalette.TextLight;
            }
        }
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NBaseControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(65)))), ((int)(((byte)(65)))));
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.Name = "NBaseControl";
            this.Size = new System.Drawing.Size(300, 200);
            this.ResumeLayout(false);

        }
    }
}
