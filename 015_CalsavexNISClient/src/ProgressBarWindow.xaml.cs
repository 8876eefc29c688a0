/*
 * A window that reports a background job's progress. ReporterStatus may be called from any thread;
 * it routes every control change through a Dispatcher and sets the buttons, bar and label by
 * comparing the text with the translated "Working", "Complete" and "Cancelled" strings.
 * IsCompelete and IsCancle record how the job ended.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Logika interakcji dla klasy ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : ToolWindowBase
    {
        public ProgressBarWindow()
        {
            InitializeComponent();
            IsCompelete = false;
        }

        public bool IsCompelete { get; set; }
        public bool IsCancle { get; set; }
        /// <summary>
        /// Only the exact translated "Complete" sets IsCompelete true, and "Cancelled" sets it
        /// false.
        /// </summary>
        public void ReporterStatus(string text, int percent)
        {
            if(text == Translation.dictionary.Instance["Cancelled"])
            {
                this.Dispatcher.Invoke(new Action(() => IsCompelete = false));
            }
            if (text == Translation.dictionary.Instance["Complete"])
            {
                this.Dispatcher.Invoke(new Action(() => IsCompelete = true));
            }
            // Any text other than "Working" counts as finished: OK is enabled, the bar is
            // collapsed and Cancel is disabled.
            if (text != Translation.dictionary.Instance["Working"])
            {
                btnOK.Dispatcher.Invoke(new Action(() => btnOK.IsEnabled = true));
                progressBarSearch.Dispatcher.Invoke(new Action(() => progressBarSearch.Visibility = Visibility.Collapsed));
                btnCancle.Dispatcher.Invoke(new Action(() => btnCancle.IsEnabled = false));
            }
            else
            {
                btnOK.Dispatcher.Invoke(new Action(() => btnOK.IsEnabled = false));
                btnCancle.Dispatcher.Invoke(new Action(() => btnCancle.IsEnabled = true));
            }

            StatusLabel.Dispatcher.Invoke(new Action(() =>
            {
                // A percent is appended only when it is strictly between 1 and 100. For example,
                // 50 gives "Working 50%", while 1 or 100 show "Working" alone.
                if (text == Translation.dictionary.Instance["Working"] && percent > 1 && percent < 100)
                    StatusLabel.Content = text + " " + percent + "%";
                else
                    StatusLabel.Content = text;
            }));
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if ((string)StatusLabel.Content != Translation.dictionary.Instance["Working"])
            {
                DoClose();
            }
        }

        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before closing so it is already true when the window closes.
            IsCancle = true;
            DoClose();
        }
    }
}
