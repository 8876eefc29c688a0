/*
 * Shows a modal, centered password prompt and hands back what the user typed. The static ShowInput
 * overloads build the window, label it and keep OK disabled until the password box holds text. The
 * typed value is copied into output only when the dialog ends with a true result.
 */
using System;
using System.Windows;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for InputPassword.xaml
    /// </summary>
    public partial class InputPassword : ToolWindowBase
    {
        
        public InputPassword()
        {
            InitializeComponent();
           

        }

        /// <summary>
        /// Same as the titled overload, with an empty window title.
        /// </summary>
        public static bool ShowInput(string text, ref string output)
        {
            return ShowInput(String.Empty, text, ref output);
        }

        public static bool ShowInput(string title, string text, ref string output)
        {
            InputPassword window = new InputPassword();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.SizeToContent = SizeToContent.Height;
            window.Title = title;
            window.nTextBoxPassword.Title = text;
            window.buttonOk.IsEnabled = false;
            // The handler is attached after OK was disabled, so OK turns on only once the user
            // types something.
            window.nTextBoxPassword.textBox_Value.PasswordChanged += window.textBox_Value_PasswordChanged;
            window.buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            window.buttonOk.Content = Translation.dictionary.Instance["OK"];
            // On any other outcome output keeps the caller's value and the method returns false.
            if (window.ShowDialog().Value)
            {
                output = window.nTextBoxPassword.Value;

                return true;
            }
            return false;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ToolWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            nTextBoxPassword.SetFocus();
        }

    
        private void textBox_Value_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (nTextBoxPassword.textBox_Value.Password == "")
            {
                buttonOk.IsEnabled = false;
            }
            else
            {
                buttonOk.IsEnabled = true;
            }
        }
    }
}
