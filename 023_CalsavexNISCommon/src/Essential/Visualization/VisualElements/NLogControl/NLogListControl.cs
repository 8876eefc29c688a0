using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{
    /// <summary>
    /// List of logs: time, event type, device and details, one row a log, sortable by a click on a
    /// column header. The event type column is written in the LogType font, the other columns in
    /// the LogTypeDetails font. A right click on a row offers to go to the device or to commit the
    /// alarm.
    /// </summary>
    public class NLogListControl : UserControl
    {
        private const double DefaultRowHeight = 54;

        private readonly SortableListView list = new SortableListView();
        private readonly GridViewColumn actionsColumn;
        private readonly NLogControlContextMenu contextMenu = new NLogControlContextMenu();
        private bool isVisibleActionsColumns = true;

        public NLogListControl()
        {
            var view = new GridView();
            view.Columns.Add(Column("Date", "Time", false));
            view.Columns.Add(Column("Type", "TypeDescription", true));
            view.Columns.Add(Column("Device", "DeviceName", false));
            view.Columns.Add(Column("Details", "Details", false));
            actionsColumn = Column("Status", "StatusText", false);
            view.Columns.Add(actionsColumn);
            list.View = view;
            list.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                if (e.OriginalSource is GridViewColumnHeader header)
                {
                    list.GridViewColumnHeaderClicked(header);
                }
            }));
            list.PreviewMouseRightButtonDown += List_PreviewMouseRightButtonDown;
            contextMenu.GoToDeviceClicked += (sender, log) => GoToDeviceClicked?.Invoke(this, log);
            contextMenu.CommitAlarmClicked += (sender, log) => CommitAlarmClicked?.Invoke(this, log);
            Content = list;
        }

        internal event EventHandler<Log> GoToDeviceClicked;
        internal event EventHandler<Log> CommitAlarmClicked;

        public ICollectionView View { get; private set; }

        private FontFamily logTypeFontFamily = new FontFamily("Caladea");
        public FontFamily LogTypeFontFamily { get => logTypeFontFamily; set { logTypeFontFamily = value; RefreshFonts(); } }

        private double logTypeFontSize = 20;
        public double LogTypeFontSize { get => logTypeFontSize; set { logTypeFontSize = value; RefreshFonts(); } }

        private FontStyle logTypeFontStyle = FontStyles.Normal;
        public FontStyle LogTypeFontStyle { get => logTypeFontStyle; set { logTypeFontStyle = value; RefreshFonts(); } }

        private FontWeight logTypeFontWeight = FontWeights.Normal;
        public FontWeight LogTypeFontWeight { get => logTypeFontWeight; set { logTypeFontWeight = value; RefreshFonts(); } }

        private Brush logTypeFontForeground = Brushes.Black;
        public Brush LogTypeFontForeground { get => logTypeFontForeground; set { logTypeFontForeground = value; RefreshFonts(); } }

        private FontFamily logTypeDetailsFontFamily = new FontFamily("Caladea");
        public FontFamily LogTypeDetailsFontFamily { get => logTypeDetailsFontFamily; set { logTypeDetailsFontFamily = value; RefreshFonts(); } }

        private double logTypeDetailsFontSize = 14;
        public double LogTypeDetailsFontSize { get => logTypeDetailsFontSize; set { logTypeDetailsFontSize = value; RefreshFonts(); } }

        private FontStyle logTypeDetailsFontStyle = FontStyles.Normal;
        public FontStyle LogTypeDetailsFontStyle { get => logTypeDetailsFontStyle; set { logTypeDetailsFontStyle = value; RefreshFonts(); } }

        private FontWeight logTypeDetailsFontWeight = FontWeights.Normal;
        public FontWeight LogTypeDetailsFontWeight { get => logTypeDetailsFontWeight; set { logTypeDetailsFontWeight = value; RefreshFonts(); } }

        private Brush logTypeDetailsFontForeground = Brushes.Black;
        public Brush LogTypeDetailsFontForeground { get => logTypeDetailsFontForeground; set { logTypeDetailsFontForeground = value; RefreshFonts(); } }

        /// <summary>
        /// Whether the status column is shown.
        /// </summary>
        public bool IsVisibleActionsColumns
        {
            get { return isVisibleActionsColumns; }
            set
            {
                isVisibleActionsColumns = value;
                actionsColumn.Width = value ? double.NaN : 0;
            }
        }

        public double NLogListHeight
        {
            get { return list.Height; }
            set { list.Height = value; }
        }

        public void Init(ObservableCollection<ILogAdapter> logs)
        {
            list.ItemsSource = logs;
            View = CollectionViewSource.GetDefaultView(logs);
            RefreshFonts();
        }

        /// <summary>
        /// Rebuilds the cell templates with the current fonts.
        /// </summary>
        public void RefreshFonts()
        {
            var columns = ((GridView)list.View).Columns;
            for (int i = 0; i < columns.Count; i++)
            {
                columns[i].CellTemplate = CellTemplate(((TextBlock)columns[i].Header).Tag as string, i == 1);
            }
        }

        /// <summary>
        /// The pixel height of one row, from the first row shown; 54 while no row is shown.
        /// </summary>
        public double GetListViewItemHeight()
        {
            if (list.Items.Count == 0)
            {
                return DefaultRowHeight;
            }
            var row = list.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
            return row != null && row.ActualHeight > 0 ? row.ActualHeight : DefaultRowHeight;
        }

        public void SetLogNumberRows(double rows)
        {
            NLogListHeight = rows * GetListViewItemHeight();
        }

        private GridViewColumn Column(string header, string path, bool isLogType)
        {
            return new GridViewColumn
            {
                Header = new TextBlock { Text = Translation.dictionary.Instance[header], Tag = path },
                CellTemplate = CellTemplate(path, isLogType)
            };
        }

        private DataTemplate CellTemplate(string path, bool isLogType)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(path));
            text.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            text.SetValue(TextBlock.FontFamilyProperty, isLogType ? LogTypeFontFamily : LogTypeDetailsFontFamily);
            text.SetValue(TextBlock.FontSizeProperty, isLogType ? LogTypeFontSize : LogTypeDetailsFontSize);
            text.SetValue(TextBlock.FontStyleProperty, isLogType ? LogTypeFontStyle : LogTypeDetailsFontStyle);
            text.SetValue(TextBlock.FontWeightProperty, isLogType ? LogTypeFontWeight : LogTypeDetailsFontWeight);
            text.SetValue(TextBlock.ForegroundProperty, isLogType ? LogTypeFontForeground : LogTypeDetailsFontForeground);
            return new DataTemplate { VisualTree = text };
        }

        private void List_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var text = e.OriginalSource as TextBlock;
            var log = text?.DataContext as ILogAdapter;
            if (log != null)
            {
                contextMenu.ShowContextMenu(log.Log, text);
            }
        }
    }
}
