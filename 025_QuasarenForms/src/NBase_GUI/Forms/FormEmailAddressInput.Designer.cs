namespace Quasaren.Forms.NBase_GUI.Forms
{
    partial class FormEmailAddressInput
    {
        private System.ComponentModel.IContainer components = null;

        private Quasaren.Forms.NBase_GUI.Controls.NGroupBox nGroupBoxEmail;
        private System.Windows.Forms.Label label_message;
        private Quasaren.Forms.NBase_GUI.Controls.NTextBox textBoxEmail;
        private Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture nButtonCancel;
        private Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture nButtonOk;

        private void InitializeComponent()
        {
            this.nButtonOk = new Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture();
            this.nButtonCancel = new Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture();
            this.nGroupBoxEmail = new Quasaren.Forms.NBase_GUI.Controls.NGroupBox();
            this.label_message = new System.Windows.Forms.Label();
            this.textBoxEmail = new Quasaren.Forms.NBase_GUI.Controls.NTextBox();
            this.nGroupBoxEmail.SuspendLayout();
            this.SuspendLayout();
            // 
            // nButtonOk
            // 
            this.nButtonOk.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.nButtonOk.BackColor = CalsavexPalette.BasePalette.DimGray;
            this.nButtonOk.Location = new System.Drawing.Point(301, 73);
            this.nButtonOk.Name = "nButtonOk";
            this.nButtonOk.Size = new System.Drawing.Size(67, 22);
            this.nButtonOk.Status = Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture.ctrlState.enabled;
            this.nButtonOk.TabIndex = 11;
            this.nButtonOk.Text = "Ok";
            this.nButtonOk.ToolTipString = "";
            this.nButtonOk.Click += new System.EventHandler(this.nButtonOk_Click);
            // 
            // nButtonCancel
            // 
            this.nButtonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.nButtonCancel.BackColor = CalsavexPalette.BasePalette.DimGray;
            this.nButtonCancel.Location = new System.Drawing.Point(374, 73);
            this.nButtonCancel.Name = "nButtonCancel";
            this.nButtonCancel.Size = new System.Drawing.Size(67, 22);
            this.nButtonCancel.Status = Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture.ctrlState.enabled;
            this.nButtonCancel.TabIndex = 10;
            this.nButtonCancel.Text = "Cancel";
            this.nButtonCancel.ToolTipString = "";
            this.nButtonCancel.Click += new System.EventHandler(this.nButtonCancel_Click);
            // 
            // nGroupBoxEmail
            // 
            this.nGroupBoxEmail.Controls.Add(this.label_message);
            this.nGroupBoxEmail.Controls.Add(this.textBoxEmail);
            this.nGroupBoxEmail.Location = new System.Drawing.Point(2, 3);
            this.nGroupBoxEmail.Name = "nGroupBoxEmail";
            this.nGroupBoxEmail.Size = new System.Drawing.Size(443, 64);
            this.nGroupBoxEmail.TabIndex = 1;
            this.nGroupBoxEmail.TabStop = false;
            this.nGroupBoxEmail.Text = "nGroupBoxEmail";
            // 
            // label_message
            // 
            this.label_message.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label_message.Location = new System.Drawing.Point(7, 46);
            this.label_message.Name = "label_message";
            this.label_message.Size = new System.Drawing.Size(426, 16);
            this.label_message.TabIndex = 10;
            this.label_message.Text = "Write message";
            this.label_message.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxEmail
            // 
            this.textBoxEmail.Location = new System.Drawing.Point(7, 20);
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.Size = new System.Drawing.Size(426, 20);
            this.textBoxEmail.TabIndex = 0;
            this.textBoxEmail.TextChanged += new System.EventHandler(this.textBoxEmail_TextChanged);
            this.textBoxEmail.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxEmail_KeyDown);
            // 
            // FormEmailAddressInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = CalsavexPalette.BasePalette.Graphite;
            this.ClientSize = new System.Drawing.Size(449, 102);
            this.Controls.Add(this.nButtonOk);
            this.Controls.Add(this.nButtonCancel);
            this.Controls.Add(this.nGroupBoxEmail);
            this.ForeColor = CalsavexPalette.BasePalette.Gainsboro;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FormEmailAddressInput";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormEmailAddressInput";
            this.Shown += new System.EventHandler(this.FormEmailAddressInput_Shown);
            this.nGroupBoxEmail.ResumeLayout(false);
            this.nGroupBoxEmail.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
