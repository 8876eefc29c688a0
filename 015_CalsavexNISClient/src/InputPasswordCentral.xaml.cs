/*
 * Shows a modal, centered prompt for a password whose length must be 4 to 8 characters, and
 * returns it through output. ShowInput builds the window and hooks checkIfLengthIsok to the text
 * box. That handler shows the hint and disables OK while the length is out of range. OK and Cancel
 * set the dialog result that ShowInput reads.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for InputPasswordCentral.xaml
    /// </summary>
    public partial class InputPasswordCentral : ToolWindowBase
    {
        public InputPasswordCentral()
        {
            InitializeComponent();
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            buttonOk.Content = Translation.dictionary.Instance["OK"];
        }

        public static bool ShowInput(string text, ref string output)
        {
            return ShowInput(String.Empty, text, ref output);
        }

        public static bool ShowInput(string title, string text, ref string output)
        {
            InputPasswordCentral window = new InputPasswordCentral();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.SizeToContent = SizeToContent.Height;
            window.Title = title;
            window.nTextBoxPassword.Title = text;
            // The handler runs only on text changes, so it sets OK's state starting with the first
            // edit.
            window.nTextBoxPassword.textBox_Value.TextChanged += window.checkIfLengthIsok;
            window.text_description.Text = Translation.dictionary.Instance["The password should contain at least 4 numbers"];
           

            // If the dialog ends without a true result, output is left as the caller passed it.
            if (window.ShowDialog().Value)
            {
                output = window.nTextBoxPassword.Value;

                return true;
            }
            return false;
        }

        private void checkIfLengthIsok(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Only the character count is tested, inclusive at both ends: "123" (3) or "123456789"
            // (9) keeps OK disabled, while "1234" enables it.
            if (tb.Text.Length < 4 || tb.Text.Length > 8)
            {
                text_description.Text = Translation.dictionary.Instance["The password should contain at least 4 numbers"];
                text_description.Visibility = Visibility.Visible;
                buttonOk.IsEnabled = false;
            }
            else
            {
                text_description.Visibility = Visibility.Collapsed;
                buttonOk.IsEnabled = true;
            }
             

        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ToolWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            nTextBoxPassword.SetFocus();
        }
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
       
    }
}
