/*
 * A borderless, always-on-top hint window shows either text, sized to fit its width, or a picture
 * scaled to its width, and stays on screen near a given point. Show displays it without taking
 * focus and starts a slow fade on timer1 that ends by hiding it; hovering pauses that fade. In
 * disappear mode, Hide runs a faster fade on the other timer instead of hiding at once.
 * Double-clicking a picture toggles a maximized viewer with zoom buttons, and the context menu
 * saves the picture to a file.
 */
using Quasaren.Forms.NBase_GUI.CalsavexPalette;
using Quasaren.Forms.NBase_GUI.Controls;
using Quasaren.Forms.NBase_GUI.Controls.Menu;
using Quasaren.Forms.NBase_GUI.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Forms
{
    public class FormHint : Form
    {
        #region Дллы Имп

        /// <summary>
        /// Imported so Show can make the window visible with SW_SHOWNOACTIVATE, without taking
        /// focus from the window the user is working in.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int ShowWindow(System.IntPtr hWnd, int cmdShow);

        [Flags]
        public enum ShowWindowState
        {
            /// <summary>
            /// Hides the window and activates another window.
            /// </summary>
            SW_HIDE = 0,
            /// <summary>
            /// Activates and displays a window. If the window is minimized, maximized, or arranged, 
            /// the system restores it to its original size and position. An application should specify 
            /// this flag when displaying the window for the first time.  
            /// <para>
            /// (flag: SW_SHOWNORMAL or SW_NORMAL)
            /// </para>
            /// </summary>
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            /// <summary>
            /// Activates the window and displays it as a minimized window.   
            /// <para>
            /// (flag: SW_SHOWMINIMIZED)
            /// </para>
            /// </summary>
            SW_SHOWMINIMIZED = 2,
            /// <summary>
            /// Activates the window and displays it as a maximized window.
            /// <para>
            /// (flag: SW_SHOWMAXIMIZED or SW_MAXIMIZE)
            /// </para>
            /// </summary>
            SW_SHOWMAXIMIZED = 3,
            SW_MAXIMIZE = 3,
            /// <summary>
            /// Displays a window in its most recent size and position. This value is similar to the 
            /// SW_SHOWNORMAL, except the window is not activated.
            /// <para>
            /// (flag: SW_SHOWNOACTIVATE)
            /// </para>
            /// </summary>
            SW_SHOWNOACTIVATE = 4,
            /// <summary>
            /// Activates the window and displays it in its current size and position. 
            /// <para>
            /// (flag: SW_SHOW)
            /// </para>
            /// </summary>
            SW_SHOW = 5,
            /// <summary>
            /// Minimizes the window and activates the next top-level window in the Z order.     
            /// <para>
            /// (flag: SW_MINIMIZE)
            /// </para>
            /// </summary>
            SW_MINIMIZE = 6,
            /// <summary>
            /// Displays the window as a minimized window. This value is similar to
            /// <see cref="SW_SHOWMINIMIZED"/>, except the 
            /// window is not activated.
            /// <para>
            /// (flag: SW_SHOWMINNOACTIVE)
            /// </para>
            /// </summary>
            SW_SHOWMINNOACTIVE = 7,
            /// <summary>
            /// Displays the window in its current size and position. This value is similar to
            /// <see cref="SW_SHOW"/>, except the window is not activated.
            /// <para>
            /// (flag: SW_SHOWNA)
            /// </para>
            /// </summary>
            SW_SHOWNA = 8,
            /// <summary>
            /// Activates and displays the window. If the window is minimized, maximized, or arranged, the 
            /// system restores it to its original size and position. An application should specify this 
            /// flag when restoring a minimized window.
            /// <para>
            /// (flag: SW_RESTORE)
            /// </para>
            /// </summary>
            SW_RESTORE = 9,
            /// <summary>
            /// Sets the show state based on the SW_* value specified in the STARTUPINFO structure passed to the 
            /// CreateProcess function by the program that started the application. An application should call 
            /// ShowWindow using this flag as the default to set the initial 
            /// show state
            /// The nCmdShow parameter is ignored in subsequent calls to ShowWindow.
            /// <para>
            /// (flag: SW_SHOWDEFAULT)
            /// </para>
            /// </summary>
            SW_SHOWDEFAULT = 10,
            /// <summary>
            /// Minimizes the thread's windows. If the calling thread does not own any windows, 
            /// the request is ignored. This flag should only be used when minimizing windows 
            /// from a different thread.
            /// </summary>
            SW_FORCEMINIMIZE = 11, SW_MAX = 11
        }
        #endregion

        #region Атрибуты

        /// <summary>
        /// When true, Hide starts the timer-driven fade in timer_Tick instead of hiding at once.
        /// </summary>
        bool bDisappearMode = false;
        /// <summary>
        /// True from the moment Hide starts the fade until timer_Tick hides the window;
        /// UpdatePosition treats a fading window as one that needs Show again.
        /// </summary>
        bool bDisappering = false;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Cursor position at the previous timer_Tick, used to nudge the fading window in the
        /// direction the cursor last moved.
        /// </summary>
        Point ptPrevMousePosition = new Point();

        /// <summary>
        /// Opacity that Show restores; the constructor replaces this 1.0 with the designer's 0.7.
        /// </summary>
        double maxOpacity = 1.0;
        /// <summary>
        /// Opacity used while the mouse is over a normal-state window and when an image is set.
        /// </summary>
        double enterOpacity = 0.9;
        /// <summary>
        /// Opacity removed per fade tick once the delay has passed; also the threshold at or below
        /// which the fade ends and the window hides.
        /// </summary>
        double stepDisappear = 0.1;
        /// <summary>
        /// Fade ticks counted since Show last reset it in disappear mode; multiplied by interval
        /// and compared with DELAY.
        /// </summary>
        private int cnt = 0;
        /// <summary>
        /// Milliseconds between disappear-mode fade ticks, applied to timer in Hide.
        /// </summary>
        private int interval = 40;

        private Font fontText = new Font("Arial", 12);

        /// <summary>
        /// Menu caption for saving; the static constructor passes this type to the translation
        /// call, and each instance copies the field into the menu item.
        /// </summary>
        public static string text_saveImage = "Save image";

        /// <summary>
        /// Текст подсказки.
        /// </summary>
        protected string textHint;
        private SizeF textSize;
        private Color textColor = Color.White;
        /// <summary>
        /// Drives the disappear-mode fade in timer_Tick; timer1 drives the separate slow fade that
        /// Show starts.
        /// </summary>
        protected Timer timer = new Timer();
        /// <summary>
        /// Milliseconds of fade ticks before opacity starts to drop: with 40 ms ticks, cnt*40 first
        /// exceeds 200 on the 6th tick.
        /// </summary>
        private const int DELAY = 200;

        enum EDirection
        {
            right = 0,
            down,
            left,
            up
        }

        /// <summary>
        /// Owner used by the parameterless Show; only a Form instance becomes Owner, and any other
        /// window yields null.
        /// </summary>
        public static IWin32Window DefaultOwner = null;

        private EDirection direct = EDirection.right;

        Image drawMyImage = null;

        /// <summary>
        /// Centered on both axes by the constructor; subclasses may change Alignment, as
        /// FormHintIcon does.
        /// </summary>
        protected StringFormat sf;

        bool isZoomEnabled = true;
        private NContextMenu nContextMenu1;
        private NToolStripMenuItem nToolStripMenuItem_saveImage;
        private FileDialog.NSaveFileDialog saveFileDialog_Image;
        private Timer timer1;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private CtrlNPicture btnDown;
        private CtrlNPicture ctrlNPicture1;
        private Panel panel4;

        bool isMouseIn = false;

        #endregion

        #region Конструкторы, деструкторы

        /// <summary>
        /// Runs once before any instance exists, so text_saveImage holds its final value when
        /// constructors read it.
        /// </summary>
        static FormHint()
        {
            Globalizator.Globalizator.TranslateStaticStrings(typeof(FormHint), "");
        }

        public Font FontText
        {
            get
            {
                return fontText;
            }
            set
            {
                fontText = value;
            }
        }

        public bool IsDisappering
        {
            get
            {
                return bDisappering;
            }
        }

        public bool IsDisappearMode
        {
            get
            {
                return bDisappearMode;
            }
            set
            {
                bDisappearMode = value;
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because every control and timer1 used below is
        /// created there.
        /// </summary>
        public FormHint()
        {
            InitializeComponent();

            nToolStripMenuItem_saveImage.OffSecondColorFont = BasePalette.Silver;
            nToolStripMenuItem_saveImage.OnSecondColorFont = BasePalette.LightGray;

            ctrlNPicture1.BackColor = BasePalette.DimGray;
            btnDown.BackColor = BasePalette.DimGray;
            panel3.BackColor = BasePalette.Graphite;

            // Zoom buttons follow IsZoomEnabled as it stands now, which is true unless changed;
            // SwitchFullWindow reapplies it each time the viewer opens.
            btnDown.Visible = IsZoomEnabled;
            ctrlNPicture1.Visible = IsZoomEnabled;

            this.FormBorderStyle = FormBorderStyle.None;
            timer.Tick += new System.EventHandler(this.timer_Tick);

            // Reads the designer Opacity of 0.7, making that the level Show restores.
            maxOpacity = Opacity;
            sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // Replaces the designer minimum of 200 wide, so short text hints can shrink the
            // window.
            MinimumSize = new Size(10, 10);

            this.TopMost = true;

            this.panel1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseWheel);

            // Manual placement, so the system does not replace the Location values assigned before
            // and after showing.
            StartPosition = FormStartPosition.Manual;
            this.Text = "";
            nToolStripMenuItem_saveImage.Text = text_saveImage;
        }

        private void panel1_MouseWheel(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Setting the text invalidates the form; OnPaint then measures the text and resizes the
        /// width through UpdateSize.
        /// </summary>
        public virtual string TextHint
        {
            get { return textHint; }
            set
            {
                textHint = value;
                Invalidate();
            }
        }

        public Color ColorText
        {
            get { return textColor; }
            set
            {
                textColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// One disappear-mode tick: while opacity is above stepDisappear, it nudges the window and,
        /// after DELAY, lowers opacity by stepDisappear; otherwise it stops and hides.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            cnt++;

            if (Opacity > stepDisappear)
            {
                Point pntDiff = new Point(Cursor.Position.X - ptPrevMousePosition.X, Cursor.Position.Y - ptPrevMousePosition.Y);

                // X moves +1 when the cursor's X grew or stayed the same, and Y moves +1 only when
                // Y grew, so a still cursor drifts the window right and up; the result passes
                // through CalculeteLocation.
                pntDiff = new Point(((pntDiff.X >= 0) ? 1 : -1) + Location.X, ((pntDiff.Y > 0) ? 1 : -1) + Location.Y);
                Location = pntDiff;

                ptPrevMousePosition = Cursor.Position;

                if (cnt * interval > DELAY)
                {
                    Opacity -= stepDisappear;
                }

                Invalidate();
            }
            else
            {
                // Uses base.Hide directly, because this class's Hide would restart the fade in
                // disappear mode.
                timer.Stop();
                base.Hide();
                bDisappering = false;
            }
        }

        private void labText_Click(object sender, EventArgs e)
        {

        }
        #endregion

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        /// <summary>
        /// Вызывается каждый раз, когда нужно изменить позицию подсказки. Подсказка размещается над курсором.
        /// </summary>
        public void UpdatePosition()
        {
            // Puts the bottom edge one pixel above the cursor tip; CalculeteLocation corrects only
            // right and bottom overflow.
            Point pntNew = new Point(Cursor.Position.X, Cursor.Position.Y - (Height + 1));

            Location = pntNew;

            // A fading window is still visible, but it needs Show to cancel the fade and restore
            // opacity.
            if (!this.Visible || this.IsDisappering)
            {
                this.Show();
            }
        }

        /// <summary>
        /// Устанавливаем свое изображение для подсказки.
        /// </summary>
        public Image DrawMyImage
        {
            get
            {
                return drawMyImage;
            }

            set
            {
                // Locks the form, the same object SwitchFullWindow locks, so an image replacement
                // and a mode switch cannot interleave.
                lock (this)
                {
                    // Any exception is swallowed; if copying the image throws, the previous image
                    // stays in place.
                    try
                    {
                        if (value != null)
                        {
                            // Setting an image returns the form to a borderless normal-state hint
                            // with the viewer panel hidden, so OnPaint draws the image itself.
                            WindowState = FormWindowState.Normal;
                            FormBorderStyle = FormBorderStyle.None;
                            panel3.Visible = false;
                            Opacity = enterOpacity;

                            // Copied into a new Bitmap so the form owns its image and can dispose
                            // the previous one.
                            Bitmap bmp = new Bitmap(value);
                            if (drawMyImage != null)
                            {
                                drawMyImage.Dispose();
                                drawMyImage = null;
                            }
                            drawMyImage = bmp;
                            if (drawMyImage.Width > 0)
                            {
                                // Height follows width by aspect ratio: a 640×480 image at width
                                // 300 gives 0.75 × 300 = 225.
                                double width = Width;
                                double div = (double)drawMyImage.Height / (double)drawMyImage.Width;
                                int hght = Convert.ToInt32(div * width);
                                Height = hght;
                            }
                        }
                        else
                        {
                            // With no image, OnPaint falls back to the text and the background
                            // fill.
                            drawMyImage = null;
                        }
                        Invalidate();
                    }
                    catch { }
                }
            }
        }

        public bool IsZoomEnabled
        {
            get
            {
                return isZoomEnabled;
            }
            set
            {
                isZoomEnabled = value;
            }
        }

        /// <summary>
        /// Hides the non-virtual Form.Show, so this method and the overload below run only through
        /// FormHint-typed references.
        /// </summary>
        public virtual void Show()
        {
            Show(DefaultOwner);
        }

        public virtual void Show(IWin32Window owner)
        {
            // Cancels a fade already running, so a reshown hint starts at full opacity again.
            if (bDisappearMode)
            {
                cnt = 0;
                this.Opacity = maxOpacity;
                timer.Stop();
                bDisappering = false;
            }

            Owner = owner as Form;


            TopLevel = true;

            // Shows the window without activating it; reading Handle creates the window if it does
            // not exist yet.
            FormHint.ShowWindow(this.Handle, (int)FormHint.ShowWindowState.SW_SHOWNOACTIVATE);
            // Reapplies Location so the on-screen correction uses the current size.
            UpdateLocation();

            // Only the borderless hint fades; the maximized viewer keeps its opacity and gets no
            // fade timer.
            if (this.WindowState == FormWindowState.Normal)
            {

                this.Opacity = maxOpacity;
                // timer1 removes opacity each tick and calls Hide once the value would drop below
                // zero; hovering pauses it.
                timer1.Start();
            }
        }

        /// <summary>
        /// Hides Form.Hide the same way Show hides Form.Show; in disappear mode the window stays
        /// visible until timer_Tick ends the fade.
        /// </summary>
        public void Hide()
        {
            if (bDisappearMode)
            {

                timer.Interval = this.interval;
                timer.Start();
                bDisappering = true;
            }
            else
                base.Hide();
        }

        /// <summary>
        /// Hook for subclasses; OnPaint calls it after the frame and before the text.
        /// </summary>
        protected virtual void DrawExtensions(PaintEventArgs e)
        {

        }

        /// <summary>
        /// Default width is the measured text plus 20 px, so a 130.4 px text gives 150.
        /// </summary>
        protected virtual void UpdateSize(SizeF textSize)
        {
            Width = (int)(textSize.Width + 20);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws only in hint mode; in the bordered viewer mode, the panels show the image
            // instead.
            if (FormBorderStyle != System.Windows.Forms.FormBorderStyle.None) return;
            base.OnPaint(e);
            using (Pen pen = new Pen(Color.FromArgb(200, 0, 0, 0), 1))
            {
                using (Pen bkpen = new Pen(Color.FromArgb(120, 0, 0, 0)))
                {
                    using (Pen pentext = new Pen(textColor))
                    {
                        // The width is recomputed on every paint of a text hint, so a text change
                        // resizes the window; image hints keep their width.
                        if ((textHint != "") && (drawMyImage == null))
                        {
                            textSize = e.Graphics.MeasureString(textHint, fontText);
                            UpdateSize(textSize);
                        }

                        RectangleF rc = new RectangleF(0, 0
                            , Width, Height);

                        if (this.drawMyImage != null)
                        {
                            e.Graphics.DrawImage(drawMyImage, rc);
                        }
                        else
                        {
                            // Translucent black fill drawn over the white BackColor.
                            e.Graphics.FillRectangle(bkpen.Brush, rc);

                        }

                        // Shrinking by one pixel keeps the right and bottom frame lines inside the
                        // client area.
                        rc.Width -= 1;
                        rc.Height -= 1;
                        e.Graphics.DrawRectangle(pen, rc.X, rc.Y, rc.Width, rc.Height);

                        DrawExtensions(e);

                        if ((textHint != "") && (drawMyImage == null))
                        {
                            // Insets 6 px on the left and right; sf centers the text in what
                            // remains.
                            rc.Inflate(-6, 0);
                            e.Graphics.DrawString(textHint, fontText, pentext.Brush, rc, sf);
                        }
                    }

                }

            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        private void FormHint_MouseDown(object sender, MouseEventArgs e)
        {
            bool enabled = false;

            // The Save item is visible only while there is an image. Disabling the
            // whole menu keeps it from opening when there is no image.
            if (drawMyImage == null)
            {
                nToolStripMenuItem_saveImage.Visible = false;
            }
            else
            {
                nToolStripMenuItem_saveImage.Visible = true;
                enabled = true;
            }

            nContextMenu1.Enabled = enabled;
        }

        private void button_close_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void FormHint_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            SwitchFullWindow();
        }

        /// <summary>
        /// Toggles between the hint and a maximized viewer; does nothing without an image.
        /// </summary>
        void SwitchFullWindow()
        {
            lock (this)
            {
                if (drawMyImage == null) return;
                if (WindowState != FormWindowState.Maximized)
                {
                    // Viewer mode: a captioned tool-window border, full opacity, and panel1 at the
                    // image's 1:1 size inside the scrolling panel4.
                    Text = TextHint;
                    ControlBox = true;
                    WindowState = FormWindowState.Maximized;
                    FormBorderStyle = FormBorderStyle.FixedToolWindow;
                    Opacity = 1;
                    panel3.Visible = true;
                    panel1.Width = drawMyImage.Width;
                    panel1.Height = drawMyImage.Height;
                    ctrlNPicture1.Visible = IsZoomEnabled;
                    btnDown.Visible = IsZoomEnabled;
                }
                else
                {
                    // Back to borderless hint mode at a fixed opacity of 0.7.
                    WindowState = FormWindowState.Normal;
                    FormBorderStyle = FormBorderStyle.None;
                    panel3.Visible = false;
                    Opacity = 0.7;
                }
            }
            // Repaints after the lock so OnPaint sees the new border style.
            Invalidate();
        }

        private void FormHint_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                Hide();
            }
        }

        private void saveFileDialog_Image_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (drawMyImage != null)
            {
                // FilterIndex is 1-based over the four filter entries: 1 JPEG, 2 BMP, 3 PNG
                // (preselected); the Default entry saves without an explicit format.
                switch (saveFileDialog_Image.FilterIndex)
                {
                    case 1:
                        drawMyImage.Save(saveFileDialog_Image.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case 2:
                        drawMyImage.Save(saveFileDialog_Image.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case 3:
                        drawMyImage.Save(saveFileDialog_Image.FileName, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    default:
                        drawMyImage.Save(saveFileDialog_Image.FileName);
                        break;
                }
            }
        }

        private void nToolStripMenuItem_saveImage_Click(object sender, EventArgs e)
        {
            // The dialog's FileOk handler does the actual saving.
            saveFileDialog_Image.ShowDialog();
        }

        private void FormHint_SizeChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void FormHint_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void FormHint_MouseEnter(object sender, EventArgs e)
        {
            isMouseIn = true;
            timer1.Stop();
            // Hovering raises opacity to enterOpacity only in hint mode; timer1 is paused in
            // either mode.
            if (this.WindowState == FormWindowState.Normal)
            {
                Opacity = enterOpacity;
            }
        }

        private void FormHint_MouseLeave(object sender, EventArgs e)
        {
            isMouseIn = false;

            if (this.WindowState == FormWindowState.Normal)
            {
                // Resumes the slow fade from the current opacity when the mouse leaves.
                timer1.Start();
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // With Interval 150, the step is 150 / 10000 = 0.015, so 0.7 fades out in about 47
            // ticks, roughly 7 s.
            double newOpacity = Opacity - timer1.Interval / 10000.0;
            if (newOpacity < 0)
            {
                timer1.Stop();
                // In disappear mode, Hide starts the fast fade, which ends on its first tick
                // because opacity is already below stepDisappear.
                Hide();
            }
            else
                Opacity = newOpacity;
        }

        /// <summary>
        /// Zooms in by one image size per click: a 640×480 image goes 1280×960, then 1920×1440;
        /// panel4 scrolls whatever overflows.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            if (drawMyImage != null)
            {
                panel1.Width += drawMyImage.Width;
                panel1.Height += drawMyImage.Height;
            }
        }

        /// <summary>
        /// Zooms out by the same step and never below 1:1, since it stops once the width equals the
        /// image width.
        /// </summary>
        private void ctrlNPicture1_Click(object sender, EventArgs e)
        {
            if (drawMyImage != null)
                if (panel1.Width > drawMyImage.Width)
                {
                    panel1.Width -= drawMyImage.Width;
                    panel1.Height -= drawMyImage.Height;
                }

        }

        /// <summary>
        /// Stretches the image over panel1, so panel1's size sets the zoom.
        /// </summary>
        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            if (drawMyImage != null)
            {
                Rectangle rc = new Rectangle(0, 0, panel1.Width, panel1.Height);
                e.Graphics.DrawImage(drawMyImage, rc);
            }
        }

        #region Закрытие окна
        /// <summary>
        /// Detaches the fade handler so a closed form gets no further ticks.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= new System.EventHandler(this.timer_Tick);
            }
            base.OnClosed(e);
        }
        #endregion

        /// <summary>
        /// Keeps image hints at their aspect ratio as the width changes; the Height assignment
        /// re-enters this method once, and the equality check then stops it.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (drawMyImage != null)
                if (drawMyImage.Width > 0)
                {
                    double width = Width;
                    double div = (double)drawMyImage.Height / (double)drawMyImage.Width;
                    int hght = Convert.ToInt32(div * width);
                    if (Height != hght) Height = hght;
                }
            // Corrects the position again for the new size.
            UpdateLocation();
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Обновление позиции окна.
        /// </summary>
        private bool UpdateLocation()
        {
            // Self-assignment routes the current position through the Location setter and so
            // through CalculeteLocation; always returns true.
            this.Location = Location;
            return true;

        }

        /// <summary>
        /// Вычисление позиции окна.
        /// </summary>
        private Point CalculeteLocation(Point point)
        {
            // A bordered viewer window is left where it was placed.
            if (FormBorderStyle != FormBorderStyle.None) return point;
            int offset = 10;
            Point pnt = point;

            Screen scr = Screen.FromPoint(point);
            // Flips left by width plus twice the offset when the right edge plus 10 px passes the
            // working area: X 1800 and width 200 on a 1920-wide area give 2010 > 1920, so X = 1800
            // − 220 = 1580.
            if (point.X + Width + offset > scr.WorkingArea.X + scr.WorkingArea.Width) pnt = new Point(point.X - (Width + 2 * offset), pnt.Y);
            // Same rule vertically, flipping the window above the point.
            if (point.Y + Height + offset > scr.WorkingArea.Height + scr.WorkingArea.Y) pnt = new Point(pnt.X, point.Y - (Height + 2 * offset));

            return pnt;
        }

        /// <summary>
        /// Позиция окна.
        /// </summary>
        public new Point Location
        {
            get
            {
                return base.Location;
            }

            // Hides Control.Location, so only assignments through a FormHint reference get the
            // on-screen correction.
            set
            {
                base.Location = CalculeteLocation(value);
            }
        }

        private void panel1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            SwitchFullWindow();
        }

        private void panel4_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            SwitchFullWindow();
        }

        private void btnDown_StateChanged(object sender, Controls.CtrlNPicture.CtrlNPictureEventArgs e)
        {

        }

        /// <summary>
        /// The font and timer are released whatever the value of disposing; components only when
        /// disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (fontText != null) fontText.Dispose();

            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= new System.EventHandler(this.timer_Tick);
                timer.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
            this.nContextMenu1 = new NContextMenu();
            this.nToolStripMenuItem_saveImage = new NToolStripMenuItem();
            this.saveFileDialog_Image = new FileDialog.NSaveFileDialog();
            this.timer1 = new System.Windows.Forms.Timer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ctrlNPicture1 = new CtrlNPicture();
            this.btnDown = new CtrlNPicture();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.nContextMenu1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // nContextMenu1
            // 
            this.nContextMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nToolStripMenuItem_saveImage});
            this.nContextMenu1.Name = "nContextMenu1";
            this.nContextMenu1.Size = new System.Drawing.Size(135, 26);
            // 
            // nToolStripMenuItem_saveImage
            // 
            this.nToolStripMenuItem_saveImage.Border1 = System.Drawing.Color.Black;
            this.nToolStripMenuItem_saveImage.Border2 = System.Drawing.Color.White;
            this.nToolStripMenuItem_saveImage.BorderAngle = 110F;
            this.nToolStripMenuItem_saveImage.Name = "nToolStripMenuItem_saveImage";
            this.nToolStripMenuItem_saveImage.OffAngle = 110F;
            this.nToolStripMenuItem_saveImage.OffAngleFont = 90F;
            this.nToolStripMenuItem_saveImage.OffEnabledFirstColorFont = System.Drawing.Color.Black;
            this.nToolStripMenuItem_saveImage.OffEnabledSecondColorFont = System.Drawing.Color.White;
            this.nToolStripMenuItem_saveImage.OffEnableFirstColor = System.Drawing.Color.DarkGray;
            this.nToolStripMenuItem_saveImage.OffEnableSecondColor = System.Drawing.Color.WhiteSmoke;
            this.nToolStripMenuItem_saveImage.OffFirstColor = System.Drawing.Color.Black;
            this.nToolStripMenuItem_saveImage.OffFirstColorFont = System.Drawing.Color.Gray;
            this.nToolStripMenuItem_saveImage.OffSecondColor = System.Drawing.Color.Black;
            this.nToolStripMenuItem_saveImage.OffSecondColorFont = System.Drawing.Color.FromArgb(192, 192, 192);
            this.nToolStripMenuItem_saveImage.OnAngle = 110F;
            this.nToolStripMenuItem_saveImage.OnAngleFont = 90F;
            this.nToolStripMenuItem_saveImage.OnFirstColor = System.Drawing.Color.Black;
            this.nToolStripMenuItem_saveImage.OnFirstColorFont = System.Drawing.Color.White;
            this.nToolStripMenuItem_saveImage.OnSecondColor = System.Drawing.Color.FromArgb(244, 149, 43);
            this.nToolStripMenuItem_saveImage.OnSecondColorFont = System.Drawing.Color.FromArgb(211, 211, 211);
            stringFormat1.Alignment = System.Drawing.StringAlignment.Far;
            stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat1.LineAlignment = System.Drawing.StringAlignment.Center;
            stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
            this.nToolStripMenuItem_saveImage.SF = stringFormat1;
            this.nToolStripMenuItem_saveImage.Size = new System.Drawing.Size(134, 22);
            this.nToolStripMenuItem_saveImage.StaryImagePositionX = 5;
            this.nToolStripMenuItem_saveImage.StaryShutCatPositionX = 120;
            this.nToolStripMenuItem_saveImage.StaryTextPositionX = 25;
            this.nToolStripMenuItem_saveImage.Text = "Save image";
            this.nToolStripMenuItem_saveImage.TextOff = "Save image";
            this.nToolStripMenuItem_saveImage.TextOn = "Save image";
            this.nToolStripMenuItem_saveImage.Click += new System.EventHandler(this.nToolStripMenuItem_saveImage_Click);
            // 
            // saveFileDialog_Image
            // 
            this.saveFileDialog_Image.Filter = "JPEG|*.jpeg|BMP|*.bmp|PNG|*.png|Default|*.jpeg";
            this.saveFileDialog_Image.FilterIndex = 3;
            this.saveFileDialog_Image.Title = "Save";
            this.saveFileDialog_Image.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog_Image_FileOk);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 150;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel1
            // 
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(99, 52);
            this.panel1.TabIndex = 1;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            this.panel1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDoubleClick);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ctrlNPicture1);
            this.panel2.Controls.Add(this.btnDown);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(424, 25);
            this.panel2.TabIndex = 2;
            // 
            // ctrlNPicture1
            // 
            this.ctrlNPicture1.BackColor = System.Drawing.Color.FromArgb(105, 105, 105);
            this.ctrlNPicture1.HideText = false;
            this.ctrlNPicture1.Location = new System.Drawing.Point(94, 0);
            this.ctrlNPicture1.Name = "ctrlNPicture1";
            this.ctrlNPicture1.Size = new System.Drawing.Size(66, 22);
            this.ctrlNPicture1.Status = CtrlNPicture.ctrlState.enabled;
            this.ctrlNPicture1.TabIndex = 12;
            this.ctrlNPicture1.Text = "Zoom -";
            this.ctrlNPicture1.ToolTipString = "";
            this.ctrlNPicture1.Click += new System.EventHandler(this.ctrlNPicture1_Click);
            // 
            // btnDown
            // 
            this.btnDown.BackColor = System.Drawing.Color.FromArgb(105, 105, 105);
            this.btnDown.HideText = false;
            this.btnDown.Location = new System.Drawing.Point(22, 1);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(66, 22);
            this.btnDown.Status = CtrlNPicture.ctrlState.enabled;
            this.btnDown.TabIndex = 11;
            this.btnDown.Text = "Zoom +";
            this.btnDown.ToolTipString = "";
            this.btnDown.StateChanged += new CtrlNPicture.CtrlNPictureEventHandler(this.btnDown_StateChanged);
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.panel2);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(424, 354);
            this.panel3.TabIndex = 3;
            this.panel3.Visible = false;
            // 
            // panel4
            // 
            this.panel4.AutoScroll = true;
            this.panel4.Controls.Add(this.panel1);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 25);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(424, 329);
            this.panel4.TabIndex = 3;
            this.panel4.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panel4_MouseDoubleClick);
            // 
            // FormHint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(424, 354);
            this.ContextMenuStrip = this.nContextMenu1;
            this.Controls.Add(this.panel3);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimumSize = new System.Drawing.Size(200, 0);
            this.Name = "FormHint";
            this.Opacity = 0.7;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FormHint";
            this.TopMost = true;
            this.SizeChanged += new System.EventHandler(this.FormHint_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormHint_KeyDown);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.FormHint_MouseClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.FormHint_MouseDoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormHint_MouseDown);
            this.MouseEnter += new System.EventHandler(this.FormHint_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.FormHint_MouseLeave);
            this.nContextMenu1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
