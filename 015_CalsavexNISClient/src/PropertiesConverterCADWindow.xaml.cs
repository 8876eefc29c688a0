/*
 * Prepares the window's width and height inputs, limited to 0 through 20000, sets the four button
 * captions from the translation dictionary, and disables both size inputs while the default-size
 * checkbox is checked.
 */
using Calsavex.NIS.Common;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for PropertiesConverterCADWindow.xaml
    /// </summary>
    public partial class PropertiesConverterCADWindow : ToolWindowBase
    {
        public PropertiesConverterCADWindow()
        {
            InitializeComponent();
            widthTextBox.Max = 20000;
            heightTextBox.Max = 20000;
            widthTextBox.Min = 0;
            heightTextBox.Min = 0;
            // Captions are looked up by their English text, which serves as the dictionary key.
            buttonSelect.Content = Translation.dictionary.Instance["Select all"];
            buttonUnselect.Content = Translation.dictionary.Instance["Deselect"];
            buttonOk.Content = Translation.dictionary.Instance["OK"];
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
        }       

        private void DefaultSizeCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state falls to the else
            // branch and re-enables the inputs.
            if (DefaultSizeCheckBox.IsChecked == true)
            {
                heightTextBox.IsEnabled = false;
                widthTextBox.IsEnabled = false;
            }
            else
            {
                heightTextBox.IsEnabled = true;
                widthTextBox.IsEnabled = true;
            }
        }
    }
}
