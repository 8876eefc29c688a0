/*
 * Builds a context menu for a log entry shown in a TextBlock, choosing its items by the log's type
 * and alarm state. Item clicks become GoToDeviceClicked and CommitAlarmClicked events that carry
 * the underlying Log. ShowContextMenu passes the log to FillContextMenuForLog, which picks one of
 * three builder methods. Each builder creates a fresh menu instance but hooks its items to this
 * instance's handlers, so subscribers of this object's events receive the clicks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{
    /// <summary>
    /// Represents log context menu
    /// </summary>
    public class NLogControlContextMenu : ContextMenu
    {
        /// <summary>
        /// Cache for the style dictionary; MyRes fills it on first access.
        /// </summary>
        private ResourceDictionary _myRes;

        #region Events

        /// <summary>
        /// Raised with the log behind a navigation item when that item is clicked.
        /// </summary>
        internal event EventHandler<Log> GoToDeviceClicked;
        /// <summary>
        /// Raised with the log behind a "Commit alarm" item when that item is clicked.
        /// </summary>
        internal event EventHandler<Log> CommitAlarmClicked;

        #endregion

        #region Constructors

        /// <summary> 
        /// The constructor. 
        /// </summary> 
        public NLogControlContextMenu()
        {
        }

        #endregion

        #region Public members

        public void ShowContextMenu(Log log, object sender)
        {
            TextBlock txtbl = sender as TextBlock;
            // Replaces the TextBlock's menu on every call; the menu becomes null when the log
            // matches none of the cases in FillContextMenuForLog.
            txtbl.ContextMenu = FillContextMenuForLog(log, txtbl);
        }

        #endregion

        #region Private members

        private NLogControlContextMenu FillContextMenuForLog(Log log, object txtbl)
        {
            if (txtbl is TextBlock)
            {
                // A DeviceLog that is not an Alarm, or a confirmed device Alarm, gets only
                // navigation. An unconfirmed device Alarm gets commit plus navigation. An Alarm
                // that is not a DeviceLog gets only commit. Any other log, or a target that is not
                // a TextBlock, yields null.
                if ((log is DeviceLog) && !(log is Alarm))
                {
                    return DevicesContextMenu();
                }
                if ((log is DeviceLog) && (log is Alarm))
                {
                    if ((log as Alarm).Confirmed)
                    {
                        return DevicesContextMenu();
                    }
                    else
                    {
                        return DevicesAlarmContextMenu();
                    }
                }
                if ((log is Alarm) && !(log is DeviceLog))
                {
                    return AlarmContextMenu();
                }
            }

            return null;
        }

        private ResourceDictionary MyRes
        {
            get
            {
                if (_myRes == null)
                {
                    // Loaded from the assembly's component resources, and built at most once per
                    // instance.
                    _myRes = new ResourceDictionary { Source = new Uri("/NisCommon;component/Essential/Visualization/VisualElements/NLogControl/Resources/styles/ListViewStyles.xaml", UriKind.Relative), };
                }

                return _myRes;
            }
        }

        private NLogControlContextMenu DevicesContextMenu()
        {
            // A new menu is built on each call, but the Click handlers bind to this instance, so
            // its events fire on the menu that called the builder.
            NLogControlContextMenu menuItems = new NLogControlContextMenu();
            MenuItem miNav = new MenuItem();
            miNav.Header = "Navigate to the element";
            miNav.Icon = new Image() { Source = new BitmapImage(new Uri(@"/NisCommon;component/Images/redo.png", UriKind.RelativeOrAbsolute)) };
            miNav.Click += new RoutedEventHandler(MiNav_Click);
            menuItems.Items.Add(miNav);
            return menuItems;
        }

        private NLogControlContextMenu DevicesAlarmContextMenu()
        {
            NLogControlContextMenu menuItems = new NLogControlContextMenu();
            MenuItem miAlarm = new MenuItem();
            miAlarm.Header = "Commit alarm";
            miAlarm.Click += new RoutedEventHandler(MiAlarm_Click);
            MenuItem miNav = new MenuItem();
            miNav.Header = "Navigate";
            miNav.Click += new RoutedEventHandler(MiNav_Click);
            menuItems.Items.Add(miAlarm);
            menuItems.Items.Add(miNav);

            return menuItems;
        }

        private NLogControlContextMenu AlarmContextMenu()
        {
            NLogControlContextMenu menuItems = new NLogControlContextMenu();
            MenuItem miAlarm = new MenuItem();
            miAlarm.Header = "Commit alarm";
            miAlarm.Click += new RoutedEventHandler(MiAlarm_Click);
            menuItems.Items.Add(miAlarm);

            return menuItems;
        }

        private void MiAlarm_Click(object sender, RoutedEventArgs e)
        {
            // The cast assumes the clicked item's DataContext is a LogAdapter; the Log it wraps is
            // what the event carries.
            LogAdapter log = (LogAdapter)((MenuItem)e.OriginalSource).DataContext;

            FireCommitAlarmClicked(log.Log);
        }

        private void MiNav_Click(object sender, RoutedEventArgs e)
        {
            LogAdapter log = (LogAdapter)((MenuItem)e.OriginalSource).DataContext;
            FireGoToDeviceClicked(log.Log);
        }

        private void FireGoToDeviceClicked(Log log)
        {
            // The null-conditional call skips raising the event when nobody has subscribed.
            GoToDeviceClicked?.Invoke(this, log);
        }

        private void FireCommitAlarmClicked(Log log)
        {
            CommitAlarmClicked?.Invoke(this, log);
        }
        #endregion
    }
}
