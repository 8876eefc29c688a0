/*
 * Tool strip button that changes its Image among four optional images and paints a backdrop under
 * it on every repaint. OnPaint picks one state from Checked, Selected and which images are set,
 * assigns the matching image, and fills an inset rectangle with a solid or top-to-bottom gradient
 * palette brush. It then lets base.OnPaint draw the image and text over that backdrop. The image
 * properties only store their values and never invalidate.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Quasaren.Forms.NBase_GUI.Controls.Menu
{
    [ToolboxItem(true)]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                                       ToolStripItemDesignerAvailability.StatusStrip)]
    public class NToolStripButton : ToolStripButton
    {
        /// <summary>
        /// Imagen cuando esta en mouse over
        /// </summary>
        public Image ImageOver
        {
            get => imgOver;
            set => imgOver = value;
        }

        /// <summary>
        /// Imagen cuando esta activo
        /// </summary>
        public Image ImageActive
        {
            get => imgActive;
            set => imgActive = value;
        }

        /// <summary>
        /// Imagen cuando esta normal
        /// </summary>
        public Image ImageNormal
        {
            get => imgNormal;
            set => imgNormal = value;
        }

        /// <summary>
        /// Imagen cuando esta deshabilitado
        /// </summary>
        public Image ImageDisabled
        {
            get => imgDisabled;
            set => imgDisabled = value;
        }

        /// <summary>
        /// All four start null; with none set, OnPaint skips every branch and only base.OnPaint
        /// draws.
        /// </summary>
        private Image imgOver = null;
        private Image imgActive = null;
        private Image imgNormal = null;
        private Image imgDisabled = null;

        public NToolStripButton()
            : base()
        {
                
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The checked state takes priority over hover and normal, but only when ImageActive is
            // set; otherwise a checked button falls through to the tests below.
            if (Checked && ImageActive != null)
            {
                Image = imgActive;

                // The fill is inset 3 pixels on each side, so a 24x24 button gets an 18x18
                // rectangle at (3,3).
                e.Graphics.FillRectangle(new SolidBrush(CalsavexPalette.BasePalette.extra33), 3, 3, Width - 6, Height - 6);

            }
            else if (ImageNormal != null)
            {
                // Hover needs both Selected and an over image; without imgOver a selected button
                // is painted like a normal one.
                if (Selected && imgOver != null)
                {
                    Image = imgOver;

                    e.Graphics.FillRectangle(
                        new LinearGradientBrush(new Point(0, 0), new Point(0, Height),
                                                            CalsavexPalette.BasePalette.extra34, CalsavexPalette.BasePalette.extra35),
                        3,
                        3,
                        Width - 6,
                        Height - 6);

                }
                else if (imgNormal != null)
                {
                    Image = imgNormal;
                    e.Graphics.FillRectangle(
                        new LinearGradientBrush(new Point(0, 0), new Point(0, Height),
                                                            CalsavexPalette.BasePalette.extra36, CalsavexPalette.BasePalette.extra37),
                        3,
                        3,
                        Width - 6,
                        Height - 6);
                }
            }
            else if (ImageDisabled != null)
            {
                // The disabled look is reached only when ImageNormal is null; Enabled itself is
                // not tested.
                Image = ImageDisabled;
                e.Graphics.FillRectangle(
                    new LinearGradientBrush(new Point(0, 0), new Point(0, Height),
                                                        CalsavexPalette.BasePalette.extra38, CalsavexPalette.BasePalette.extra39),
                    3,
                    3,
                    Width - 6,
                    Height - 6);
            }

            // Runs last so the image and text are drawn on top of the filled backdrop.
            base.OnPaint(e);
        }
    }
}
