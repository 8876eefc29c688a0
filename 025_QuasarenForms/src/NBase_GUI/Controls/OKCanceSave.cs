/*
 * Hosts Ok, Cancel and Save picture buttons, each in its own panel, and re-raises their clicks as
 * OkClick, CancelClick and SaveClick. Each button has properties that show or hide its panel or
 * pass through its Status. The constructor recolors the buttons from the palette after the
 * designer setup, then calls Globalizator.TranslateControls on the finished control.
 */
using System;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class OKCanceSave : UserControl
    {
        private CtrlNPicture ctrlNPicture_Cancel;
        private CtrlNPicture ctrlNPicture_Ok;
        private CtrlNPicture ctrlNPicture_Save;
        /// <summary>
        /// The three panels dock right and are laid out in reverse order of adding, which places
        /// them left to right as Ok, Cancel and Save at 72 pixels each. Hiding one lets the others
        /// close the gap toward the right.
        /// </summary>
        private System.Windows.Forms.Panel panelSave;
        private System.Windows.Forms.Panel panel_Cancel;
        private System.Windows.Forms.Panel panel_ok;

        public OKCanceSave()
        {
            InitializeComponent();
            ctrlNPicture_Cancel.BackColor = CalsavexPalette.BasePalette.DimGray;
            ctrlNPicture_Ok.BackColor = CalsavexPalette.BasePalette.DimGray;
            ctrlNPicture_Save.BackColor = CalsavexPalette.BasePalette.DimGray;
            this.BackColor = CalsavexPalette.BasePalette.Transparent;
            // This call runs last, once every child button and its text exist.
            Quasaren.Globalizator.Globalizator.TranslateControls(this);
        }

        /// <summary>
        /// The flag is read only while painting the background, and its setter does not invalidate,
        /// so a change shows at the next repaint.
        /// </summary>
        bool showLineOnTheTop = false;
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (showLineOnTheTop)
            {
                // The line is black and runs across the top row of pixels.
                e.Graphics.DrawLine(System.Drawing.Pens.Black, 0, 0, this.Width, 0);
            }
            
        }
        public bool ShowLineOnTheTop
        {
            get { return showLineOnTheTop; }
            set { showLineOnTheTop = value; }
        }

        //OkClick
        public event EventHandler OkClick;
        /// <summary>
        /// The sender passed on is the one given here, which for clicks is the CtrlNPicture that
        /// was pressed, not this control.
        /// </summary>
        public void onOkClick(object sender, EventArgs e)
        {
            if (OkClick != null)
                OkClick(sender, e);
        }
        /// <summary>
        /// This handler is wired to the Ok button's Click in InitializeComponent.
        /// </summary>
        private void ctrlNPicture_Ok_Click(object sender, EventArgs e)
        {
            onOkClick(sender, e);
        }
        public bool OkVisable
        {
            get { return this.panel_ok.Visible; }
            // Visible is assigned only when it changes, so setting the same value leaves the panel
            // untouched.
            set { if(panel_ok.Visible!=value)
                    this.panel_ok.Visible = value; }
        }
        /// <summary>
        /// Reads and writes pass straight through to the Status of the Ok button.
        /// </summary>
        public CtrlNPicture.ctrlState OkStatus
        {
            get { return this.ctrlNPicture_Ok.Status; }
            set { this.ctrlNPicture_Ok.Status = value; }
        }


        //CancelClick
        public event EventHandler CancelClick;
        public void onCancelClick(object sender, EventArgs e)
        {
            if (CancelClick != null)
                CancelClick(sender, e);
        }
        private void ctrlNPicture_Cancel_Click(object sender, EventArgs e)
        {
            onCancelClick(sender, e);
        }
        public bool CancelVisable
        {
            get { return this.panel_Cancel.Visible; }
            set
            {
                if(panel_Cancel.Visible != value)
                this.panel_Cancel.Visible = value;
            }
        }
        public CtrlNPicture.ctrlState CancelStatus { get { return this.ctrlNPicture_Cancel.Status; } set { this.ctrlNPicture_Cancel.Status = value; } }

        //SaveClick
        public event EventHandler SaveClick;
        public void onSaveClick(object sender, EventArgs e)
        {
            if (SaveClick != null)
                SaveClick(sender, e);
        }
        private void ctrlNPicture_Save_Click(object sender, EventArgs e)
        {
            onSaveClick(sender, e);
        }
        public bool SaveVisable
        {
            get { return this.panelSave.Visible; }
            set
            {
                if(panelSave.Visible != value)
                    this.panelSave.Visible = value;
            }
        }
        public CtrlNPicture.ctrlState SaveStatus
        {
            get { return this.ctrlNPicture_Save.Status; }
            set { this.ctrlNPicture_Save.Status = value; }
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
            this.ctrlNPicture_Cancel = new CtrlNPicture();
            this.ctrlNPicture_Ok = new CtrlNPicture();
            this.ctrlNPicture_Save = new CtrlNPicture();
            this.panelSave = new System.Windows.Forms.Panel();
            this.panel_Cancel = new System.Windows.Forms.Panel();
            this.panel_ok = new System.Windows.Forms.Panel();
            this.panelSave.SuspendLayout();
            this.panel_Cancel.SuspendLayout();
            this.panel_ok.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctrlNPicture_Cancel
            // 
            this.ctrlNPicture_Cancel.BackColor = CalsavexPalette.BasePalette.DimGray;
            this.ctrlNPicture_Cancel.Location = new System.Drawing.Point(4, 3);
            this.ctrlNPicture_Cancel.Name = "ctrlNPicture_Cancel";
            this.ctrlNPicture_Cancel.Size = new System.Drawing.Size(65, 22);
            this.ctrlNPicture_Cancel.Status = CtrlNPicture.ctrlState.enabled;
            this.ctrlNPicture_Cancel.TabIndex = 103;
            this.ctrlNPicture_Cancel.Text = "Cancel";
            this.ctrlNPicture_Cancel.ToolTipString = "";
            this.ctrlNPicture_Cancel.Click += new System.EventHandler(this.ctrlNPicture_Cancel_Click);
            // 
            // ctrlNPicture_Ok
            // 
            this.ctrlNPicture_Ok.BackColor = CalsavexPalette.BasePalette.DimGray;
            this.ctrlNPicture_Ok.Location = new System.Drawing.Point(3, 3);
            this.ctrlNPicture_Ok.Name = "ctrlNPicture_Ok";
            this.ctrlNPicture_Ok.Size = new System.Drawing.Size(65, 22);
            this.ctrlNPicture_Ok.Status = CtrlNPicture.ctrlState.enabled;
            this.ctrlNPicture_Ok.TabIndex = 104;
            this.ctrlNPicture_Ok.Text = "Ok";
            this.ctrlNPicture_Ok.ToolTipString = "";
            this.ctrlNPicture_Ok.Click += new System.EventHandler(this.ctrlNPicture_Ok_Click);
            // 
            // ctrlNPicture_Save
            // 
            this.ctrlNPicture_Save.BackColor = CalsavexPalette.BasePalette.DimGray;
            this.ctrlNPicture_Save.Location = new System.Drawing.Point(4, 3);
            this.ctrlNPicture_Save.Name = "ctrlNPicture_Save";
            this.ctrlNPicture_Save.Size = new System.Drawing.Size(65, 22);
            this.ctrlNPicture_Save.Status = CtrlNPicture.ctrlState.enabled;
            this.ctrlNPicture_Save.TabIndex = 102;
            this.ctrlNPicture_Save.Text = "Save";
            this.ctrlNPicture_Save.ToolTipString = "";
            this.ctrlNPicture_Save.Click += new System.EventHandler(this.ctrlNPicture_Save_Click);
            // 
            // panelSave
            // 
            this.panelSave.Controls.Add(this.ctrlNPicture_Save);
            this.panelSave.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelSave.Location = new System.Drawing.Point(144, 0);
            this.panelSave.Name = "panelSave";
            this.panelSave.Size = new System.Drawing.Size(72, 28);
            this.panelSave.TabIndex = 105;
            // 
            // panel_Cancel
            // 
            this.panel_Cancel.Controls.Add(this.ctrlNPicture_Cancel);
            this.panel_Cancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel_Cancel.Location = new System.Drawing.Point(72, 0);
            this.panel_Cancel.Name = "panel_Cancel";
            this.panel_Cancel.Size = new System.Drawing.Size(72, 28);
            this.panel_Cancel.TabIndex = 106;
            // 
            // panel_ok
            // 
            this.panel_ok.Controls.Add(this.ctrlNPicture_Ok);
            this.panel_ok.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel_ok.Location = new System.Drawing.Point(0, 0);
            this.panel_ok.Name = "panel_ok";
            this.panel_ok.Size = new System.Drawing.Size(72, 28);
            this.panel_ok.TabIndex = 107;
            // 
            // OKCanceSave
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = CalsavexPalette.BasePalette.Transparent;
            this.Controls.Add(this.panel_ok);
            this.Controls.Add(this.panel_Cancel);
            this.Controls.Add(this.panelSave);
            this.MinimumSize = new System.Drawing.Size(216, 28);
            this.Name = "OKCanceSave";
            this.Size = new System.Drawing.Size(216, 28);
            this.panelSave.ResumeLayout(false);
            this.panel_Cancel.ResumeLayout(false);
            this.panel_ok.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
