namespace Quasaren.Common.Base.Password
{
    partial class PasswordChangeControls
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        private void InitializeComponent()
        {
            this.textBox_pass1 = new Quasaren.Forms.NBase_GUI.Controls.NTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_pass2 = new Quasaren.Forms.NBase_GUI.Controls.NTextBox();
            this.button_accept = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox_pass1
            // 
            this.textBox_pass1.Location = new System.Drawing.Point(16, 16);
            this.textBox_pass1.Name = "textBox_pass1";
            this.textBox_pass1.Size = new System.Drawing.Size(279, 20);
            this.textBox_pass1.TabIndex = 1;
            this.textBox_pass1.UseSystemPasswordChar = true;
            this.textBox_pass1.TextChanged += new System.EventHandler(this.textBox_pass1_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "New password:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(114, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Replay new password:";
            // 
            // textBox_pass2
            // 
            this.textBox_pass2.Location = new System.Drawing.Point(16, 56);
            this.textBox_pass2.Name = "textBox_pass2";
            this.textBox_pass2.Size = new System.Drawing.Size(279, 20);
            this.textBox_pass2.TabIndex = 3;
            this.textBox_pass2.UseSystemPasswordChar = true;
            this.textBox_pass2.TextChanged += new System.EventHandler(this.textBox_pass2_TextChanged);
            // 
            // button_accept
            // 
            this.button_accept.BackColor = Quasaren.Forms.NBase_GUI.CalsavexPalette.BasePalette.DimGray;
            this.button_accept.Enabled = false;
            this.button_accept.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.button_accept.ForeColor = System.Drawing.Color.White;
            this.button_accept.Location = new System.Drawing.Point(220, 82);
            this.button_accept.Name = "button_accept";
            this.button_accept.Size = new System.Drawing.Size(75, 23);
            this.button_accept.TabIndex = 5;
            this.button_accept.Text = "Change";
            this.button_accept.UseVisualStyleBackColor = false;
            this.button_accept.Click += new System.EventHandler(this.button_accept_Click);
            // 
            // PasswordChangeControls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button_accept);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_pass2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_pass1);
            this.Name = "PasswordChangeControls";
            this.Size = new System.Drawing.Size(298, 109);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Quasaren.Forms.NBase_GUI.Controls.NTextBox textBox_pass1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Quasaren.Forms.NBase_GUI.Controls.NTextBox textBox_pass2;
        private System.Windows.Forms.Button button_accept;
        
    }
}
