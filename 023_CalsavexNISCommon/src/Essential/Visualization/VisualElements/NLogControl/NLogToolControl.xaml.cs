/*
 * Turns clicks from the PDF and CSV export handlers into one ExportingRaised event whose arguments
 * carry the chosen format, so the host can run the export itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{
    /// <summary>
    /// Interaction logic for NLogToolControl.xaml
    /// </summary>
    public partial class NLogToolControl : UserControl
    {
        public NLogToolControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Subscribers receive this control as sender and an ExportTypeEventArgs whose
        /// MyExportEvent names the format.
        /// </summary>
        public event System.EventHandler<ExportTypeEventArgs> ExportingRaised;

        #region Button Event
        private void btnExportPDF_Click(object sender, RoutedEventArgs e)
        {
            FireExportingRaised(new ExportTypeEventArgs() { MyExportEvent = ExportType.PDF });
        }
        private void btnExportCSV_Click(object sender, RoutedEventArgs e)
        {
            FireExportingRaised(new ExportTypeEventArgs() { MyExportEvent = ExportType.CSV });
        }

        #endregion
        private void FireExportingRaised(ExportTypeEventArgs e)
        {
            // The null-conditional call skips raising when nothing has subscribed, so a click then
            // does nothing.
            ExportingRaised?.Invoke(this, e);
        }
    }
}
