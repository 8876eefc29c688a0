/*
 * Shows recent log entries for a single device in a tool window, newest first. The constructor
 * fills the list from the supplied DeviceLog items. Later entries arrive through OnNewLog, which
 * keeps only DeviceLog entries whose DevId equals the window's device id. Insert moves calls from
 * other threads onto the control's dispatcher and trims the list to
 * AppObjectLogsStore.MaxEventCount. Named rectangles act as drag handles that resize the window
 * while they hold the mouse capture.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Calsavex.NIS.Common;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для EventView.xaml
    /// </summary>
    public partial class EventView : ToolWindowBase
    {
        #region Declaration

        private long DeviceId { get; set; }

        /// <summary>
        /// Bound to ctrlEventLog through Init. New entries go in at index 0, so the last item is
        /// the oldest.
        /// </summary>
        private volatile ObservableCollection<ILogAdapter> logList; // all logs

        private bool ResizeInProcess = false;

        private delegate void DelAddLog(Log log);

        #endregion Declaration

        #region Constructor

        public EventView(List<DeviceLog> list, long deviceId)
        {
            InitializeComponent();
            this.Title = dictionary.Instance["View the last 50 events"];
            tbNoEvents.Text = dictionary.Instance["No events"];
            BtClose.Content = dictionary.Instance["Close"];

            logList = new ObservableCollection<ILogAdapter>();
            if (logList.Count > 0)
                tbNoEvents.Visibility = Visibility.Hidden;

            ctrlEventLog.Init(logList);

            DeviceId = deviceId;

            foreach (DeviceLog log in list)
                OnNewLog(log);
        }

        #endregion Constructor

        #region Events

        public void Insert(Log log)
        {
            // Off the UI thread, the call is queued to the control's dispatcher as OnNewLog. That
            // method runs the filter again and then calls Insert on the UI thread.
            if (ctrlEventLog != null && !ctrlEventLog.Dispatcher.CheckAccess())
            {
                ctrlEventLog.Dispatcher.BeginInvoke(DispatcherPriority.Send, new DelAddLog(OnNewLog), log);
            }
            else
            {
                if (tbNoEvents.Visibility == Visibility.Visible)
                    tbNoEvents.Visibility = Visibility.Hidden;

                logList.Insert(0, new LogAdapter(log));

                // Trimming from the end drops the oldest entries. For example, with a limit of 50
                // and 50 items, one insert gives 51 items and the last one is removed.
                while (logList.Count > AppObjectLogsStore.MaxEventCount)
                {
                    logList.RemoveAt(this.logList.Count - 1);
                }
            }
        }

        public void OnNewLog(Log log)
        {
            if (this.InFilter(log))
                Insert(log);
        }

        private bool InFilter(Log log)
        {
            // Any other Log subtype, or a DeviceLog from another device, is rejected.
            return log is DeviceLog && (log as DeviceLog).DevId == DeviceId;
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
            if (senderRect != null)
            {
                // Capturing the mouse keeps move events coming to the handle even when the pointer
                // leaves it during a drag.
                ResizeInProcess = true;
                senderRect.CaptureMouse();
            }
        }

        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }

        private void Resizeing_Form(object sender, MouseEventArgs e)
        {
            if (ResizeInProcess)
            {
                System.Windows.Shapes.Rectangle senderRect = sender as System.Windows.Shapes.Rectangle;
                if (senderRect != null)
                {
                    // The new size is the pointer position relative to the window plus 5. For
                    // example, a pointer at X 395 on the ResizeWidth handle gives a width of 400.
                    // Which dimension changes depends on the handle's Name, and a result that is
                    // not positive is ignored.
                    double width = e.GetPosition(this).X;
                    double height = e.GetPosition(this).Y;
                    senderRect.CaptureMouse();
                    if (senderRect.Name == "ResizeWidth")
                    {

                        width += 5;
                        if (width > 0)
                            this.Width = width;
                    }
                    else if (senderRect.Name == "ResizeHeigth")
                    {
                        height += 5;
                        if (height > 0)
                            this.Height = height;
                    }
                    else if (senderRect.Name == "ResizeHeigthAndWidth")
                    {
                        width += 5;
                        if (width > 0)
                            this.Width = width;
                        height += 5;
                        if (height > 0)
                            this.Height = height;
                    }
                }
               
            }
            
        }


        #endregion
    }
}
