/*
 * A dark-themed message box with a Yes/No/Cancel strip, an optional system icon and a collapsible
 * details box. The instance Show overloads and the static ShowF overloads, which each create a new
 * box, reach ShowNMBox. It runs Configure to set buttons, icon, text and caption, then ShowNM to
 * switch to the owner's thread, place the form and show it modally or modelessly. A button click
 * stores the answer in dialogResult and closes the form, and Show returns that field. The static
 * OffsetMultiplayer cascades successive boxes, and modeless boxes register their handles in a
 * shared list.
 */
using Quasaren.Base;
using Quasaren.Forms.NBase_GUI.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Forms
{
    public class NMessageBox : Form
    {
        /// <summary>
        /// Signature that ShowNM re-posts itself through when the owner control lives on another
        /// thread.
        /// </summary>
        public delegate void ShowNMessageBoxDelegate(IWin32Window owner);

        /// <summary>
        /// Read only when there is no owner and the box is modal; it then chooses CenterScreen over
        /// CenterParent.
        /// </summary>
        public bool SetPositionToScreenCenter = false;
        /// <summary>
        /// Shared by all boxes: the number of 10-pixel cascade steps for the next box. It is raised
        /// each time a box with an owner is placed and reset to 0 by any button click.
        /// </summary>
        public static int OffsetMultiplayer;
        /// <summary>
        /// When true the box is shown modelessly, its handle is added to the shared popup list and
        /// the count below is kept.
        /// </summary>
        public bool IsOnEventsActiveWindowList = false;
        /// <summary>
        /// Raised when a modeless box is shown and lowered in FormClosed, under the list's lock.
        /// </summary>
        public static int ActiveNMessageboxWindoCount = 0;
        /// <summary>
        /// Configure always overwrites this default before the box is shown.
        /// </summary>
        public NMessageBoxButtons Buttons = NMessageBoxButtons.NoCancel;
        /// <summary>
        /// Set once any icon is chosen and never cleared, so a later call with no icon on the same
        /// instance keeps the picture box visible with the old image.
        /// </summary>
        private bool isIcon = false;
        /// <summary>
        /// Returned when the form closes without a button click, for example from the title bar.
        /// ButtonsVisible presets OK for single-button boxes.
        /// </summary>
        private DialogResult dialogResult = DialogResult.Cancel;
        /// <summary>
        /// Set only by ShowAndAddCommitAfterClose and fired once in FormClosed.
        /// </summary>
        private ICommit commit = null;
        const string DetailsFormat = "Details {0}";
        ///<summary>geometryczna strzałka w górę</summary> 
        private string UpArrow { get { return string.Format(DetailsFormat, char.ConvertFromUtf32(9652)); } }
        ///<summary>gemetryczna strzałka w dół</summary> 
        private string DownArrow { get { return string.Format(DetailsFormat, char.ConvertFromUtf32(9662)); } }

        public NMessageBox()
        {
            // Controls must exist before the colours and event handlers below touch them. The
            // palette colours then replace the ones the designer set.
            InitializeComponent();
            InitializeControlsColors();
            this.yesNoCancelButtons.CancelClick += new System.EventHandler(this.yesNoCancel1_CancelClick);
            this.yesNoCancelButtons.NoClick += new System.EventHandler(this.yesNoCancel1_NoClick);
            this.yesNoCancelButtons.YesClick += new System.EventHandler(this.yesNoCancel1_YesClick);
        }

        private void InitializeControlsColors()
        {
            this.BackColor = CalsavexPalette.BasePalette.Graphite;
            this.ForeColor = CalsavexPalette.BasePalette.Gainsboro;
            this.yesNoCancelButtons.BackColor = CalsavexPalette.BasePalette.Transparent;
            this.txtMessageRichBox.BackColor = CalsavexPalette.BasePalette.Graphite;
            this.txtMessageRichBox.ForeColor = CalsavexPalette.BasePalette.Gainsboro;
            this.txtMessage.BackColor = CalsavexPalette.BasePalette.Graphite;
            this.txtMessage.ForeColor = CalsavexPalette.BasePalette.Gainsboro;
        }

        /// <summary>
        /// The Yes button doubles as the OK button. Only Buttons == OK reports OK; any other
        /// single-button value still reports Yes. Clicking any button resets the cascade, so the
        /// next box opens centred.
        /// </summary>
        private void yesNoCancel1_YesClick(object sender, EventArgs e)
        {
            this.dialogResult = DialogResult.Yes;
            if (this.Buttons == NMessageBoxButtons.OK) this.dialogResult = DialogResult.OK;
            OffsetMultiplayer = 0;
            this.Close();
        }

        private void yesNoCancel1_NoClick(object sender, EventArgs e)
        {
            this.dialogResult = DialogResult.No;
            OffsetMultiplayer = 0;
            this.Close();
        }

        private void yesNoCancel1_CancelClick(object sender, EventArgs e)
        {
            this.dialogResult = DialogResult.Cancel;
            OffsetMultiplayer = 0;
            this.Close();
        }

        public DialogResult Show(string text)
        {
            // The cast picks the owner overload; a bare null would match both Show(string, string)
            // and Show(IWin32Window, string).
            return this.Show((IWin32Window)null, text);
        }
        public DialogResult Show(string text, string caption)
        {
            return this.Show(null, text, caption);
        }
        public DialogResult Show(string text, string caption, NMessageBoxButtons buttons)
        {
            return this.Show(null, text, caption, buttons);
        }
        public DialogResult Show(string text, string caption, NMessageBoxButtons buttons, NMessageBoxIcons icon)
        {
            return this.Show(null, text, caption, buttons, icon);
        }
        public DialogResult ShowAndAddCommitAfterClose(IWin32Window _owner, string text, string caption, ICommit commit)
        {
            // The commit runs when the form closes. For a modal box that happens before this call
            // returns.
            this.commit = commit;
            return Show(_owner, text, caption);
        }
        /// <summary>
        /// For a modal box, dialogResult holds the clicked answer. A modeless or BeginInvoke'd box
        /// returns at once with the preset value.
        /// </summary>
        public DialogResult Show(IWin32Window _owner, string text)
        {
            ShowNMBox(_owner, text, "", NMessageBoxButtons.OK, NMessageBoxIcons.None);
            return dialogResult;
        }
        public DialogResult Show(IWin32Window _owner, string text, string caption)
        {
            ShowNMBox(_owner, text, caption, NMessageBoxButtons.OK, NMessageBoxIcons.None);
            return dialogResult;
        }
        public DialogResult Show(IWin32Window _owner, string text, string caption, NMessageBoxButtons buttons)
        {
            ShowNMBox(_owner, text, caption, buttons, NMessageBoxIcons.None);
            return dialogResult;
        }
        public DialogResult Show(IWin32Window _owner, string text, string caption, NMessageBoxButtons buttons, NMessageBoxIcons icon)
        {
            ShowNMBox(_owner, text, caption, buttons, icon);
            return dialogResult;
        }

        private void SetLocation(Screen _screen, int _offset)
        {
            // Centres on the full screen bounds, not the working area, then shifts both axes by
            // _offset × OffsetMultiplayer. Example: a 1920×1080 screen at (0,0) and a 450×160 form
            // give (735, 460); with offset 10 and multiplier 2 the box lands at (755, 480).
            int screenCenterX = (_screen.Bounds.Width / 2 - this.Width / 2);
            int screenCenterY = (_screen.Bounds.Height / 2 - this.Height / 2);
            this.Location = new Point(_screen.Bounds.Location.X + screenCenterX + _offset * OffsetMultiplayer, _screen.Bounds.Location.Y + screenCenterY + _offset * OffsetMultiplayer);
        }
        private void ShowNM(IWin32Window owner)
        {
            if (owner != null)
            {
                Control c = owner as Control;
                if (c != null && c.InvokeRequired)
                {
                    // A caller on a non-UI thread is re-posted to the owner's thread. A box that
                    // offers a choice is waited for, so its answer is returned; an OK box returns
                    // at once, before it is shown.
                    if (Buttons == NMessageBoxButtons.YesNoCancel || Buttons == NMessageBoxButtons.YesCancel || Buttons == NMessageBoxButtons.YesNo)
                        c.Invoke(new ShowNMessageBoxDelegate(ShowNM), owner);
                    else
                        c.BeginInvoke(new ShowNMessageBoxDelegate(ShowNM), owner);
                }
                else
                {
                    // The owner's screen is where the box is placed, so boxes open on the same
                    // monitor as their owner.
                    Screen screen = Screen.FromHandle(owner.Handle);
                    if (screen != null)
                    {
                        this.Left = screen.Bounds.Width;
                        this.Top = screen.Bounds.Height;
                        // Manual start position keeps Windows from moving the form after the
                        // locations set here.
                        this.StartPosition = FormStartPosition.Manual;
                        Location = screen.Bounds.Location;
                        // The first box in a row is centred. Later ones step down and right by 10
                        // pixels each; if the bottom edge would pass the working area height, the
                        // box falls back to the centre and the cascade restarts.
                        if (OffsetMultiplayer == 0)
                        {
                            this.SetLocation(screen, 0);
                        }
                        else
                        {
                            this.SetLocation(screen, 10);
                            if (this.Location.Y + this.Height > screen.WorkingArea.Height)
                            {
                                this.SetLocation(screen, 0);
                                OffsetMultiplayer = 0;
                            }
                        }
                        // Raised after placement, so a first box (multiplier 0) is centred and the
                        // second is offset by one step.
                        OffsetMultiplayer++;
                        // Show returns at once and the handle is registered in OnShown; ShowDialog
                        // blocks until the box closes.
                        if (IsOnEventsActiveWindowList)
                        {
                            Show(owner);
                            ActiveNMessageboxWindoCount++;
                        }
                        else
                        {
                            ShowDialog(owner);
                        }
                    }
                    else
                    {
                        OffsetMultiplayer++;
                        this.StartPosition = FormStartPosition.CenterParent;
                        if (IsOnEventsActiveWindowList)
                        {
                            Show(owner);
                            ActiveNMessageboxWindoCount++;
                        }
                        else
                        {
                            ShowDialog(owner);
                        }
                    }
                }
            }
            else
            {
                    // With no owner there is no screen to place on, so only a start position is
                    // chosen.
                    if (IsOnEventsActiveWindowList)
            {
                this.StartPosition = FormStartPosition.CenterParent;
                Show(owner);
                ActiveNMessageboxWindoCount++;
                    }
                    else
                    {
                        if (SetPositionToScreenCenter) StartPosition = FormStartPosition.CenterScreen;
                        else StartPosition = FormStartPosition.CenterParent;
                        ShowDialog();
                    }
            }

        }
        private void ShowNMBox(IWin32Window owner, string text, string caption, NMessageBoxButtons buttons, NMessageBoxIcons icon)
        {
            Configure(owner, text, caption, buttons, icon);
            ShowNM(owner);
        }
        private void ShowNMBox(IWin32Window owner, string text, string caption, string details, NMessageBoxButtons buttons, NMessageBoxIcons icon)
        {
            Configure(owner, text, caption, buttons, icon);
            // The details text stays hidden until btnDetails is clicked; only the button is made
            // visible here.
            this.tbDetails.Text = details;
            this.btnDetails.Visible = true;
            ShowNM(owner);
        }
        public void Configure(IWin32Window owner, string text, string caption, NMessageBoxButtons buttons, NMessageBoxIcons icon)
        {
            this.Buttons = buttons;
            // Buttons and icon go first because the text layout below depends on isIcon.
            ButtonsVisible(buttons);
            PictureBoxIconSettings(this.pictureBox_icon, icon);
            // Assigning Text fires textBox_message_TextChanged, which may switch a long message to
            // the rich box. MaxLength limits only typing, not this assignment.
            this.txtMessage.Text = text;
            if (this.txtMessageRichBox.Visible)
            {
                RichTextBoxSettings();
            }
            else
            {
                TextBoxTextSettings();
            }
            // On a Form, Text is the title bar, so the caption goes there.
            this.Text = caption;
            this.TopLevel = true;
        }

        static IWin32Window MainForm
        {
            get
            {
                // Takes the second open form, not the first. With one or no forms open the static
                // overloads pass a null owner.
                if (Application.OpenForms != null && Application.OpenForms.Count > 1) return Application.OpenForms[1]; else return null;
            }
        }


        public static DialogResult ShowF(IWin32Window owner, string text)
        {
            // Every static overload builds a fresh instance, so isIcon, layout widening and hidden
            // buttons never carry over between calls.
            NMessageBox msg = new NMessageBox();
            msg.ShowNMBox(owner, text, "", NMessageBoxButtons.OK, NMessageBoxIcons.None);
            return msg.dialogResult;
        }

        public static DialogResult ShowF(string text, bool centered)
        {
            NMessageBox msg = new NMessageBox();
            // Has an effect only when MainForm is null, since SetPositionToScreenCenter is read
            // only on the no-owner modal path.
            if (centered) msg.SetPositionToScreenCenter = true;
            msg.ShowNMBox(MainForm, text, "", NMessageBoxButtons.OK, NMessageBoxIcons.None);
            return msg.dialogResult;
        }


        public static DialogResult ShowF(string text)
        {
            return ShowF(MainForm, text);
        }

        public static DialogResult ShowF(IWin32Window owner, string text, string caption)
        {
            NMessageBox msg = new NMessageBox();
            msg.ShowNMBox(owner, text, caption, NMessageBoxButtons.OK, NMessageBoxIcons.None);
            return msg.dialogResult;
        }

        public static DialogResult ShowF(IWin32Window owner, string text, string caption, string details)
        {
            NMessageBox msg = new NMessageBox();
            // Uses the details variant of ShowNMBox, which reveals the Details toggle.
            msg.ShowNMBox(owner, text, caption, details, NMessageBoxButtons.OK, NMessageBoxIcons.None);
            return msg.dialogResult;
        }

        public static DialogResult ShowF(string text, string caption)
        {
            return ShowF(MainForm, text, caption);
        }

        public static DialogResult ShowF(string text, string caption, string details)
        {
            return ShowF(MainForm, text, caption, details);
        }

        public static DialogResult ShowF(IWin32Window owner, string text, string caption, NMessageBoxButtons buttons)
        {
            NMessageBox msg = new NMessageBox();
            msg.ShowNMBox(owner, text, caption, buttons, NMessageBoxIcons.None);
            return msg.dialogResult;
        }

        public static DialogResult ShowF(string text, string caption, NMessageBoxButtons buttons)
        {
            return ShowF(MainForm, text, caption, buttons);
        }

        public static DialogResult ShowF(IWin32Window owner, string text, string caption, NMessageBoxButtons buttons, NMessageBoxIcons icon)
        {
            NMessageBox msg = new NMessageBox();
            msg.ShowNMBox(owner, text, caption, buttons, icon);
            return msg.dialogResult;
        }

        public static DialogResult ShowF(string text, string caption, NMessageBoxButtons buttons, NMessageBoxIcons icon)
        {
            return ShowF(MainForm, text, caption, buttons, icon);
        }


        private void PictureBoxIconSettings(PictureBox p, NMessageBoxIcons icon)
        {
            // Each icon value loads the matching system icon and zooms it into the 48×48 box. None
            // hides the box only if no icon was set earlier on this instance.
            switch (icon)
            {
                case NMessageBoxIcons.Error:
                    p.Image = System.Drawing.SystemIcons.Error.ToBitmap();
                    p.SizeMode = PictureBoxSizeMode.Zoom;
                    isIcon = true;
                    break;
                case NMessageBoxIcons.Exclamation:
                    p.Image = System.Drawing.SystemIcons.Exclamation.ToBitmap();
                    p.SizeMode = PictureBoxSizeMode.Zoom;
                    isIcon = true;
                    break;
                case NMessageBoxIcons.None:
                    if (!isIcon) p.Visible = false;
                    break;
                case NMessageBoxIcons.Question:
                    p.Image = System.Drawing.SystemIcons.Question.ToBitmap();
                    p.SizeMode = PictureBoxSizeMode.Zoom;
                    isIcon = true;
                    break;
                case NMessageBoxIcons.Warning:
                    p.Image = System.Drawing.SystemIcons.Warning.ToBitmap();
                    p.SizeMode = PictureBoxSizeMode.Zoom;
                    isIcon = true;
                    break;
                case NMessageBoxIcons.Asterisk:
                    p.Image = System.Drawing.SystemIcons.Asterisk.ToBitmap();
                    p.SizeMode = PictureBoxSizeMode.Zoom;
                    isIcon = true;
                    break;
                case NMessageBoxIcons.Information:
                    p.Image = System.Drawing.SystemIcons.Information.ToBitmap();
                    p.SizeMode = PictureBoxSizeMode.Zoom;
                    isIcon = true;
                    break;
            }
        }
        private void ButtonsVisible(NMessageBoxButtons buttons)
        {
            // Buttons are only hidden, never re-shown, so reusing an instance with more buttons
            // keeps earlier hidden ones hidden.
            switch (buttons)
            {
                case NMessageBoxButtons.YesNoCancel:
                    break;
                case NMessageBoxButtons.YesCancel:
                    this.yesNoCancelButtons.NoVisible = false;
                    break;
                case NMessageBoxButtons.YesNo:
                    this.yesNoCancelButtons.CancelVisible = false;
                    break;
                // Every other value, including OK and NoCancel, gives a single button labelled Ok.
                // The OK preset means closing from the title bar also reports OK.
                default:
                    this.yesNoCancelButtons.YesText = "Ok";
                    this.yesNoCancelButtons.CancelVisible = false;
                    this.yesNoCancelButtons.NoVisible = false;
                    dialogResult = DialogResult.OK;
                    break;
            }
        }
        private void RichTextBoxSettings()
        {
            // Without an icon, the text takes over the icon's spot and width plus the 10-pixel
            // gap. With the designer sizes, 354 wide at (70,12) becomes 412 wide at (12,12). Each
            // call widens it again.
            if (!isIcon)
            {
                this.txtMessageRichBox.Width += this.pictureBox_icon.Width + 10;
                this.txtMessageRichBox.Location = new Point(this.pictureBox_icon.Location.X, this.pictureBox_icon.Location.Y);
            }
        }
        private void TextBoxTextSettings()
        {
            if (!isIcon)
            {
                this.txtMessage.Width += this.pictureBox_icon.Width + 10;
                this.txtMessage.Location = new Point(this.pictureBox_icon.Location.X, this.pictureBox_icon.Location.Y);
            }
        }
        private void textBox_message_TextChanged(object sender, EventArgs e)
        {
            // Messages longer than 154 characters are moved into the read-only rich box instead.
            if (this.txtMessage.TextLength > 154)
            {
                this.txtMessageRichBox.Text = this.txtMessage.Text;
                this.txtMessageRichBox.Visible = true;
                this.txtMessage.Visible = false;
                RichTextBoxSettings();
            }
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registration waits until the form is shown so that its Handle exists. The lock
            // guards the list, which modeless boxes from several threads may touch.
            if (IsOnEventsActiveWindowList)
            {
                lock (QuasarenEventHandlerElements.EventsPopupMessageWindowsHandlersList)
                {
                    QuasarenEventHandlerElements.EventsPopupMessageWindowsHandlersList.Add(this.Handle);
                }
            }
        }
        private void NMessageBox_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (IsOnEventsActiveWindowList)
            {
                lock (QuasarenEventHandlerElements.EventsPopupMessageWindowsHandlersList)
                {
                    // Unregistering and the count change happen under the same lock as
                    // registration.
                    QuasarenEventHandlerElements.EventsPopupMessageWindowsHandlersList.Remove(this.Handle);
                    ActiveNMessageboxWindoCount--;
                }
            }
            // The commit is cleared after it fires, so a reused instance does not fire it again.
            if (commit != null) { commit.AddCommitEvent(); commit = null; }
        }
        /// <summary>
        /// regulacja wielkości form okna
        /// </summary>
        private void SetMessageBoxHeight(int heightChange)
        {
            // Showing details adds tbDetails.Height + 10 (110 with the designer size) and hiding
            // subtracts the same. The form's MaximumSize still caps growth, and the 120 floor
            // stops it from collapsing.
            this.Height += heightChange;
            if (this.Height < 120) this.Height = 120;
        }
        private void btnClose_Click(object sender, EventArgs e) { this.Close(); }
        /// <summary>Kontrolka rozwinięcia informacji</summary> 
		private void btnDetails_Click(object sender, EventArgs e)
        {
            tbDetails.Visible = !tbDetails.Visible;

            // The button panel is undocked and everything is anchored to the top, so growing the
            // form leaves them in place. The details box, placed below the panel, appears in the
            // new space.
            panel_buttons.Dock = DockStyle.None;
            panel_buttons.Anchor = AnchorStyles.Top;
            tbDetails.Anchor = AnchorStyles.Top;
            this.txtMessageRichBox.Anchor = AnchorStyles.Top;
            this.txtMessage.Anchor = AnchorStyles.Top;
            // The label shows the direction the next click will move the box.
            this.btnDetails.Text = tbDetails.Visible ? this.UpArrow : this.DownArrow;

            SetMessageBoxHeight(tbDetails.Visible ? tbDetails.Height + 10 : -tbDetails.Height - 10);
        }

        #region Windows.construction
        /// <summary>
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Wyczyszczenie wszystkich używanych zasobów.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta formularzy systemu Windows

        /// <summary> 
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować 
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NMessageBox));
            this.pictureBox_icon = new System.Windows.Forms.PictureBox();
            this.panel_buttons = new System.Windows.Forms.Panel();
            this.btnDetails = new Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture();
            this.yesNoCancelButtons = new Quasaren.Forms.NBase_GUI.Controls.YesNoCancel();
            this.txtMessageRichBox = new System.Windows.Forms.RichTextBox();
            this.tbDetails = new System.Windows.Forms.TextBox();
            this.txtMessage = new Quasaren.Forms.NBase_GUI.Controls.NTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_icon)).BeginInit();
            this.panel_buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox_icon
            // 
            this.pictureBox_icon.Location = new System.Drawing.Point(12, 12);
            this.pictureBox_icon.Name = "pictureBox_icon";
            this.pictureBox_icon.Size = new System.Drawing.Size(48, 48);
            this.pictureBox_icon.TabIndex = 0;
            this.pictureBox_icon.TabStop = false;
            // 
            // panel_buttons
            // 
            this.panel_buttons.Controls.Add(this.btnDetails);
            this.panel_buttons.Controls.Add(this.yesNoCancelButtons);
            this.panel_buttons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_buttons.Location = new System.Drawing.Point(0, 82);
            this.panel_buttons.Name = "panel_buttons";
            this.panel_buttons.Size = new System.Drawing.Size(434, 40);
            this.panel_buttons.TabIndex = 2;
            // 
            // btnDetails
            // 
            this.btnDetails.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(105)))), ((int)(((byte)(105)))), ((int)(((byte)(105)))));
            this.btnDetails.HideText = false;
            this.btnDetails.Location = new System.Drawing.Point(12, 6);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(75, 22);
            this.btnDetails.Status = Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture.ctrlState.enabled;
            this.btnDetails.TabIndex = 10;
            this.btnDetails.Text = "Details";
            this.btnDetails.ToolTipString = "";
            this.btnDetails.Visible = false;
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // yesNoCancelButtons
            // 
            this.yesNoCancelButtons.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.yesNoCancelButtons.CancelStatus = Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture.ctrlState.enabled;
            this.yesNoCancelButtons.CancelVisible = true;
            this.yesNoCancelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.yesNoCancelButtons.Location = new System.Drawing.Point(0, 0);
            this.yesNoCancelButtons.MinimumSize = new System.Drawing.Size(216, 28);
            this.yesNoCancelButtons.Name = "yesNoCancelButtons";
            this.yesNoCancelButtons.NoStatus = Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture.ctrlState.enabled;
            this.yesNoCancelButtons.NoVisible = true;
            this.yesNoCancelButtons.Padding = new System.Windows.Forms.Padding(3);
            this.yesNoCancelButtons.ShowLineOnTheTop = false;
            this.yesNoCancelButtons.Size = new System.Drawing.Size(434, 40);
            this.yesNoCancelButtons.TabIndex = 0;
            this.yesNoCancelButtons.YesStatus = Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture.ctrlState.enabled;
            this.yesNoCancelButtons.YesVisible = true;
            // 
            // txtMessageRichBox
            // 
            this.txtMessageRichBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMessageRichBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(65)))), ((int)(((byte)(65)))));
            this.txtMessageRichBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMessageRichBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.txtMessageRichBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.txtMessageRichBox.Location = new System.Drawing.Point(70, 12);
            this.txtMessageRichBox.Name = "txtMessageRichBox";
            this.txtMessageRichBox.ReadOnly = true;
            this.txtMessageRichBox.ShortcutsEnabled = false;
            this.txtMessageRichBox.Size = new System.Drawing.Size(354, 61);
            this.txtMessageRichBox.TabIndex = 3;
            this.txtMessageRichBox.Text = "";
            this.txtMessageRichBox.Visible = false;
            // 
            // tbDetails
            // 
            this.tbDetails.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tbDetails.Location = new System.Drawing.Point(14, 121);
            this.tbDetails.MaximumSize = new System.Drawing.Size(450, 150);
            this.tbDetails.Multiline = true;
            this.tbDetails.Name = "tbDetails";
            this.tbDetails.ReadOnly = true;
            this.tbDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDetails.Size = new System.Drawing.Size(400, 100);
            this.tbDetails.TabIndex = 7;
            this.tbDetails.Visible = false;
            // 
            // txtMessage
            // 
            this.txtMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMessage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(65)))), ((int)(((byte)(65)))));
            this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMessage.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.txtMessage.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.txtMessage.Location = new System.Drawing.Point(70, 12);
            this.txtMessage.MaxLength = 128;
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.ShortcutsEnabled = false;
            this.txtMessage.Size = new System.Drawing.Size(354, 71);
            this.txtMessage.TabIndex = 4;
            this.txtMessage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMessage.TextChanged += new System.EventHandler(this.textBox_message_TextChanged);
            // 
            // NMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(65)))), ((int)(((byte)(65)))));
            this.ClientSize = new System.Drawing.Size(434, 122);
            this.Controls.Add(this.tbDetails);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.txtMessageRichBox);
            this.Controls.Add(this.panel_buttons);
            this.Controls.Add(this.pictureBox_icon);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(600, 300);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 150);
            this.Name = "NMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "NMessageBox";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NMessageBox_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_icon)).EndInit();
            this.panel_buttons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox_icon;
        private System.Windows.Forms.Panel panel_buttons;
        private System.Windows.Forms.RichTextBox txtMessageRichBox;
        private Quasaren.Forms.NBase_GUI.Controls.YesNoCancel yesNoCancelButtons;
        private Quasaren.Forms.NBase_GUI.Controls.NTextBox txtMessage;
        private Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture btnDetails;
        private System.Windows.Forms.TextBox tbDetails;
        #endregion
    }

}
