/*
 * Dialog that collects a new key and its English text. It closes with DialogResult true only when
 * both fields are non-empty and the key is not in the list passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Translator
{
    /// <summary>
    /// Interaction logic for NewKeyDialog.xaml
    /// </summary>
    public partial class NewKeyDialog : Window
    {
        private List<string> allKeys;

        internal string Key { get; private set; }
        internal string EngTranslation { get; private set; }

        internal NewKeyDialog(List<string> keys)
        {
            InitializeComponent();
            allKeys = keys;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Both properties are set before validation, so they hold the typed values even after
            // a rejected click. The caller reads them only when ShowDialog returns true.
            Key = keyTextBox.Text;
            EngTranslation = translationTextBox.Text;
            validationText.Text = string.Empty;
            if (string.IsNullOrEmpty(Key) || string.IsNullOrEmpty(EngTranslation))
            {
                validationText.Text = "Fields cannot be empty";
                return;
            }
            // Exact, case-sensitive match against the keys given at construction.
            if (allKeys.Contains(Key))
            {
                validationText.Text = "Key must be unique";
                return;
            }
            DialogResult = true;
            Close();
        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }
    }
}
