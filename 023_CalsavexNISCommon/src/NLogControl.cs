using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Control of the panel log element: a filter choice over the list of logs, the devices of the
    /// filter on the left (choosing some shows only their logs) and the export tools below. The
    /// whole control is drawn at 990 x 834 and scaled to the element's size.
    /// </summary>
    public class NLogControl : UserControl
    {
        private readonly ListBox deviceList = new ListBox { SelectionMode = SelectionMode.Multiple };
        private List<AppObject> devices = new List<AppObject>();

        public NLogControl()
        {
            columnDeviceTree = new ColumnDefinition { Width = new GridLength(250) };
            rowExtraTools = new RowDefinition { Height = new GridLength(40) };
            rootGrid = new Grid { Width = 990, Height = 834, Background = Brushes.White };
            rootGrid.ColumnDefinitions.Add(columnDeviceTree);
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition());
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition());
            rootGrid.RowDefinitions.Add(rowExtraTools);

            selectFilterCombobox = new ComboBox { Margin = new Thickness(2) };
            selectFilterCombobox.SelectionChanged += (sender, e) => SelectFilter?.Invoke(this, e);
            Add(selectFilterCombobox, 0, 1);
            Add(deviceList, 0, 0, 2);
            deviceList.SelectionChanged += (sender, e) => View?.Refresh();

            NLogListControl = new NLogListControl();
            NLogListControl.GoToDeviceClicked += (sender, log) => Visualization.Instance.GoToElement(log, MonitorNb);
            NLogListControl.CommitAlarmClicked += NLogListControl_CommitAlarmClicked;
            Add(NLogListControl, 1, 1);

            var tools = new NLogToolControl();
            tools.ExportingRaised += Tools_ExportingRaised;
            Add(tools, 2, 1);

            Content = new Viewbox { Child = rootGrid, Stretch = Stretch.Fill };
        }

        public event SelectionChangedEventHandler SelectFilter;

        public Grid rootGrid { get; private set; }

        public ColumnDefinition columnDeviceTree { get; private set; }

        public RowDefinition rowExtraTools { get; private set; }

        public ComboBox selectFilterCombobox { get; private set; }

        public NLogListControl NLogListControl { get; private set; }

        public ICollectionView View
        {
            get { return NLogListControl.View; }
        }

        /// <summary>
        /// The monitor on which the panel of a log's device is opened.
        /// </summary>
        public int MonitorNb { get; set; } = 1;

        /// <summary>
        /// Shows the logs and offers the given devices for choosing.
        /// </summary>
        public void InitWithFullStaff(ObservableCollection<ILogAdapter> logs, List<AppObject> appObjects)
        {
            NLogListControl.Init(logs);
            View.Filter = InChosenDevices;
            ResetFilter(appObjects);
        }

        /// <summary>
        /// Offers the given devices and chooses none of them, so all logs are shown.
        /// </summary>
        public void ResetFilter(List<AppObject> appObjects)
        {
            devices = appObjects ?? new List<AppObject>();
            deviceList.ItemsSource = devices;
            deviceList.DisplayMemberPath = "Name";
            deviceList.UnselectAll();
            View?.Refresh();
        }

        /// <summary>
        /// The alarm rows show their muted state again.
        /// </summary>
        public void OnMuteAlarm()
        {
            View?.Refresh();
        }

        private bool InChosenDevices(object item)
        {
            var log = item as ILogAdapter;
            if (log == null || deviceList.SelectedItems.Count == 0)
            {
                return true;
            }
            return deviceList.SelectedItems.Cast<AppObject>().Any(x => x.Id == log.DeviceId);
        }

        private void NLogListControl_CommitAlarmClicked(object sender, Log log)
        {
            var alarm = Visualization.Instance.AlarmList.FirstOrDefault(x => x.Log.Id == log.Id);
            if (alarm != null)
            {
                ClientMethods.CommitAlarms(new List<ILogAdapter> { alarm });
            }
        }

        private void Tools_ExportingRaised(object sender, ExportTypeEventArgs e)
        {
            var logs = View == null ? new List<Log>() : View.Cast<ILogAdapter>().Select(x => x.Log).ToList();
            if (e.MyExportEvent == ExportType.PDF)
            {
                ReportGenerator.ExportPDF(logs);
            }
            else
            {
                ReportGenerator.ExportCSV(logs);
            }
        }

        private void Add(UIElement element, int row, int column, int rowSpan = 1)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            Grid.SetRowSpan(element, rowSpan);
            rootGrid.Children.Add(element);
        }
    }
}
