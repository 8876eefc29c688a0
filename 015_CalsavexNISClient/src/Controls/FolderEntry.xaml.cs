using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A folder path, typed or chosen with the folder dialog of this machine.
    /// </summary>
    public partial class FolderEntry : System.Windows.Controls.UserControl
    {
        public FolderEntry()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public Visibility ButtonPathVisibility
        {
            get { return buttonPath.Visibility; }
            set { buttonPath.Visibility = value; }
        }

        private void buttonPath_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = Text })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    Text = dialog.SelectedPath;
                }
            }
        }
    }
}
