/*
 * Lets the user edit per-device log priorities, an alarm sound file and font colours, with all
 * labels taken from the translation dictionary. When the alarm file picker reports a loaded file,
 * the upload is passed to the view model held in the DataContext. The global colour button writes
 * one colour string into every listed priority item. The per-item colour button only recolours the
 * clicked button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calsavex.NIS.Client.Converters;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Translation;
using Color = System.Windows.Media.Color;
using ColorDialog = System.Windows.Forms.ColorDialog;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ConfigDevicePrioritiesWindow.xaml
    /// </summary>
    public partial class ConfigDevicePrioritiesWindow : UserControl
    {
        public ConfigDevicePrioritiesWindow()
        {
            InitializeComponent();
            setTexts();
            colorButtonGlobal.Background = new SolidColorBrush(Log.defaultFontColor);
            // OnFileLoad does nothing unless the DataContext is a ConfigDevicePrioritiesViewModel,
            // so the event is ignored until that view model is attached.
            AlarmFile.OnFileLoaded += OnFileLoad;
        }

        private void OnFileLoad(object sender, EventArgs e)
        {
            if (DataContext is ConfigDevicePrioritiesViewModel viewModel)
            {
                viewModel.UploadFile();
            }
        }

        private void setTexts()
        {
            // The filter string holds description and pattern pairs separated by bars, giving two
            // choices: wave and MP3.
            AlarmFile.Filter = "Wave files (*.wav)|*.wav|MP3 files (*.mp3)|*.mp3";
            txtPriorityAlarm.Text = dictionary.Instance["Priority"];
            legend1.Text = dictionary.Instance["1 - the highest"];
            legend5.Text = dictionary.Instance["5 - the lowest"];
            txtColorTitle.Text = dictionary.Instance["Color"];
        }

        //global color
        private void colorButtonGlobal_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            ColorDialog MyDialog = new ColorDialog();
            if (MyDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Builds a WPF colour from the WinForms dialog's ARGB parts, keeping alpha, so the
                // button shows the chosen colour.
                btn.Background = new SolidColorBrush(Color.FromArgb(MyDialog.Color.A, MyDialog.Color.R, MyDialog.Color.G, MyDialog.Color.B));

                var oItems = logsPrioritiesListView.ItemsSource;

                if (oItems != null)
                {

                    StringToBrushConverter converter = new StringToBrushConverter();
                    // Converts the button brush back into the string form stored on LogPriority,
                    // so every item receives the same value. Each item in the source is expected
                    // to be a LogPriority.
                    string newColor = (string)converter.ConvertBack(btn.Background, typeof(string), null, null);
                    foreach (var logPriority in oItems)
                    {
                        ((LogPriority)logPriority).FontColorString = newColor;
                    }

                    logsPrioritiesListView.ItemsSource = oItems;
                    // Refresh makes the list re-read its items so the changed colours are shown.
                    logsPrioritiesListView.Items.Refresh();
                }

            }
        }


        //item color
        private void colorButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            ColorDialog MyDialog = new ColorDialog();
            // Only the button background changes here; no priority item is written by this
            // handler.
            if (MyDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                btn.Background = new SolidColorBrush(Color.FromArgb(MyDialog.Color.A, MyDialog.Color.R, MyDialog.Color.G, MyDialog.Color.B));

        }
    }
}
