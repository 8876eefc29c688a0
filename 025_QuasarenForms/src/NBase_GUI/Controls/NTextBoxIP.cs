/*
 * Text box for a dotted IPv4 address, starting at 127.0.0.1. Its KeyPress handler lets through
 * digits and control characters and rejects other non-punctuation characters. Punctuation goes to
 * PunctationCondition, which accepts only a period, and only while CanAddComas allows another one.
 * IsIPv4 checks the whole text against a four-octet pattern on demand. PaleteMode recolours the
 * box in a light or dark pair with a single-line border.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quasaren.Forms.NBase_GUI.Enum;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NTextBoxIP : TextBox
    {
        private bool withPort = false;
        private CalsavexPaleteMode paleteMode;

        public NTextBoxIP() : base()
        {
            InitializeComponent();
            this.Text = "127.0.0.1";
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.KeyPress += new KeyPressEventHandler(_KeyPress);
            this.ResumeLayout(false);
        }

        private void _KeyPress(object sender, KeyPressEventArgs e)
        {
            // Filters typed characters only. Text set in code, or pasted with Ctrl+V (itself a
            // control character), skips this check.
            if (!Char.IsDigit(e.KeyChar))
                if (!Char.IsControl(e.KeyChar))
                {
                    if (Char.IsPunctuation(e.KeyChar))
                        PunctationCondition(e);
                    else
                        e.Handled = true;
                }
        }

        private void PunctationCondition(KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                if (!CanAddComas())
                    e.Handled = true;
            }
            else
                e.Handled = true;
        }

        public bool IsIPv4()
        {
            string pattern = @"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$";
            System.Text.RegularExpressions.Regex regex = new
             System.Text.RegularExpressions.Regex(pattern);
            return regex.IsMatch(this.Text);
        }

        private bool CanAddComas()
        {
            int selection = 0;
            if (this.SelectionLength > 0)
                selection = CheckTheAmountOfChar(this.SelectedText, '.');

            if (CheckTheAmountOfChar(this.Text, '.') < 3 + selection)
                return true;
            else return false;
        }

        private int CheckTheAmountOfChar(string text, char soughtSign)
        {
            // Counts every occurrence of soughtSign in text; an empty text gives 0.
            short checkingAmount = 0;
            foreach (char item in text)
            {
                if (item == soughtSign)
                {
                    checkingAmount++;
                }
            }
            return checkingAmount;
        }

        [Description("WithPort")]
        [Category("Calsavex")]
        public bool WithPort
        {
            get
            {
                return this.withPort;
            }
            set
            {
                this.withPort = value;
            }
        }

        [Description("Palete Mode")]
        [Category("Calsavex")]
        public CalsavexPaleteMode PaleteMode
        {
            get
            {
                return this.paleteMode;
            }
            set
            {
                this.paleteMode = value;
                this.InitializeControlsColor();
            }
        }

        private void InitializeControlsColor()
        {
            if (this.paleteMode == CalsavexPaleteMode.Light)
            {
                this.BackColor = CalsavexPalette.BasePalette.GrayLight;
                this.ForeColor = CalsavexPalette.BasePalette.TextDark;
            }
            else
            {
                this.BackColor = CalsavexPalette.BasePalette.Gray1;
                this.ForeColor = CalsavexPalette.BasePalette.TextLight;
            }
            this.BorderStyle = BorderStyle.FixedSingle;
        }
    }
}
