using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// The files on the server (its reports folder): the list, and a download of the selected file
    /// in parts to a file of this computer.
    /// </summary>
    public partial class ReportsWindow : ToolWindowBase
    {
        public ReportsWindow()
        {
            InitializeComponent();
            Title = dictionary.Instance["Files on server"];
            columnName.Header = dictionary.Instance["Name"];
            columnDate.Header = dictionary.Instance["Date"];
            columnSize.Header = dictionary.Instance["Size"];
            buttonRefresh.Content = dictionary.Instance["Refresh"];
            buttonDownload.Content = dictionary.Instance["Download"];
            buttonClose.Content = dictionary.Instance["Close"];
            Refresh();
        }

        private void Refresh()
        {
            listViewReports.ItemsSource = MessagesSender.Instance.GetListReportsPath();
        }

        private void buttonRefresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private async void buttonDownload_Click(object sender, RoutedEventArgs e)
        {
            if (!(listViewReports.SelectedItem is FileInfo report))
                return;
            var dialog = new SaveFileDialog { FileName = report.Name };
            if (dialog.ShowDialog() != true)
                return;
            buttonDownload.IsEnabled = false;
            labelStatus.Content = dictionary.Instance["Working"];
            bool done = await Task.Run(() => Download(report.Name, dialog.FileName));
            labelStatus.Content = dictionary.Instance[done ? "Complete" : "Error"];
            buttonDownload.IsEnabled = true;
        }

        /// <summary>
        /// Asks for the parts in turn until the server marks one complete.
        /// </summary>
        private static bool Download(string fileName, string path)
        {
            File.Delete(path);
            for (int index = 0; ; index++)
            {
                PartFileTransfer part = MessagesSender.Instance.GetReportPartFileFromServer(fileName, index);
                if (part == null || (part.status != FileTransferStatus.part && part.status != FileTransferStatus.complete))
                    return false;
                if (part.buffer != null)
                    Tools.AppendAllBytes(path, part.buffer);
                if (part.status == FileTransferStatus.complete)
                    return true;
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }
    }
}
