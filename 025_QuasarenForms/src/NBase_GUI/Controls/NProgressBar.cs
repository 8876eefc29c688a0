/*
 * Draws a horizontal percentage bar. Value, from 0 to 100, sets the width of a filled rectangle
 * kept in rec, and OnPaint fills it with a gradient brush, writes the percentage and draws a
 * border. A change to Value, a color or Angle, and any resize, all go through InitProgress, which
 * rebuilds rec and invalidates the control so the next paint uses it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NProgressBar : System.Windows.Forms.UserControl
    {
        private Rectangle rec;
        private int value = 0;
        private Color color1 = Color.Orange;
        private Color color2 = Color.Black;
        private Color borderColor = Color.Black;
        private float angle = 90f;
        public NProgressBar()
        {
            // InitProgress runs here with the default size. The Size set later by
            // InitializeComponent reaches OnResize, which rebuilds rec for the real width.
            this.InitBorderColor();
            this.InitProgress();
            this.InitializeComponent();
        }
        private void InitBorderColor()
        {
        }
        private void InitProgress()
        {
            // The client width is scaled with integer math: a width of 414 at Value 50 gives 207.
            // Value 0 gives 0, which is raised to 1 so the rectangle is never zero wide.
            int tmpWidth = this.Width * this.value / 100;
            if (tmpWidth <= 0)
            {
                tmpWidth = 1;
            }
            this.rec = new Rectangle(0, 0, tmpWidth, this.Height);
            this.Invalidate();
        }

        /// <summary>
        /// An assigned rectangle is painted only until the next change to Value, a color, Angle or
        /// the size rebuilds it through InitProgress.
        /// </summary>
        public Rectangle Rec
        {
            get { return this.rec; }
            set { this.rec = value; }
        }

        public int Value
        {
            get { return this.value; }
            set
            {
                // Values outside 0 to 100 are ignored without error, so the previous value and bar
                // stay in place.
                if (value < 0)
                    return;
                if (value > 100)
                    return;
                this.value = value;
                this.InitProgress();
            }
        }

        public Color Color1
        {
            get { return this.color1; }
            set
            {
                this.color1 = value;
                this.InitProgress();
            }
        }
        public Color Color2
        {
            get { return this.color2; }
            set
            {
                this.color2 = value;
                this.InitProgress();
            }
        }
        public Color BorderColor
        {
            get { return this.borderColor; }
            set
            {
                this.borderColor = value;
                this.InitBorderColor();
            }
        }

        public float Angle
        {
            get { return this.angle; }
            set
            {
                this.angle = value;
                this.InitProgress();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Angle sets the direction of the gradient in degrees.
            using (Brush b = new LinearGradientBrush(this.rec,CalsavexPalette.BasePalette.Progressbar_light99, CalsavexPalette.BasePalette.Progressbar_light99, this.angle, false))
            {
                e.Graphics.FillRectangle(b, this.rec);
            }
            // The text is formatted with no decimals and starts 3 pixels from the left, with its
            // top at half the control's height.
            e.Graphics.DrawString(this.value.ToString("N0") + " %", Font, Brushes.White,3,this.Height/2);
            using (Pen p = new Pen(this.borderColor))
            {
                // Width-1 and Height-1 keep the right and bottom edges of the outline inside the
                // client area, because DrawRectangle covers one pixel more than the size it is
                // given.
                e.Graphics.DrawRectangle(p, 0, 0, this.Width-1, this.Height-1);
            }
            
        }
        private void NProgressBar_Load(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            this.InitProgress();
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
            // NProgressBar
            // 
            this.DoubleBuffered = true;
            this.Name = "NProgressBar";
            this.Size = new System.Drawing.Size(414, 172);
            this.ResumeLayout(false);

        }
    }
}
