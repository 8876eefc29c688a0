/*
 * Shows the progress of a job whose reporter calls reporterStatus with translated status text and
 * a percentage. Each UI change goes through a Dispatcher, so reporterStatus can be called from a
 * worker thread. isCompelete records whether the job ended with the "Complete" text. Any status
 * other than "Working" ends the wait, enabling OK and hiding the bar.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : ToolWindowBase
    {
        public ProgressWindow()
        {
            InitializeComponent();
            isCompelete = false;
            btnOK.Content = Translation.dictionary.Instance["OK"];
        }
        public bool isCompelete { get; set; }
        public void reporterStatus(string text, int percent)
        {
            // Statuses are matched against translated strings, so the reporter must send the same
            // translated text.
            if (text == Translation.dictionary.Instance["Cancelled"])
            {
                this.Dispatcher.Invoke(() => { isCompelete = false; });
                
            }
            if (text == Translation.dictionary.Instance["Complete"])
            {
                this.Dispatcher.Invoke(() => { isCompelete = true; });
            }

            // Any text other than "Working", including an unknown one, is treated as final.
            if (text != Translation.dictionary.Instance["Working"])
            {
                btnOK.Dispatcher.Invoke(() => { btnOK.IsEnabled = true; });
                progressBarSearch.Dispatcher.Invoke(() => { progressBarSearch.Visibility = Visibility.Hidden; });
            }
            else
            {
                btnOK.Dispatcher.Invoke(() => { btnOK.IsEnabled = false; });
            }
            
            StatusLabel.Dispatcher.Invoke(() => { 
                // The percentage is shown only strictly between 1 and 100: 45 gives "Working 45%",
                // while 1 or 100 show plain "Working".
                if (text == Translation.dictionary.Instance["Working"] && percent > 1 && percent < 100) 
                    StatusLabel.Content = text + " " + percent.ToString() + "%";
                else
                    StatusLabel.Content = text; 
            });
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Closes only when the label differs from the plain "Working" text.
            if ((string)StatusLabel.Content != Translation.dictionary.Instance["Working"])
                DoClose();
        }
    }
}
