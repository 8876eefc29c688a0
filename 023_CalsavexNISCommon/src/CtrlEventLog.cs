using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Log list of the older panel log elements (event log and alarm stack): a grid holding a
    /// list of logs with their time, device and description, newest first.
    /// </summary>
    public class CtrlEventLog : UserControl
    {
        public CtrlEventLog()
        {
            var view = new GridView();
            view.Columns.Add(Column("Date", "Time"));
            view.Columns.Add(Column("Device", "DeviceName"));
            view.Columns.Add(Column("Description", "Details"));
            LogList = new ListView { View = view };
            var grid = new Grid();
            grid.Children.Add(LogList);
            Content = grid;
        }

        public ListView LogList { get; private set; }

        public void SetLogs(IEnumerable<ILogAdapter> logs)
        {
            LogList.ItemsSource = logs;
        }

        private static GridViewColumn Column(string header, string path)
        {
            return new GridViewColumn
            {
                Header = Translation.dictionary.Instance[header],
                DisplayMemberBinding = new Binding(path)
            };
        }
    }

    /// <summary>
    /// The list of the alarm stack element.
    /// </summary>
    public class CtrlAlarmStack : CtrlEventLog
    {
    }
}
