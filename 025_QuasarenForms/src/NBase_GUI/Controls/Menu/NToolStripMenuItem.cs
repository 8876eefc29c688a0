/*
 * Menu item that keeps two copies of its caption, an on text and an off text with '&' trimmed from
 * the ends, and switches a private current caption between them as the mouse enters and leaves.
 * Setting Text refreshes both copies through UpdateOnOffText, and most appearance setters call
 * Invalidate so the item repaints with the new value. Init, which every constructor calls,
 * attaches the mouse, enable and paint handlers that share the IsOnTheMenu flag.
 * NToolStripMenuItemGridColumn builds on it to show and hide a DataGridViewColumn, keeping Checked
 * equal to the column's Visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Quasaren.Forms.NBase_GUI.Controls.Menu
{
    [ToolboxItem(true)]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.All)]
    public class NToolStripMenuItem : ToolStripMenuItem
    {

        #region Atributtes
        /// <summary>
        /// sf stays null until SF is assigned, because the SF setter is the only caller of
        /// InitializeStringFormat.
        /// </summary>
        StringFormat sf;
        #region Text
        /// <summary>
        /// Holds the caption for the current hover state: TextOn while the pointer is over the
        /// item, TextOff otherwise; the TextOff setter also writes it.
        /// </summary>
        private string myText = "";
        #endregion

        #region OnColors
        private Brush onBrush = Brushes.PaleGreen;
        private Color onFirstColor = Color.Black;
        private Color onSecondColor = Color.FromArgb(244, 149, 43);

        private Color onFirstColorFont = Color.White;
        private Color onSecondColorFont = CalsavexPalette.BasePalette.LightGray;

        private string textOn = "";

        private float onAngle = 110f;

        private float onAngleFont = 90f;
        #endregion

        #region OffColors
        private Color offFirstColorFont = Color.Gray;
        private Color offSecondColorFont = CalsavexPalette.BasePalette.Silver;

        private Color offEnabledFirstColorFont = Color.Black;
        private Color offEnabledSecondColorFont = Color.White;

        private float offAngleFont = 90f;

        private Brush offBrush = Brushes.PaleGreen;
        private float offAngle = 110f;
        private Color offFirstColor = Color.Black;
        private Color offSecondColor = Color.Black;

        private Color offEnableFirstColor = Color.DarkGray;
        private Color offEnableSecondColor = Color.WhiteSmoke;

        private string textOff = "";
        #endregion

        #region Border
        private Color border1 = Color.Black;
        private Color border2 = Color.White;
        private float borderAngle = 110f;
        #endregion

        #region Other Containers
        /// <summary>
        /// True between MouseEnter and MouseLeave; EnabledChanged forces it back to false.
        /// </summary>
        bool IsOnTheMenu = false;

        #endregion

        #region Position Atributes
        /// <summary>
        /// Default horizontal positions of 5, 25 and 120, exposed through the Stary properties
        /// whose setters invalidate.
        /// </summary>
        private int staryImagePositionX = 5;
        private int staryTextPositionX = 25;
        private int staryShutCatPositionX = 120;
        #endregion
        #endregion
        #region Constructors

        /// <summary>
        /// TextOn goes through its setter, which trims '&amp;' and invalidates, while textOff is
        /// written to the field as given; for text "&amp;Open", TextOn becomes "Open" and textOff
        /// stays "&amp;Open".
        /// </summary>
        public NToolStripMenuItem(string text, Image Image, EventHandler onClick)
            : base(text, Image, onClick)
        {
            Init();
            TextOn = text;
            textOff = text;
        }

        /// <summary>
        /// Only attaches handlers, so TextOn and TextOff stay empty until Text is set.
        /// </summary>
        public NToolStripMenuItem()
            : base()
        {
            Init();
        }

        public NToolStripMenuItem(string text, Image Image)
            : base(text, Image)
        {
            Init();
            TextOn = text;
            textOff = text;
        }

        public NToolStripMenuItem(string text, Image Image, EventHandler onClick, string name)
            : base(text, Image, onClick, name)
        {
            Init();
            TextOn = text;
            textOff = text;
        }


        /// <summary>
        /// Each constructor calls Init once, so each handler is attached once per instance; a
        /// second call would attach duplicates and run every handler twice.
        /// </summary>
        private void Init()
        {
            this.Paint += new PaintEventHandler(MenuElement_Paint);
            this.MouseEnter += new EventHandler(MenuElement_MouseEnter);
            this.MouseLeave += new EventHandler(MenuElement_MouseLeave);
            this.EnabledChanged += new EventHandler(MenuElement_EnabledChanged);
        }

        /// <summary>
        /// Centers text vertically and aligns it to the far edge, which is the right edge for
        /// left-to-right text.
        /// </summary>
        private void InitializeStringFormat()
        {
            sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Far;
        }
        #endregion
        #region Propiedades Generales
        /// <summary>
        /// Sobreescribe la propiedad Text
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // base.Text is set before UpdateOnOffText because that method reads Text back; in
                // the other order the old caption would be copied into TextOn and TextOff.
                base.Text = value;
                UpdateOnOffText();
            }
        }
        #endregion
        #region On

        /// <summary>
        /// Color de Fondo de la seccion seleccionada
        /// </summary>
        public Brush OnBrush
        {
            get
            {
                return onBrush;
            }
            set
            {
                onBrush = value;
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }


        /// <summary>
        /// Texto de Referencia seleccionado
        /// </summary>
        [Browsable(false)]
        public string TextOn
        {
            get
            {
                return textOn;
            }
            set
            {
                // A null value leaves textOn unchanged but still invalidates. Trim removes '&'
                // only at the ends: "&&Edit&" becomes "Edit", while "Sa&ve" is kept as is.
                if (value != null)
                {
                    textOn = value.Trim('&');
                }
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        } 
        #endregion

        #region Off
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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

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
                this.Invalidate();
            }
        }

        /// <summary>
        /// Texto de Referencia deseleccionado
        /// </summary>
        [Browsable(false)]
        public string TextOff
        {
            get
            {
                return textOff;
            }
            set
            {
                // Follows the same null rule as TextOn; a non-null value also replaces myText, so
                // the current caption switches to the new off text even while the pointer is over
                // the item.
                if (value != null)
                {
                    textOff = value.Trim('&');
                    myText = value.Trim('&');
                }
                    this.Invalidate();
            }
        }
        #endregion

        #region Border
        /// <summary>
        /// Color de Inicio del borde
        /// </summary>
        public Color Border1
        {
            get
            {
                return border1;
            }
            // Border1, Border2 and BorderAngle store their value without Invalidate, so a change
            // appears only on the next repaint caused elsewhere.
            set
            {
                border1 = value;
            }
        }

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

        /// <summary>
        /// Formato del texto a dibujar
        /// </summary>
        public StringFormat SF
        {
            get
            {
                return sf;
            }
            // Any assignment, whatever its value, makes InitializeStringFormat build a new
            // center/far format into sf; the assigned value itself is not stored.
            set
            {
                InitializeStringFormat();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Posicion en X de la imagen a dibujar
        /// </summary>
        public int StaryImagePositionX
        {
            get
            {
                return staryImagePositionX;
            }
            set
            {
                staryImagePositionX = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Posicion en X del texto a dibujar
        /// </summary>
        public int StaryTextPositionX
        {
            get
            {
                return staryTextPositionX;
            }
            set
            {
                staryTextPositionX = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Posicion en X de la imagen a dibujar
        /// </summary>
        public int StaryShutCatPositionX
        {
            get
            {
                return staryShutCatPositionX;
            }
            set
            {
                staryShutCatPositionX = value;
                this.Invalidate();
            }
        }

        #region Methods
        /// <summary>
        /// Clears the hover flag and restores the off caption before invalidating, so the repaint
        /// sees both in the off state.
        /// </summary>
        private void MenuElement_MouseLeave(object sender, EventArgs e)
        {
            IsOnTheMenu = false;
            myText = TextOff;
            this.Invalidate();
        }

        /// <summary>
        /// Sets the hover flag and the on caption before invalidating.
        /// </summary>
        private void MenuElement_MouseEnter(object sender, EventArgs e)
        {
            IsOnTheMenu = true;
            myText = TextOn;
            this.Invalidate();
        }

        /// <summary>
        /// Only forwards to the base, which raises the Paint event and so reaches
        /// MenuElement_Paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        private void MenuElement_Paint(object sender, PaintEventArgs e)
        {
            if (IsOnTheMenu)
            {
                if (this.Enabled)
                {
                }
                else
                {
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Fills the clip rectangle with the on gradient (OnFirstColor to OnSecondColor at
        /// OnAngle), then outlines it with a pen built from the border gradient.
        /// </summary>
        private void PaintWhenMouseIsOn(PaintEventArgs e)
        {
            // LinearGradientBrush throws for a rectangle of zero width or height, so this needs a
            // non-empty ClipRectangle.
            LinearGradientBrush onColorR = new LinearGradientBrush(e.ClipRectangle, OnFirstColor,
                                                                OnSecondColor,
                                                                OnAngle);

            LinearGradientBrush onTextColor = new LinearGradientBrush(e.ClipRectangle, OnFirstColorFont,
                                                                OnSecondColorFont,
                                                                OnAngleFont);

            e.Graphics.FillRectangle(onColorR, e.ClipRectangle);

            LinearGradientBrush BorderColor = new LinearGradientBrush(e.ClipRectangle, Border1,
                                                                    Border2, BorderAngle);
            // The outline is one pixel narrower and shorter because DrawRectangle covers width+1
            // by height+1 pixels; with a 100x22 clip at (0,0) the rectangle is 99x21, so its right
            // edge lands on column 99 and its bottom on row 21, the last ones inside the clip.
            Rectangle r = new Rectangle(e.ClipRectangle.X, e.ClipRectangle.Y,
                                        e.ClipRectangle.Width - 1, e.ClipRectangle.Height - 1);
            e.Graphics.DrawRectangle(new Pen(BorderColor), r);
        }

        private void PaintWhenMouseIsntOn(PaintEventArgs e)
        {
            LinearGradientBrush onColor;
            LinearGradientBrush onText;

            onColor = null;
            // Enabled items use OffFirstColor to OffSecondColor; disabled ones take the
            // OffEnableFirstColor to OffEnableSecondColor pair, both at OffAngle.
            if (this.Enabled)
            {
                onColor = new LinearGradientBrush(e.ClipRectangle, OffFirstColor,
                                                            OffSecondColor,
                                                            OffAngle);
            }
            else
            {
                onColor = new LinearGradientBrush(e.ClipRectangle, OffEnableFirstColor,
                                                            OffEnableSecondColor,
                                                            OffAngle);
            }

            onText = null;
            // The text brush follows the same split: OffFirstColorFont and OffSecondColorFont when
            // enabled, the OffEnabled font pair when disabled, both at OffAngleFont.
            if (this.Enabled)
            {
                onText = new LinearGradientBrush(e.ClipRectangle, OffFirstColorFont,
                                                            OffSecondColorFont,
                                                            OffAngleFont);
            }
            else
            {
                onText = new LinearGradientBrush(e.ClipRectangle, OffEnabledFirstColorFont,
                                                            OffEnabledSecondColorFont,
                                                            OffAngleFont);
            }

            // Only the background is filled in the off state; no border is drawn.
            e.Graphics.FillRectangle(onColor, e.ClipRectangle);
        }

        private void InitializeComponent()
        {

        }

        /// <summary>
        /// Clearing the flag on any enable change keeps a disabled item from staying in the on
        /// state until the next MouseLeave; myText is left as it was.
        /// </summary>
        private void MenuElement_EnabledChanged(object sender, EventArgs e)
        {
            IsOnTheMenu = false;
            this.Invalidate();
        }

        /// <summary>
        /// Update the values of TextOn and textOff
        /// </summary>
        public void UpdateOnOffText()
        {
            TextOn = Text;
            TextOff = Text;
        }

        #endregion
    }

    /// <summary>
    /// Menu entry tied to one grid column, where Checked shows whether the column is visible and a
    /// click flips both.
    /// </summary>
    public class NToolStripMenuItemGridColumn : NToolStripMenuItem
    {

        #region Methods

        DataGridViewColumn column;

        /// <summary>
        /// The header text becomes the caption and the column Name the item name, with no image; a
        /// null column throws NullReferenceException in the base call before the body runs.
        /// </summary>
        public NToolStripMenuItemGridColumn(DataGridViewColumn column, EventHandler onClick)
            : base(column.HeaderText, null, onClick, column.Name)
        {
            this.column = column;
            // Starts equal to column.Visible, so the first click hides a visible column.
            Checked = column.Visible;
        }

        public NToolStripMenuItemGridColumn(DataGridViewColumn column)
            : base(column.HeaderText, null, null, column.Name)
        {
            this.column = column;
            Checked = column.Visible;
        }


        protected override void OnClick(EventArgs e)
        {
            // base.OnClick runs first, so Click handlers, including one passed to the constructor,
            // see Checked before the flip; CheckOnClick stays at its default false, so Checked
            // changes once per click.
            base.OnClick(e);

            Checked = !Checked;

            // Written from the new Checked, so the item and column agree after every click.
            column.Visible = Checked;
        }

        /// <summary>
        /// Updates the Check property to reflect Visible property of the column.
        /// </summary>
        public void UpdateChecked()
        {
            // Call after the column's visibility changes by other means; nothing here listens to
            // the column, so Checked otherwise keeps its old value.
            Checked = column.Visible;
        }

        /// <summary>See base class documentation.</summary>
        protected override void Dispose(bool disposing)
        {
            // After disposal OnClick or UpdateChecked would throw NullReferenceException, since
            // column is null.
            this.column = null;

            base.Dispose(disposing);
        }

                #endregion

    }
}
