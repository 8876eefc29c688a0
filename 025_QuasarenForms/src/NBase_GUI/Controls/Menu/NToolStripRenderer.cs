using System;
using System.Windows.Forms;
using System.Drawing;

namespace Quasaren.Forms.NBase_GUI.Controls.Menu
{
    /// <summary>
    /// Renderer for tool strips and menus: plain item backgrounds, separators, arrow and check
    /// images, and text colours picked from selection and enabled state. The colour properties here
    /// are stored only; the drawing code in this class uses palette colours.
    /// </summary>
    public class NToolStripRenderer : ToolStripRenderer
    {
        #region Atributos

        #region Colores
        #region On
        private Color onFirstColor = Color.Black;
        /// <summary>
        /// Color de Inicio de la seccion seleccionada
        /// </summary>
        public Color OnFirstColor
        {
            get
            {
                return onFirstColor;
            }
            set
            {
                onFirstColor = value;
            }
        }

        private Color onSecondColor = Color.FromArgb(244, 149, 43);
        /// <summary>
        /// Color de Final de la seccion seleccionada
        /// </summary>
        public Color OnSecondColor
        {
            get
            {
                return onSecondColor;
            }
            set
            {
                onSecondColor = value;
            }
        }

        private Color onFirstColorFont = Color.White;
        /// <summary>
        /// Color de Inicio de la Fuente de la seccion seleccionada
        /// </summary>
        public Color OnFirstColorFont
        {
            get
            {
                return onFirstColorFont;
            }
            set
            {
                onFirstColorFont = value;
            }
        }

        private Color onSecondColorFont = Color.LightGray;
        /// <summary>
        /// Color de Termino de la Fuente de la seccion seleccionada
        /// </summary>
        public Color OnSecondColorFont
        {
            get
            {
                return onSecondColorFont;
            }
            set
            {
                onSecondColorFont = value;
            }
        }

        private float onAngle = 110f;
        /// <summary>
        /// Angulo del fondo seleccionada
        /// </summary>
        public float OnAngle
        {
            get
            {
                return onAngle;
            }
            set
            {
                onAngle = value;
            }
        }

        private float onAngleFont = 90f;
        /// <summary>
        /// Angulo de la fuente de la seccion seleccionada
        /// </summary>
        public float OnAngleFont
        {
            get
            {
                return onAngleFont;
            }
            set
            {
                onAngleFont = value;
            }
        }
        #endregion
        #region Off
        private Color offFirstColorFont = Color.Gray;
        /// <summary>
        /// Color de Inicio de la Fuente de la seccion deseleccionada
        /// </summary>
        public Color OffFirstColorFont
        {
            get
            {
                return offFirstColorFont;
            }
            set
            {
                offFirstColorFont = value;
            }
        }

        private Color offSecondColorFont = Color.Silver;
        /// <summary>
        /// Color de Termino de la Fuente de la seccion deseleccionada
        /// </summary>
        public Color OffSecondColorFont
        {
            get
            {
                return offSecondColorFont;
            }
            set
            {
                offSecondColorFont = value;
            }
        }

        private Color offEnabledFirstColorFont = Color.Black;
        /// <summary>
        /// Color de Inicio de la Fuente de la seccion deseleccionada
        /// </summary>
        public Color OffEnabledFirstColorFont
        {
            get
            {
                return offEnabledFirstColorFont;
            }
            set
            {
                offEnabledFirstColorFont = value;
            }
        }

        private Color offEnabledSecondColorFont = Color.White;
        /// <summary>
        /// Color de Termino de la Fuente de la seccion deseleccionada
        /// </summary>
        public Color OffEnabledSecondColorFont
        {
            get
            {
                return offEnabledSecondColorFont;
            }
            set
            {
                offEnabledSecondColorFont = value;
            }
        }

        private float offAngleFont = 90f;
        /// <summary>
        /// Angulo de la fuente de la seccion deseleccionada
        /// </summary>
        public float OffAngleFont
        {
            get
            {
                return offAngleFont;
            }
            set
            {
                offAngleFont = value;
            }
        }

        private Brush offBrush = Brushes.PaleGreen;
        /// <summary>
        /// Color de Fondo de la seccion deslecionada
        /// </summary>
        public Brush OffBrush
        {
            get
            {
                return offBrush;
            }
            set
            {
                offBrush = value;
            }
        }

        private float offAngle = 110f;
        /// <summary>
        /// Angulo del fondo de la seccion deseleccionada
        /// </summary>
        public float OffAngle
        {
            get
            {
                return offAngle;
            }
            set
            {
                offAngle = value;
            }
        }

        private Color offFirstColor = CalsavexPalette.ToolStripPalette.MenuItemBackground;
        /// <summary>
        /// Color de Inicio de la seccion deseleccionada
        /// </summary>
        public Color OffFirstColor
        {
            get
            {
                return offFirstColor;
            }
            set
            {
                offFirstColor = value;
            }
            }

        private Color offSecondColor = CalsavexPalette.ToolStripPalette.MenuItemBackground;
        /// <summary>
        /// Color de Final de la seccion deseleccionada
        /// </summary>
        public Color OffSecondColor
        {
            get
            {
                return offSecondColor;
            }
            set
            {
                offSecondColor = value;
            }
        }

        private Color offEnableFirstColor = Color.DarkGray;
        /// <summary>
        /// Color de Inicio de la seccion deseleccionada cuando esta dessabilitado
        /// </summary>
        public Color OffEnableFirstColor
        {
            get
            {
                return offEnableFirstColor;
            }
            set
            {
                offEnableFirstColor = value;
            }
        }

        private Color offEnableSecondColor = Color.WhiteSmoke;
        /// <summary>
        /// Color de Final de la seccion deseleccionada cuando esta dessabilitado
        /// </summary>
        public Color OffEnableSecondColor
        {
            get
            {
                return offEnableSecondColor;
            }
            set
            {
                offEnableSecondColor = value;
            }
        }
        #endregion

        #region Border
        private Color border1 = Color.Black;
        /// <summary>
        /// Color de Inicio del borde
        /// </summary>
        public Color Border1
        {
            get
            {
                return border1;
            }
            set
            {
                border1 = value;
            }
        }

        private Color border2 = Color.White;
        /// <summary>
        /// Color de Final del borde
        /// </summary>
        public Color Border2
        {
            get
            {
                return border2;
            }
            set
            {
                border2 = value;
            }
        }

        private float borderAngle = 110f;
        /// <summary>
        /// Angulo del borde
        /// </summary>
        public float BorderAngle
        {
            get
            {
                return borderAngle;
            }
            set
            {
                borderAngle = value;
            }
        }
        #endregion

        #endregion

        #endregion


        private void PaintMenuItemBackgroundOn(ToolStripItemRenderEventArgs e)
        {

            // This pen is created and disposed without being used; only the orange fill is drawn.
            using (Pen pen = new Pen(CalsavexPalette.BasePalette.BlackLight))
            {
                using (Pen backgroundPen = new Pen(CalsavexPalette.BasePalette.Orange))
                {
                    // Fills the whole visible clip bounds, not just the item bounds.
                    e.Graphics.FillRectangle(backgroundPen.Brush, e.Graphics.VisibleClipBounds);
                }
            }
        }
        private void PaintMenuItemBackgroundOff(ToolStripItemRenderEventArgs e)
        {
            using (Pen backgroundPen = new Pen(CalsavexPalette.ToolStripPalette.MenuItemBackground))
            {
                e.Graphics.FillRectangle(backgroundPen.Brush, e.Graphics.VisibleClipBounds);
            }
        }

        /// <summary>
        /// Shared by the renderer and NToolStripSeparator so both draw separators the same way.
        /// </summary>
        public static void SeparatorRender(Graphics g, Rectangle bounds)
        {
            using (Pen backgroundPen = new Pen(CalsavexPalette.ToolStripPalette.MenuItemBackground))
            {
                using (Pen pen = new Pen(CalsavexPalette.BasePalette.GrayDark))
                {
                    Rectangle rect = bounds;
                    // X and Y are set to 0 because the Graphics is item-relative while the bounds passed
                    // in from the renderer are in strip coordinates.
                    rect.X = 0;
                    rect.Y = 0;
                    // The background is widened by 10 pixels each side so it covers the margins;
                    // the line is then inset 10 pixels from each end at mid-height, so a 100x6
                    // rectangle gives a line from x+10 to x+90 at y=3.
                    g.FillRectangle(backgroundPen.Brush, Rectangle.Inflate(rect, 10, 0));
                    g.DrawLine(pen, new Point(rect.X + 10, rect.Y + rect.Height / 2), new Point(rect.X + rect.Width - 10, rect.Y + rect.Height / 2));
                }
            }
        }

        #region Overrides

        /// <summary>
        /// Called to draw the border of a ToolStrip.
        /// </summary>
        /// <param name="e">A ToolStripRenderEventArgs containing event data.</param>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Menu strips of type NMenuStrip keep the base border; other strips get a 4 pixel
            // border, and drop-downs use the same colour.
            if (!(e.ToolStrip is NMenuStrip))
            {
                Color color = CalsavexPalette.ToolStripPalette.ActiveBorder;
                if (e.ToolStrip.IsDropDown)
                    color = CalsavexPalette.ToolStripPalette.ActiveBorder;

                using (Pen borderPen = new Pen(color))
                {
                    borderPen.Width = 4;
                    e.Graphics.DrawRectangle(borderPen, e.AffectedBounds);
                }
            }
            else
                base.OnRenderToolStripBorder(e);
        }

        /// <summary>
        /// Called to draw the background of ToolStrip.
        /// </summary>
        /// <param name="e">A ToolStripRenderEventArgs containing event data.</param>
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            base.OnRenderToolStripBackground(e);
        }

        /// <summary>
        /// Called to draw the background of ToolStripContentPanel.
        /// </summary>
        /// <param name="e">A ToolStripContentPanelRenderEventArgs containing event data.</param>
        protected override void OnRenderToolStripContentPanelBackground(ToolStripContentPanelRenderEventArgs e)
        {
            base.OnRenderToolStripContentPanelBackground(e);
        }
        /// <summary>
        /// Called to draw the background of ToolStripPanel.
        /// </summary>
        /// <param name="e">A ToolStripPanelRenderEventArgs containing event data.</param>
        protected override void OnRenderToolStripPanelBackground(ToolStripPanelRenderEventArgs e)
        {
            base.OnRenderToolStripPanelBackground(e);
        }

        /// <summary>
        /// Called to draw the background of ToolStripStatusLabel.
        /// </summary>
        /// <param name="e">A ToolStripItemRenderEventArgs containing event data.</param>
        protected override void OnRenderToolStripStatusLabelBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderToolStripStatusLabelBackground(e);
        }

        /// <summary>
        /// Called to draw the background of a MenuItem such as a MenuStrip or ContextMenuStrip.
        /// </summary>
        /// <param name="e">A ToolStripItemRenderEventArgs containing event data.</param>
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Items that are not menu items get the flat menu background; menu items get orange
            // when selected and the menu background otherwise.
            if (!(e.Item is ToolStripMenuItem))
            {
                using (Pen pen = new Pen(CalsavexPalette.ToolStripPalette.ActiveBorder))
                {
                    using (Pen backgroundPen = new Pen(CalsavexPalette.ToolStripPalette.MenuItemBackground))
                    {
                        e.Graphics.FillRectangle(backgroundPen.Brush, Rectangle.Round(e.Graphics.VisibleClipBounds));
                    }
                }
            }
            else if (e.Item.Selected)
                PaintMenuItemBackgroundOn(e);
            else
                PaintMenuItemBackgroundOff(e);
        }

        protected override void OnRenderItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Only items on a drop-down are painted, black with a 4 pixel border; items elsewhere
            // get no background from this renderer.
            if (e.Item.IsOnDropDown)
            {
                using (Pen pen = new Pen(CalsavexPalette.ToolStripPalette.ActiveBorder))
                {
                    using (Pen backgroundPen = new Pen(Color.Black))
                    {
                        pen.Width = 4;
                        e.Graphics.FillRectangle(backgroundPen.Brush, Rectangle.Round(e.Graphics.VisibleClipBounds));
                        e.Graphics.DrawRectangle(pen, Rectangle.Round(e.Graphics.VisibleClipBounds));
                    }
                }
            }
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            SeparatorRender(e.Graphics, e.Item.Bounds);
        }

        /// <summary>
        /// The arrow is a bitmap resource drawn 2 pixels from the right edge of the content area
        /// and centred vertically; white pixels become transparent.
        /// </summary>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            Bitmap img = Properties.Resources.dropdownmenu;
            img.MakeTransparent(Color.White);
            // Example: an item 22 high and an image 16 high give a top margin of 3.
            int margin = Convert.ToInt32(e.Item.Height - img.Height) / 2;
            e.Graphics.DrawImage(img, e.Item.ContentRectangle.Width - (img.Width + 2), margin, img.Width, img.Height);
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderButtonBackground(e);
        }

        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderDropDownButtonBackground(e);
        }

        protected override void OnRenderGrip(ToolStripGripRenderEventArgs e)
        {
            base.OnRenderGrip(e);
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            base.OnRenderImageMargin(e);
        }

        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
        {
            base.OnRenderItemImage(e);
        }

        protected override void OnRenderLabelBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderLabelBackground(e);
        }

        protected override void OnRenderOverflowButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderOverflowButtonBackground(e);
        }

        protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderSplitButtonBackground(e);
        }

        protected override void OnRenderStatusStripSizingGrip(ToolStripRenderEventArgs e)
        {
            base.OnRenderStatusStripSizingGrip(e);
        }

        /// <summary>
        /// Replaces the default check mark with an icon resource scaled to the image rectangle.
        /// </summary>
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            e.Graphics.DrawImage(Properties.Resources._v.ToBitmap(), e.ImageRectangle);
        }

        /// <summary>
        /// The text colour is picked from the palette by selection and enabled state before the
        /// base class draws the text.
        /// </summary>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (!e.Item.Selected)
            {
                e.TextColor = e.Item.Enabled ?
                    CalsavexPalette.ToolStripPalette.TextItemNormal :
                    CalsavexPalette.ToolStripPalette.TextItemDisableNormal;
            }
            else
            {
                e.TextColor = e.Item.Enabled ?
                    CalsavexPalette.ToolStripPalette.TextItemLight :
                    CalsavexPalette.ToolStripPalette.TextItemDisableLight;
            }

            base.OnRenderItemText(e);
        }

        #endregion
    }
}
