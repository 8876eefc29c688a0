/*
 * A GroupBox that paints itself. It clears to BackColor and draws a solid border in the palette's
 * Gray1, starting half the caption height down. It then draws the caption on a BackColor patch
 * near the left edge so the text breaks the top line. Any exception thrown while painting is
 * swallowed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NGroupBox : GroupBox
    {
        private StringFormat sf = new StringFormat();

        public NGroupBox()
        {
            sf.Alignment = StringAlignment.Center;
            sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces |
              StringFormatFlags.NoClip;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                e.Graphics.Clear(this.BackColor);
                Size tSize = TextRenderer.MeasureText(this.Text, this.Font);

                Rectangle borderRect = this.ClientRectangle;
                // Example: a 14 px high caption moves the border top down 7 px, and the height
                // shrinks by 7, so the bottom edge stays at the client bottom.
                borderRect.Y = (borderRect.Y + (tSize.Height / 2));
                borderRect.Height = (borderRect.Height - (tSize.Height / 2));
                ControlPaint.DrawBorder(e.Graphics, borderRect, CalsavexPalette.BasePalette.Gray1, ButtonBorderStyle.Solid);

                Rectangle textRect = this.ClientRectangle;
                textRect.X = (textRect.X + 6);
                // The patch starts 6 px in and is 6 px wider than the text, and sf centres the
                // caption inside it.
                textRect.Width = (tSize.Width + 6);
                textRect.Height = tSize.Height;


                e.Graphics.FillRectangle(new SolidBrush(this.BackColor), textRect);
                e.Graphics.DrawString(this.Text, this.Font,
                new SolidBrush(this.ForeColor), textRect, sf);
            }
            catch
            {
            }
        }
    }
}
