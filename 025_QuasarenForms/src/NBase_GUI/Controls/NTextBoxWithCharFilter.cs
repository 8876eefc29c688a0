/*
 * A TextBox that keeps characters that are invalid in file names out of its contents. Typed keys
 * are filtered in KeyPress, and pasted text is cleaned before it is inserted. The Text getter
 * strips both invalid file-name and invalid path characters from whatever is stored, using the
 * static RemoveInvalidFileNameChars.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NTextBoxWithCharFilter : TextBox
    {
        public NTextBoxWithCharFilter()
        {
            InitializeComponent();
            Text = "";
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.KeyPress += new KeyPressEventHandler(_KeyPress);
            this.ResumeLayout(false);

        }

        public override string Text
        {
            // Only reads are cleaned and the stored text is kept as set, so after Text = "a/b" the
            // box still shows the slash but Text returns "ab".
            get => RemoveInvalidFileNameChars(base.Text);
            set => base.Text = value;
        }

        /// <summary>
        /// Digits and control keys such as Backspace bypass the check. The control-key exemption
        /// matters because on Windows the invalid set includes control characters, so without it
        /// Backspace would be swallowed.
        /// </summary>
        private void _KeyPress(object sender, KeyPressEventArgs e)
        {
            // if the char is a number, anything is ok
            if (!Char.IsDigit(e.KeyChar))
                //if "control chars" are ok 
                if (!Char.IsControl(e.KeyChar))
                {
                    //get the file-incompatible chars
                    char[] fileIncompatibleChars = Path.GetInvalidFileNameChars();
                    //and if  the char is one of those, don't allow entering
                    if (fileIncompatibleChars.Contains(e.KeyChar))
                        e.Handled = true;
                }
        }

        /// <summary>
        /// 0x302 is WM_PASTE. When the clipboard holds text the message is not passed to the base,
        /// and the selection is replaced with the cleaned text instead. Other messages, and pastes
        /// without text, go through normally.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // detect paste
            if (m.Msg == 0x302 && Clipboard.ContainsText())
            {
                // do not accept unvalid data
                this.SelectedText = RemoveInvalidFileNameChars(Clipboard.GetText());
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        public static string RemoveInvalidFileNameChars(string Str)
        {
            // Both sets are joined into one regex character class, escaped so that no character is
            // read as a metacharacter, and every match is removed. The regex is rebuilt on each
            // call.
            string regexSearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(Str, "");
        }
    }
}
