namespace Quasaren.Forms.NBase_GUI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Representa un control de tipo botón dibujado por código.
    /// </summary>
    [DefaultEvent("Click")]
    public class CtrlNPicture : UserControl
    {
        /// <summary>
        /// Representa el color del recuadro de foco del control.
        /// </summary>
        protected static readonly Color ColorFocus =
            Color.FromArgb(128, CalsavexPalette.BasePalette.Gray);

        private ToolTip toolTip1;
        private StringFormat stringFormat = new StringFormat();
        private string toolTipString = "";
        private string toolTipOnPaint = "";
        private bool hideText = false;
        /// <summary>
        /// Key for the StateChanged entry in Events, one per instance.
        /// </summary>
        private object eventStateChanged = new object();

        /// <summary>
        /// Estado regular del control.
        /// </summary>
        private ctrlState status = ctrlState.enabled;

        /// <summary>
        /// Texto del control.
        /// </summary>
        private string text = "";

        /// <summary>
        /// Color de la fuente cuando este control esta desactivado.
        /// </summary>
        internal Color textColorDisabled =
            CalsavexPalette.BasePalette.TextColorDisabled;

        /// <summary>
        /// Color de la fuente cuando este control esta activado.
        /// </summary>
        internal Color textColorEnabled =
            CalsavexPalette.BasePalette.TextColorEnabled;

        /// <summary>
        /// Color de la fuente cuando se pase el mouse por encima de este control.
        /// </summary>
        internal Color textColorOver =
            CalsavexPalette.BasePalette.TextColorOver;

        /// <summary>
        /// Color de la fuente cuando este control este seleccionado.
        /// </summary>
        internal Color textColorSelected =
            CalsavexPalette.BasePalette.TextColorSelected;

        /// <summary>
        /// Imagen del control cuando esta desactivado.
        /// </summary>
        internal Image imageDisabled =
            Quasaren.Forms.NBase_GUI.Properties.Resources.blank_disabled;

        /// <summary>
        /// Imagen del control cuando esta activado.
        /// </summary>
        internal Image imageEnabled =
            Quasaren.Forms.NBase_GUI.Properties.Resources.blank_enabled;

        /// <summary>
        /// Imagen del control cuando el mouse pasa por encima.
        /// </summary>
        internal Image imageOver =
            Quasaren.Forms.NBase_GUI.Properties.Resources.blank_over;

        /// <summary>
        /// Imagen del control cuando esta seleccionado.
        /// </summary>
        internal Image imageSelected =
            Quasaren.Forms.NBase_GUI.Properties.Resources.blank_selected;

        /// <summary>
        /// Owns toolTip1, so disposing it in Dispose also releases the tooltip.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Indica el estado visual del control.
        /// </summary>
        public enum ctrlState { disabled = 0, enabled = 1, over = 3, selected = 4 }

        /// <summary>
        /// Inicializa una nueva instancia de la clase CtrlNPicture.
        /// </summary>
        public CtrlNPicture()
        {
            InitializeComponent();
            this.BackColor = CalsavexPalette.BasePalette.DimGray;
            // UserPaint with AllPaintingInWmPaint makes OnPaint draw everything, background
            // included, in one double-buffered pass, so the Refresh that follows each state change
            // does not flicker.
            this.SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);
            this.Height = 22;

            stringFormat = StringFormat.GenericTypographic;
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.FormatFlags = StringFormatFlags.NoClip;
        }

        /// <summary>
        /// Obtiene o establece la descripción que aparece cuando el mouse se pasa por encima del control.
        /// </summary>
        public string ToolTipString
        {
            get { return toolTipString; }
            set
            {
                if (toolTipString != value)
                {
                    toolTipString = value;
                    // Sets the tooltip to this text alone. The overflow text is merged back in
                    // only when ToolTipOnPaint next changes.
                    this.toolTip1.SetToolTip(this, this.toolTipString);
                }
            }
        }

        /// <summary>
        /// Called on every paint, but the tooltip is reset only when the overflow text changes.
        /// Example: overflow "Guardar cambios" plus ToolTipString "Ctrl+S" gives "Guardar cambios",
        /// a new line, then "Ctrl+S". With no overflow, only "Ctrl+S" is shown.
        /// </summary>
        private string ToolTipOnPaint
        {
            get { return toolTipOnPaint; }
            set
            {
                if (toolTipOnPaint != value)
                {
                    toolTipOnPaint = value;
                    StringBuilder str = new StringBuilder(value);
                    if (!string.IsNullOrEmpty(toolTipString))
                    {
                        if (!string.IsNullOrEmpty(value))
                            str.Append(Environment.NewLine);
                        str.Append(toolTipString);
                    }
                    this.toolTip1.SetToolTip(this, str.ToString());
                }
            }
        }

        /// <summary>
        /// Permite ocultar u ver el texto.
        /// </summary>
        public bool HideText
        {
            get { return hideText; }
            set { hideText = value; Invalidate(); }
        }

        /// <summary>
        /// Tiene como destino el evento StateChanged.
        /// </summary>
        /// <param name="sender">El objeto de origen.</param>
        /// <param name="e">Los datos del evento.</param>
        public delegate void CtrlNPictureEventHandler(
            object sender, CtrlNPictureEventArgs e);

        /// <summary>
        /// Ocurre cuando se cambia de estado.
        /// </summary>
        public event CtrlNPictureEventHandler StateChanged
        {
            add
            {
                // The same per-instance object is both the key in Events and the lock for adding
                // and removing handlers.
                lock (eventStateChanged)
                {
                    Events.AddHandler(eventStateChanged, value);
                }
            }
            remove
            {
                lock (eventStateChanged)
                {
                    Events.RemoveHandler(eventStateChanged, value);
                }
            }
        }

        /// <summary>
        /// Proporciona datos para el evento StateChanged.
        /// </summary>
        public class CtrlNPictureEventArgs : EventArgs
        {
            private ctrlState state;

            /// <summary>
            /// Inicializa una nueva instancia de la clase CtrlNPictureEventArgs.
            /// </summary>
            /// <param name="state">El estado que identifica el control.</param>
            public CtrlNPictureEventArgs(ctrlState state)
            {
                State = state;
            }

            /// <summary>
            /// El estado del control.
            /// </summary>
            public ctrlState State
            {
                get { return state; }
                private set { state = value; }
            }
        }

        /// <summary>
        /// Cuando se cambia el estado.
        /// </summary>
        /// <param name="e">La información del evento.</param>
        protected virtual void OnStateChanged(CtrlNPictureEventArgs e)
        {
            CtrlNPictureEventHandler handler = Events[eventStateChanged]
                as CtrlNPictureEventHandler;
            // The lookup yields null when nobody subscribed, and the call is then skipped.
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Obtiene o establece el estado del control.
        /// </summary>
        public ctrlState Status
        {
            get { return status; }
            set
            {
                // There is no equality check, so every assignment repaints synchronously and
                // raises StateChanged, even when the state is the same. Refresh runs first, so
                // handlers see the control already drawn in the new state.
                status = value;
                Refresh();
                OnStateChanged(new CtrlNPictureEventArgs(status));
            }
        }

        /// <summary>
        /// Obtiene o establece el texto asociado a este control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public override string Text
        {
            get { return text; }
            set
            {
                // Stored in a private field without calling base.Text, so this setter raises no
                // TextChanged.
                text = value;
                Refresh();
            }
        }

        /// <summary>
        /// Cuando se dibuja el control.
        /// </summary>
        /// <param name="e">Información del evento.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // A hidden control paints nothing, not even the base background.
            if (!Visible)
                return;

            base.OnPaint(e);

            /* Dependiendo del estado: dibuja el rectángulo y el texto. */
            Color color = Color.Black;
            // ctrlState has no value 2. Any status outside the four cases draws no background or
            // image, and the text falls back to black.
            switch (status)
            {
                #region Si esta desactivdo.
                case ctrlState.disabled:
                    /* Fondo. */
                    e.Graphics.FillRectangle(
                        new LinearGradientBrush(
                            new Point(0, 0), new Point(0, Height),
                            CalsavexPalette.BasePalette.extra38,
                            CalsavexPalette.BasePalette.extra39),
                        0, 0, Width, Height);

                    /* Imagen. */
                    if (this.ImageDisabled != null)
                        e.Graphics.DrawImage(this.ImageDisabled,
                            0, 0, Width, Height);

                    /* Asigna el color de texto. */
                    color = TextColorDisabled;
                    break;
                #endregion

                #region De lo contrario, si esta activado.
                case ctrlState.enabled:
                    /* Fondo. */
                    e.Graphics.FillRectangle(
                        new LinearGradientBrush(
                            new Point(0, 0), new Point(0, Height),
                            CalsavexPalette.BasePalette.extra36,
                            CalsavexPalette.BasePalette.extra37),
                        0, 0, Width, Height);
                    /* Imagen. */
                    if (this.ImageEnabled != null)
                        e.Graphics.DrawImage(ImageEnabled,
                            0, 0, Width, Height);

                    // The rectangle starts at the last pixel row and is Height tall, so only that
                    // one row falls inside the control. With Height 22 it paints y = 21, a faint
                    // white line at alpha 40 under the enabled background.
                    e.Graphics.FillRectangle(
                        new SolidBrush(Color.FromArgb(40, 255, 255, 255)),
                        0, Height - 1, Width, Height);

                    color = TextColorEnabled;
                    break;
                #endregion

                #region De lo contrario, si se pasa por encima.
                case ctrlState.over:
                    // The gradient runs vertically from top to bottom and follows the current
                    // Height. Any image is then stretched over the whole client area on top of it.
                    e.Graphics.FillRectangle(
                        new LinearGradientBrush(
                            new Point(0, 0), new Point(0, Height),
                            CalsavexPalette.BasePalette.extra34,
                            CalsavexPalette.BasePalette.extra35),
                        0, 0, Width, Height);
                    if (this.ImageOver != null)
                        e.Graphics.DrawImage(imageOver, 0, 0, Width, Height);
                    color = TextColorOver;
                    break;
                #endregion

                #region De lo contrario, si esta seleccionado.
                case ctrlState.selected:
                    // The pressed state uses a flat fill instead of a gradient.
                    e.Graphics.FillRectangle(
                        new SolidBrush(CalsavexPalette.BasePalette.extra33),
                        0, 0, Width, Height);
                    if (this.ImageSelected != null)
                        e.Graphics.DrawImage(this.ImageSelected, 0, 0, Width, Height);
                    color = TextColorSelected;
                    break;
                    #endregion
            }

            // Se realiza el dibujado del texto.
            if (Text != "" && !HideText)
            {
                using (SolidBrush brush = new SolidBrush(color))
                {
                    if (Focused)
                    {
                        using (Pen pen = new Pen(ColorFocus))
                        {
                            pen.DashStyle = DashStyle.Dot;
                            // The focus rectangle is drawn only when there is visible text, inset
                            // 4 px on each side. For a 137 x 22 control it covers (4, 4, 129, 14).
                            e.Graphics.DrawRectangle(pen, Rectangle.Inflate(ClientRectangle, -4, -4));
                        }
                    }

                    // Measured without wrapping against the client size. If the text is wider or
                    // taller, e.g. 180 px of text in a 137 px control, the full text goes to the
                    // tooltip while DrawText shows it cut with an ellipsis.
                    Size textSize = TextRenderer.MeasureText(e.Graphics, Text, this.Font, this.ClientRectangle.Size, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    if (textSize.Width > ClientRectangle.Width || textSize.Height > ClientRectangle.Height)
                        ToolTipOnPaint = Text;
                    else
                        ToolTipOnPaint = "";

                    TextRenderer.DrawText(e.Graphics, Text, this.Font, this.ClientRectangle, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis);
                }
            }
        }

        /// <summary>
        /// Color de la fuente cuando este control esta desactivado.
        /// </summary>
        public Color TextColorDisabled
        {
            get { return this.textColorDisabled; }
        }

        /// <summary>
        /// Color de la fuente cuando este control esta activado.
        /// </summary>
        public Color TextColorEnabled
        {
            get { return this.textColorEnabled; }
        }

        /// <summary>
        /// Color de la fuente cuando se pase el mouse por encima de este control.
        /// </summary>
        public Color TextColorOver
        {
            get { return this.textColorOver; }
        }

        /// <summary>
        /// Color de la fuente cuando este control este seleccionado.
        /// </summary>
        public Color TextColorSelected
        {
            get { return this.textColorSelected; }
        }

        /// <summary>
        /// Imagen del control cuando esta desactivado.
        /// </summary>
        public Image ImageDisabled
        {
            get { return this.imageDisabled; }
        }

        /// <summary>
        /// Imagen del control cuando esta activado.
        /// </summary>
        public Image ImageEnabled
        {
            get { return this.imageEnabled; }
        }

        /// <summary>
        /// Imagen del control cuando el mouse pasa por encima.
        /// </summary>
        public Image ImageOver
        {
            get { return this.imageOver; }
        }

        /// <summary>
        /// Imagen del control cuando esta seleccionado.
        /// </summary>
        public Image ImageSelected
        {
            get { return this.imageSelected; }
        }

        private void CtrlNPicture_MouseEnter(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                Status = ctrlState.over;
            }
        }

        private void CtrlNPicture_MouseLeave(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                Status = ctrlState.enabled;
            }
            else
            {
                // If the control was disabled while the mouse was over it, leaving restores the
                // disabled look.
                Status = ctrlState.disabled;
            }
        }

        private void CtrlNPicture_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.Enabled)
            {
                Status = ctrlState.selected;
            }
        }

        private void CtrlNPicture_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.Enabled)
            {
                Status = ctrlState.enabled;
            }
            else
            {
                Status = ctrlState.disabled;
            }
        }

        private void CtrlNPicture_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the drawn state in step with Enabled. While disabled, the mouse and key
            // handlers that check Enabled leave the state alone.
            if (this.Enabled)
            {
                Status = ctrlState.enabled;
            }
            else
            {
                Status = ctrlState.disabled;
            }
        }

        /// <summary>
        /// Internal, so only types in this assembly can change the fixed-height rule.
        /// </summary>
        internal virtual  void SetConstHeight()
        {
            Height = 22;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Every resize goes through SetConstHeight, so in this class any height set by the
            // designer, a layout or code is put back to 22. The extended variant overrides it with
            // an empty body, so its height stays free.
            SetConstHeight();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Repaints so the focus rectangle appears.
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Resets a pressed look when focus leaves, so the control does not stay selected after
            // a mouse-down or key-down whose release never arrives here.
            if (this.Enabled)
                Status = ctrlState.enabled;
            else
                Status = ctrlState.disabled;
            Invalidate();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // A keyboard Click needs the Enter or Space key-down that set selected. OnLostFocus
            // resets the state, so a key released after focus moved here does not click.
            if (Status == ctrlState.selected)
                if (e.KeyCode  == Keys.Enter ||e.KeyCode  == Keys.Space)
                {
                    if (this.Enabled)
                    {
                        Status = ctrlState.enabled;
                    }
                    else
                    {
                        Status = ctrlState.disabled;
                    }

                    // Raised after the state is restored, so Click handlers see the control in its
                    // enabled or disabled state, not pressed.
                    this.OnClick(new EventArgs());
                }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode  == Keys.Enter ||e.KeyCode  == Keys.Space)
            {
                if (this.Enabled)
                {
                    Status = ctrlState.selected;
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        internal  void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.ShowAlways = true;
            // 
            // CtrlNPicture
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = CalsavexPalette.BasePalette.DimGray;
            this.Name = "CtrlNPicture";
            this.Size = new System.Drawing.Size(137, 43);
            this.MouseLeave += new System.EventHandler(this.CtrlNPicture_MouseLeave);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CtrlNPicture_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CtrlNPicture_MouseUp);
            this.EnabledChanged += new System.EventHandler(this.CtrlNPicture_EnabledChanged);
            this.MouseEnter += new System.EventHandler(this.CtrlNPicture_MouseEnter);
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// Representa un control de tipo botón dibujado por código. Controla imágenes.
    /// </summary>
    public class CtrlNPictureExtended : CtrlNPicture
    {
        /// <summary>
        /// Inicializa una nueva instancia de la clase CtrlNPictureExtended.
        /// </summary>
        public CtrlNPictureExtended()
        {
            this.Size = new System.Drawing.Size(137, 43);
        }

        /// <summary>
        /// Color de la fuente cuando este control esta desactivado.
        /// </summary>
        public Color TextColorDisabledSet
        {
            get { return this.textColorDisabled; }
            // These setters do not repaint. A new colour or image appears at the next paint, for
            // example on the next state change.
            set { this.textColorDisabled = value; }
        }

        /// <summary>
        /// Color de la fuente cuando este control esta activado.
        /// </summary>
        public Color TextColorEnabledSet
        {
            get { return this.textColorEnabled; }
            set { this.textColorEnabled = value; }
        }

        /// <summary>
        /// Color de la fuente cuando se pase el mouse por encima de este control.
        /// </summary>
        public Color TextColorOverSet
        {
            get { return this.textColorOver; }
            set { this.textColorOver = value; }
        }

        /// <summary>
        /// Color de la fuente cuando este control este seleccionado.
        /// </summary>
        public Color TextColorSelectedSet
        {
            get { return this.textColorSelected; }
            set { this.textColorSelected = value; }
        }

        /// <summary>
        /// Imagen del control cuando esta desactivado.
        /// </summary>
        public Image ImageDisabledSet
        {
            // The cast throws InvalidCastException when the stored image is not a Bitmap, such as
            // a Metafile.
            get { return (Bitmap)this.imageDisabled; }
            set { this.imageDisabled = value; }
        }

        /// <summary>
        /// Imagen del control cuando esta activado.
        /// </summary>
        public Image ImageEnabledSet
        {
            get { return this.imageEnabled; }
            set { this.imageEnabled = value; }
        }

        /// <summary>
        /// Imagen del control cuando el mouse pasa por encima.
        /// </summary>
        public Image ImageOverSet
        {
            get { return this.imageOver; }
            set { this.imageOver = value; }
        }

        /// <summary>
        /// Imagen del control cuando esta seleccionado.
        /// </summary>
        public Image ImageSelectedSet
        {
            get { return this.imageSelected; }
            set { this.imageSelected = value; }
        }

        internal override void SetConstHeight()
        {

        }
    }
}
