/*
 * Shows a labelled numeric entry box that masks its content. The real digits are kept in a private
 * string, and the text box shows one asterisk per digit. The Value setter and the TextChanged
 * handler both rewrite the box text, so they share a flag that makes the handler skip the change
 * event caused by their own rewrite. For user edits, the handler replays each reported change
 * against the stored digits and keeps insertions made only of number characters. It then re-masks
 * the box and restores the caret.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    public partial class NNumericBoxPassword : UserControl
    {
        /// <summary>
        /// Unmasked digits whose positions match the asterisks in the box, so text-change offsets
        /// apply to this string directly.
        /// </summary>
        private string val = string.Empty;
        /// <summary>
        /// False while this control assigns the box text itself, so the resulting TextChanged is
        /// treated as an echo rather than a user edit.
        /// </summary>
        private bool userChange = true;
        /// <summary>
        /// The handler processes edits only while this is true, and it starts true.
        /// </summary>
        private bool deserialization = true;

        public NNumericBoxPassword()
        {
            InitializeComponent();
        }

        public string Title
        {
            get
            {
                return (string)this.textBlock_Title.Content;
            }
            set
            {
                this.textBlock_Title.Content = value;
            }
        }


        public string Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
                // A null value is stored but leaves the displayed asterisks unchanged.
                if (val != null)
                {
                    userChange = false;
                    // Shows one asterisk per digit, e.g. "1234" becomes "****", and the cleared
                    // flag makes the handler ignore this assignment.
                    this.textBox_Value.Text = string.Empty.PadRight(val.Length, '*');
                    userChange = true;
                }
            }
        }

        private void textBox_Value_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (deserialization)
            {
                TextBox textBox = (TextBox)sender;
                if (userChange)
                {
                    int selectionStart = 0;
                    foreach (TextChange c in e.Changes)
                    {
                        if (c.RemovedLength > 0)
                        {
                            // Removed positions are cut from the stored digits at the same offset,
                            // e.g. deleting the asterisk at offset 1 of "152" leaves "12".
                            val = val.Substring(0, c.Offset) + val.Substring(c.Offset + c.RemovedLength);
                            selectionStart = c.Offset;
                        }

                        if (c.AddedLength > 0)
                        {
                            bool isValid = true;
                            // The added characters are read from the box, where they still appear
                            // in clear until re-masking.
                            string newChars = this.textBox_Value.Text.Substring(c.Offset, c.AddedLength);
                            for (int i = 0; i < newChars.Length; i++)
                            {
                                if (!Char.IsNumber(newChars[i]))
                                {
                                    isValid = false;
                                    break;
                                }

                            }
                            if (isValid)
                            {
                                // Example: with "12" stored and 5 typed at offset 1, "1" + "5" +
                                // "2" gives "152" and the caret goes to 2.
                                val = val.Substring(0, c.Offset) + this.textBox_Value.Text.Substring(c.Offset, c.AddedLength) + val.Substring(c.Offset);
                                selectionStart = c.AddedLength + c.Offset;
                            }
                            else
                            {
                                // Rejected input is not stored, the re-masking below removes it
                                // from the box, and the caret returns to where typing began.
                                selectionStart = c.Offset;
                            }
                        }
                    }

                    userChange = false;
                    string masked = string.Empty.PadRight(val.Length, '*');
                    bool alreadyMasked = textBox.Text == masked;
                    // When the text differs, this raises a nested TextChanged with the flag off,
                    // which the else branch below consumes by resetting the flag.
                    textBox.Text = masked;
                    // If the box already held the masked text, assigning it again raises no
                    // TextChanged, so the flag is restored here instead of by the next event.
                    if (alreadyMasked)
                    {
                        userChange = true;
                    }
                    this.textBox_Value.SelectionStart = selectionStart;
                }
                else
                {
                    userChange = true;
                }
            }
            else
            {
                deserialization = false;
            }
        }

        public void SetFocus()
        {
            this.textBox_Value.Focus();
        }

        public int MaxLength
        {
            get { return this.textBox_Value.MaxLength; }
            // Caps what the user can type, and that count matches the stored digit count because
            // each digit shows as one asterisk.
            set { this.textBox_Value.MaxLength = value; }
        }
    }
}
