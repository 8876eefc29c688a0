/*
 * Masked text box for four three-character groups separated by dashes, with key filtering in
 * KeyDown and regrouping in KeyUp. KeyDown lets through only keys whose converted name contains a
 * character from permittedDataKey, plus Backspace. On an accepted key, KeyUp cuts the current text
 * into StringTable, one entry per group. It then writes the joined groups back and restores the
 * caret. Comma and period keys instead move the caret to the next comma.
 */
using System;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NMaskTextBoxIP : MaskedTextBox
    {
        private readonly char[] permittedDataKey = { (char)48, (char)49, (char)50, (char)51, (char)52, (char)53, (char)54, (char)55, (char)56, (char)57 };
        /// <summary>
        /// Holds the last split of the text. These initial entries are used until the first
        /// accepted key refreshes them.
        /// </summary>
        private string[] StringTable = { "    ", "    ", "    ", "    " };

        public NMaskTextBoxIP()
        {
            this.Mask = ">aaa-aaa-aaa-aaa";
            this.KeyDown += new KeyEventHandler(this._KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this._KeyUp);
        }

        private void _KeyDown(Object sender, KeyEventArgs e)
        {
            KeysConverter kc = new KeysConverter();
            string keyChar = kc.ConvertToString(e.KeyData);
            if (keyChar.IndexOfAny(permittedDataKey) == -1 && e.KeyCode != Keys.Back)
                e.SuppressKeyPress = true;
        }

        private void _KeyUp(Object sender, KeyEventArgs e)
        {
            KeysConverter kc = new KeysConverter();
            string keyChar = kc.ConvertToString(e.KeyData);
            int Start = this.SelectionStart;

            if ((keyChar.IndexOfAny(permittedDataKey) != -1) || e.KeyCode == Keys.Back)
            {
                // Group i starts at index i*4 and takes up to 3 characters. For a 9-character
                // text, groups 0 and 1 take 3 each, group 2 takes the single character at index 8,
                // and group 3 is empty.
                for (int i = 0; i < StringTable.Length; i++)
                {
                    if (this.Text.Length >= (i * 4) + 3)
                        StringTable[i] = this.Text.Substring(i * 4, 3);
                    else
                        StringTable[i] = this.Text.Length > i * 4 ? this.Text.Substring(i * 4, this.Text.Length - (i * 4)) : String.Empty;
                }
            }
            else
            {
                e.SuppressKeyPress = true;
                if (e.KeyCode == Keys.Oemcomma || e.KeyCode == Keys.OemPeriod)
                {
                    int pos = 0;
                    // Finds the first comma at or after the caret, with the search starting from
                    // index 1. If none is found, pos ends at -1 and the caret stays where it was.
                    do
                    {
                        pos = this.Text.IndexOf(',', pos + 1);
                    } while ((pos < Start) && (pos != -1));
                    if (pos > -1)
                        Start = pos;
                }
            }
            this.Text = String.Join("", StringTable);
            this.SelectionStart = Start;
        }
    }
}
