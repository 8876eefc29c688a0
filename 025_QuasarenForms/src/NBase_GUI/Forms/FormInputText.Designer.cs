namespace Quasaren.Forms.NBase_GUI.Forms
{
    partial class FormInputText
    {
        private Quasaren.Forms.NBase_GUI.Controls.NGroupBox nGroupBox1;
        private Quasaren.Forms.NBase_GUI.Controls.NTextBox textBox1;
        private Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture nButtonCancel;
        private Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture nButtonOk;

        private void InitializeComponent()
        {
            this.nButtonOk = new Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture();
            this.nButtonCancel = new Quasaren.Forms.NBase_GUI.Controls.CtrlNPicture();
            this.nGroupBox1 = new Quasaren.Forms.NBase_GUI.Controls.NGroupBox();
            this.textBox1 = new Quasaren.Forms.NBase_GUI.Controls.NTextBox();
            this.nGroupBox1.SuspendLayout();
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
            // nGroupBox1
            // 
            this.nGroupBox1.Controls.Add(this.textBox1);
            this.nGroupBox1.Location = new System.Drawing.Point(2, 3);
            this.nGroupBox1.Name = "nGroupBox1";
            this.nGroupBox1.Size = new System.Drawing.Size(443, 64);
            this.nGroupBox1.TabIndex = 1;
            this.nGroupBox1.TabStop = false;
            this.nGroupBox1.Text = "nGroupBoxEmail";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(9, 25);
            this.textBox1.MaxLength = 128;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(426, 20);
            this.textBox1.TabIndex = 0;
            // 
            // FormInputText
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = CalsavexPalette.BasePalette.Graphite;
            this.ClientSize = new System.Drawing.Size(449, 102);
            this.Controls.Add(this.nButtonOk);
            this.Controls.Add(this.nButtonCancel);
            this.Controls.Add(this.nGroupBox1);
            this.ForeColor = CalsavexPalette.BasePalette.Gainsboro;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "FormInputText";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Shown += new System.EventHandler(this.FormEmailAddressInput_Shown);
            this.nGroupBox1.ResumeLayout(false);
            this.nGroupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
