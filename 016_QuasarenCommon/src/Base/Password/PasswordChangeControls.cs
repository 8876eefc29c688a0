using System;
using System.Windows.Forms;

namespace Quasaren.Common.Base.Password
{
    /// <summary>
    /// Control for password change.
    /// </summary>
    public partial class PasswordChangeControls : UserControl
    {
        Password pass;


        /// <summary>
        /// Init
        /// </summary>
        public PasswordChangeControls()
        {
            InitializeComponent();
            // Set after InitializeComponent so it overrides the designer's value at runtime.
            button_accept.BackColor = Quasaren.Forms.NBase_GUI.CalsavexPalette.BasePalette.DimGray;
        }


        /// <summary>
        /// Set or return ref to Password.
        /// </summary>
        public Password Pass
        {
            get { return pass; }
            set { pass = value; }
        }

        /// <summary>
        /// Is password same?
        /// </summary>
        /// <returns>Result.</returns>
        bool IsThisSamePassword()
        {
            // Ordinal, case-sensitive comparison. Two empty boxes also match, so clearing both
            // after typing enables the button with an empty password.
            if (textBox_pass1.Text == textBox_pass2.Text)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Is OK?
        /// </summary>
        /// <returns></returns>
        bool PasswordOK()
        {
            if (!IsThisSamePassword())
                return false;
            return true;
        }

        /// <summary>
        /// Refresh button accepted.
        /// </summary>
        void RefreshAccept()
        {
            // The button starts disabled and changes only on text changes, so it stays disabled
            // until the user types.
            if (PasswordOK())
                button_accept.Enabled = true;
            else
                button_accept.Enabled = false;
        }

        /// <summary>
        /// Is changed text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_pass1_TextChanged(object sender, EventArgs e)
        {
            RefreshAccept();           
        }

        /// <summary>
        /// Is changed text.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_pass2_TextChanged(object sender, EventArgs e)
        {
            RefreshAccept(); 
        }

        /// <summary>
        /// When button peresssed...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_accept_Click(object sender, EventArgs e)
        {
            if (pass != null)
            {
                pass.SetPassword(textBox_pass1.Text, true);
            }
            else
            {
                // With no Password assigned nothing is saved. Only this message is shown.
                MessageBox.Show("Variable pass isn't set");            
            }
            // Disposes the control whether or not a password was saved, so it cannot be used after
            // the click.
            Dispose();
        }

    }
}
