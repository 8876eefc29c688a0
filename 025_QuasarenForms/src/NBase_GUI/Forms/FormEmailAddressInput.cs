/*
 * Shows a modal dialog that asks for one email address, enables Ok only while the text matches
 * regEmail, and hands the lowercased text back through a ref argument. Instance builds one shared
 * window lazily and reuses it, so result and the controls keep their state between calls. The
 * Shown handler resets result and the message label each time. Ok, Cancel and Enter set result
 * before closing, and GetEmailAddress reads it once ShowDialog returns.
 */
using System;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Forms
{
    public partial class FormEmailAddressInput : Form
    {
        /// <summary>
        /// Created on first access to Instance and never cleared here, so every caller shares the
        /// same window.
        /// </summary>
        private static FormEmailAddressInput singleton;

        bool result = false;
        /// <summary>
        /// The Form contain textbox for inputing email address. Control email spelling, then ok button enabled.
        /// </summary>
        public static System.Text.RegularExpressions.Regex regEmail =
    new System.Text.RegularExpressions.Regex(
        @"\b[A-Z0-9_%-]+@[A-Z0-9.-]+\.[A-Z]{2,4}\b",
        System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        public static FormEmailAddressInput Instance
        {
            get { if (singleton == null) singleton = new FormEmailAddressInput(); return singleton; }
        }

        private FormEmailAddressInput()
        {
            InitializeComponent();
            nButtonOk.BackColor = CalsavexPalette.BasePalette.DimGray;
            nButtonCancel.BackColor = CalsavexPalette.BasePalette.DimGray;
            BackColor = CalsavexPalette.BasePalette.Graphite;
            ForeColor = CalsavexPalette.BasePalette.Gainsboro;
            // Ok starts disabled, and only textBoxEmail_TextChanged turns it on, once the text
            // matches.
            nButtonOk.Enabled = false;

            Globalizator.Globalizator.TranslateStrings(this, "text");
            SetTexts();
        }

        private void SetTexts()
        {
            nButtonCancel.Text = text_cancel;
            nGroupBoxEmail.Text = text_email_address;
            this.Text = text_email_address;
        }
        private string text_cancel = "Cancel";
        private string text_bad_email = "Bad email address";
        private string text_email_address = "Email address";


        private void textBoxEmail_TextChanged(object sender, EventArgs e)
        {
            if (regEmail.IsMatch(textBoxEmail.Text))
            {
                label_message.Text = "";
                nButtonOk.Enabled = true;
            }
            else
            {
                label_message.Text = text_bad_email;
                nButtonOk.Enabled = false;
            }
        }

        public bool GetEmailAddress(ref string emailAddress)
        {
            // Setting the text here fires TextChanged, so Ok's state matches the passed-in address
            // before the dialog opens; Shown then clears the label.
            textBoxEmail.Text = emailAddress;
            ShowDialog();
            // Runs however the dialog closed, so the edited text is written back even after
            // Cancel; result tells the caller which way it closed.
            emailAddress = textBoxEmail.Text.ToLower();
            return result;
            }

        private void nButtonOk_Click(object sender, EventArgs e)
        {
            result = true;
            Close();
        }

        private void FormEmailAddressInput_Shown(object sender, EventArgs e)
        {
            result = false;
            label_message.Text = string.Empty;
        }

        private void nButtonCancel_Click(object sender, EventArgs e)
        {
            result = false;
            Close();
        }
        private void textBoxEmail_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                if (!string.IsNullOrWhiteSpace(textBoxEmail.Text) && string.IsNullOrWhiteSpace(label_message.Text) && nButtonOk.Enabled)
                {
                    result = true;
                    Close();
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
    }
}
