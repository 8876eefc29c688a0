using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A local file chosen with the open-file dialog. OnFileLoaded is raised once a file is
    /// chosen.
    /// </summary>
    public partial class FileSelect : UserControl
    {
        public FileSelect()
        {
            InitializeComponent();
        }

        public event EventHandler OnFileLoaded;

        /// <summary>
        /// The open-file dialog's filter, e.g. "Certificate (*.pem)|*.pem".
        /// </summary>
        public string Filter { get; set; }

        public string SelectedFileName { get; set; }

        public string SelectedFullFileName { get; set; }

        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            if (!string.IsNullOrEmpty(Filter))
            {
                dialog.Filter = Filter;
            }
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                SelectedFullFileName = dialog.FileName;
                SelectedFileName = Path.GetFileName(dialog.FileName);
                Text = SelectedFileName;
                OnFileLoaded?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
