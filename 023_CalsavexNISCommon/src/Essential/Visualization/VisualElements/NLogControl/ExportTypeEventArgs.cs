/*
 * Carries an ExportType value with an event.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{
    public class ExportTypeEventArgs : EventArgs
    {
        public ExportType MyExportEvent { get; set; }
    }
}
