using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace Quasaren.Forms.Controls
{
    /// <summary>
    /// Text box for a folder path that completes the last segment from the folders on disk: typing
    /// "C:\Win" shows "C:\Windows" with the added part selected, so typing on replaces it.
    /// </summary>
    public class AutoCompleteTextBox : TextBox
    {
        private bool completing;
        private int lastLength;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            string text = Text;
            // Only typing forward completes; deleting leaves the text as it is.
            bool grew = text.Length > lastLength;
            lastLength = text.Length;
            if (completing || !grew)
                return;

            string match = Complete(text);
            if (match == null || match.Length <= text.Length)
                return;
            completing = true;
            Text = text + match.Substring(text.Length);
            Select(text.Length, match.Length - text.Length);
            lastLength = Text.Length;
            completing = false;
        }

        private static string Complete(string text)
        {
            try
            {
                string folder = Path.GetDirectoryName(text);
                string part = Path.GetFileName(text);
                if (string.IsNullOrEmpty(folder) || part.Length == 0 || !Directory.Exists(folder))
                    return null;
                return Directory.GetDirectories(folder, part + "*")
                    .Where(d => d.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(d => d)
                    .FirstOrDefault();
            }
            catch (Exception)
            {
                // A path with invalid characters or an unreadable folder offers nothing.
                return null;
            }
        }
    }
}
