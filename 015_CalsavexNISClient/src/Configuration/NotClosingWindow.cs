/*
 * A WPF window that refuses to close unless DoClose was called or a DialogResult is set; the
 * hiding Close throws instead of closing.
 */
using System;
using System.Windows;

namespace Calsavex.NIS.Client.Configuration
{
    public class NotClosingWindow : Window
    {
        bool canClose;

        public NotClosingWindow()
        {
            base.Closing += NotClosingWindow_Closing;
        }

        private void NotClosingWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var window = sender as Window;
            // The cancel applies only while DialogResult has no value, so a window with a result
            // set is let through.
            if(!window.DialogResult.HasValue)
                e.Cancel = !canClose;
        }

        public void DoClose()
        {
            canClose = true;
            base.Close();
        }

        public new void Close()
        {
            throw new Exception("Użyj DoClose() lub DialogResult=true/false lub ustaw na przycisku IsCancel=true");
        }
    }
}
