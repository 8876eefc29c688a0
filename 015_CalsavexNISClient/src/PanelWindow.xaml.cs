/*
 * Hosts one monitor's panel view together with its main menu, alarm bar, slidable bars and
 * status-bar text. Init wires ShownPanel, the layout manager and ShownSlidableBar together, and
 * must run before any other member that uses them. Panel loading, edit mode and closing are
 * forwarded to ShownPanel and ShownSlidableBar, while the menu is switched between its normal and
 * edit states alongside them. FullDescription is rebuilt from the monitor number, user, panel
 * name, zoom and license flags when the zoom changes or RefreshStatusBar is called. On connection
 * loss it is replaced by a short message.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Controls;
using Calsavex.NIS.Client.SlidableBars;
using Panel = Calsavex.NIS.Common.Panel;

namespace Calsavex.NIS.Client
{
    public partial class PanelWindow : UserControl, IPanelWindow
    {
        private ShownPanel shownPanel;
        private ShownSlidableBar shownSlidableBar;

        public PanelWindow()
        {
            InitializeComponent();
            // Client types other than NORMAL get no main menu.
            if (ClientInfo.AppClientType != ClientType.NORMAL)
            {
                MainMenu.Visibility = Visibility.Collapsed;
            }
        }

        public void Init(int monitorNb)
        {
            // MonitorNb is set first because the menu, ShownPanel and the status text built below
            // all read it. The layout manager is created before ShownSlidableBar, which receives
            // it.
            MonitorNb = monitorNb;
            MainMenu.Initialize(OnEditModeClicked, this.MonitorNb);
            this.shownPanel = new ShownPanel(this.PanelWithMinimap, this.MonitorNb);
            this.PanelWindowLayoutManager = new PanelWindowLayoutManager(new PanelWindowLayout(this.mainGrid));
            this.shownSlidableBar = new ShownSlidableBar(this.SlidableBarsControl, this.PanelWindowLayoutManager);
            // Keeps the status bar in step with zoom changes made inside the panel view.
            this.PanelWithMinimap.ZoomValueHasChanged += (s, e) => SetZoomValueInStatusBar(e);

            // Adds ShownPanel's command bindings to this control, so commands routed here reach
            // the panel.
            this.CommandBindings.AddRange(this.shownPanel.ApplicationCommandBindings);
            this.FullDescription = BasicStatusBarText;

            this.MainMenu.SetMainMenu();
        }

        #region IPanelWindow Members

        public int MonitorNb { get; private set; }

        public long ShownPanelId { get { return this.shownPanel.PanelId; } }

        public bool InEditMode { get { return this.shownPanel.InEditMode; } }

        public void OpenPanel(Panel panel, long pointId, double zoomValue)
        {
             // The body is handed to Tools.DispatcherInvoke at Normal priority rather than run
             // directly.
             Tools.DispatcherInvoke(() =>
                                       {
                                           // PanelId 0 marks that no panel has been shown yet, so
                                           // the menu's edit-mode entry is updated only on the
                                           // first open.
                                           if (this.shownPanel.PanelId == 0)
                                           {
                                               this.MainMenu.SetEditModeVisibility();
                                           }

                                           // Reopening the panel already shown skips reloading and
                                           // the zoom text, and only moves the view to pointId at
                                           // zoomValue.
                                           if (this.shownPanel.PanelId != panel.Id)
                                           {
                                               this.shownPanel.Load(panel);
                                               this.shownSlidableBar.Load(panel);
                                               this.SetZoomValueInStatusBar(zoomValue);
                                           }

                                           this.shownPanel.SetViewLocation(pointId, zoomValue);
                                       },
                                       System.Windows.Threading.DispatcherPriority.Normal);
        }

        public StartupMonitorParameters ActualMonitorParameters
        {
            // Builds a fresh value on each read from the monitor number and the current panel id.
            get { return new StartupMonitorParameters(this.MonitorNb, this.ShownPanelId); }
        }

        public void SortAlarmBar()
        {
            // Sorting is skipped while the shared alarm list is empty.
            if (Visualization.Instance.AlarmList.Count > 0)
                this.MainMenu.MainAlarmBar.SortAlarms();
        }

        public void UpdateAlarmBarSettings()
        {
            this.MainMenu.MainAlarmBar.UpdateAlarmBarSettings();
        }

        public void SetAlarm(ILogAdapter alarm)
        {
            this.MainMenu.MainAlarmBar.SetAlarm(alarm);
        }

        public void MuteAlarms(ILogAdapter log)
        {
            this.MainMenu.MainAlarmBar.MuteAlarms(log);
        }

        public void RemoveAlarmFromBar(ILogAdapter log)
        {
            this.MainMenu.MainAlarmBar.RemoveAlarm(log);
        }

        public void ClosePanelWindow(bool remove)
        {
            // An open edit is ended through ExitEditMode, not the revert path, before the panel is
            // hidden.
            if (InEditMode)
            {
                ExitEditMode();
            }

            this.shownPanel.SetToolWindowVisibility(false);
            // remove decides whether this monitor's entry is dropped from the shared PanelWindows
            // registry. HasBeenClosed is raised in both cases, after ShownPanel is removed.
            if (remove)
            {
                Calsavex.NIS.Common.ClientSide.PanelWindows.Instance.Remove(this.MonitorNb);
            }
            this.shownPanel.Remove();
            
            FireHasBeenClosedEvent();
        }

        public void StartEditMode()
        {
            // Repeated calls are ignored. ExitEditMode is handed to ShownPanel as its callback for
            // leaving edit mode.
            if (InEditMode)
                return;
            this.shownPanel.StartEditMode(ExitEditMode);
            this.shownSlidableBar.StartEditMode();
            this.MainMenu.SetForEditMode(true);
        }

        /// <summary>
        /// Both exit paths share CloseEditMode and differ only in ending with ExitEditMode or
        /// RevertChanges on ShownPanel.
        /// </summary>
        public void ExitEditMode()
        {
            CloseEditMode();
            this.shownPanel.ExitEditMode();
        }

        public void ExitEditModeWithoutChanges()
        {
            CloseEditMode();
            this.shownPanel.RevertChanges();
        }

        public void RefreshStatusBar()
        {
            this.FullDescription = GetStatusBarText(this.PanelWithMinimap.ZoomValue);
        }

        #endregion

        /// <summary>
        /// Status-bar text held as a dependency property with an empty default, so it can be bound;
        /// only this class can set it.
        /// </summary>
        public string FullDescription
        {
            get { return (string)GetValue(FullDescriptionProperty); }
            private set { SetValue(FullDescriptionProperty, value); }
        }

        public static readonly DependencyProperty FullDescriptionProperty =
            DependencyProperty.Register("FullDescription", typeof(string), typeof(PanelWindow),
            new PropertyMetadata(""));

        /// <summary>
        /// Reverts any open edit, passes null to the alarm bar, swaps the status text for the
        /// translated no-connection message, and disables and dims the grid. Nothing in this class
        /// enables the grid again.
        /// </summary>
        internal void SetLostConnection()
        {
            BreakEditionIfOpen();
            this.SetAlarm(null);
            var text = Translation.dictionary.Instance["No connection with server."];
            SetStatusBarForLostConnection(text);
            SetWindowForLostConnection();
        }

        private void SetWindowForLostConnection()
        {
            this.mainGrid.IsEnabled = false;
            this.mainGrid.Opacity = 0.8;
        }

        private void SetZoomValueInStatusBar(double value)
        {
            this.FullDescription = GetStatusBarText(value);
        }

        /// <summary>
        /// Recomputed on every read, and the server's read-only mode is checked each time. The text
        /// is the monitor label and number, then the app name, version and user information.
        /// </summary>
        private string BasicStatusBarText
        {
            get
            {
                var userDescription = string.Format("{0}: {1}", Translation.dictionary.Instance["MonitorNb"], this.MonitorNb);
                if (ClientMethods.CheckServerReadOnlyMode.Invoke())
                {
                    return $"{userDescription}  |  {Kernel.AppName} {Kernel.Version} {LoggedUser.Instance.Information} {Translation.Texts.ReadOnlyMode}";
                }
                else
                {
                    return $"{userDescription}  |  {Kernel.AppName} {Kernel.Version} {LoggedUser.Instance.Information}";
                }
            }
        }

        public IPanelWindowLayoutManager PanelWindowLayoutManager { get; set; }

        /// <summary>
        /// Panel name and zoom are added only once a panel is shown. Zoom is a factor, so 0.75
        /// prints as 75%. License and read-only notes follow, each preceded by three spaces.
        /// </summary>
        private string GetStatusBarText(double value)
        {
            StringBuilder sb = new StringBuilder(BasicStatusBarText);

            if (this.shownPanel.PanelId != 0)
                sb.AppendFormat("  |  {0}  |  {1}: {2}%", this.shownPanel.Name, Translation.dictionary.Instance["Zoom"], value * 100);

            if (CurrentLicenseSetting.IsProgramDemo)
                sb.AppendFormat("   {0}", Translation.dictionary.Instance["Demo version"]);

            if (CurrentLicenseSetting.IsKeyLicensedError)
                sb.AppendFormat("   {0}", Translation.dictionary.Instance["Key error"]);
            
            if (CurrentLicenseSetting.DevicesLicensedExceeded)
                sb.AppendFormat("   {0}", Translation.dictionary.Instance["Exceed the limit specified in the license."]);
                

            if (ClientMethods.CheckServerReadOnlyMode.Invoke())
                sb.AppendFormat("   {0}", Translation.Texts.ReadOnlyMode);

            return sb.ToString();
        }

        private void SetStatusBarForLostConnection(string text)
        {
            // Leaves out the monitor number and user information, keeping only the app name,
            // version and the message.
            this.FullDescription = string.Format("{0} {1}     {2}", Kernel.AppName, Kernel.Version, text);
        }

        /// <summary>
        /// Menu handler that refuses edit mode when the server is read-only or when PanelWindows
        /// already records a window in edit mode, so at most one window edits at a time.
        /// </summary>
        private void OnEditModeClicked()
        {
            if (ClientMethods.CheckServerReadOnlyMode.Invoke())
            {
                MessageWindow.Show(Translation.Texts.ReadOnlyMode);
                return;
            }

            if (PanelWindows.Instance.WindowInEditMode != null)
            {
                MessageWindow.Show(Translation.dictionary.Instance["Another panel is in Edit Mode"], MessageBoxButton.OK);
                return;
            }
            this.StartEditMode();
        }

        internal void ReloadCanvasAndElements()
        {
            this.shownPanel.ReloadCanvasAndElements();
        }

        #region Event to notify the app about closing

        internal event System.EventHandler<int> HasBeenClosed;

        private void FireHasBeenClosedEvent()
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot lead to invoking null.
            var handler = this.HasBeenClosed;
            if (handler != null)
            {
                handler(this, this.MonitorNb);
            }
        }

        #endregion

        #region Helpers

        private void CloseEditMode()
        {
            this.shownPanel.CloseEditMode();
            this.MainMenu.SetForEditMode(false);
        }
        /// <summary>
        /// Used on connection loss; unlike ExitEditMode, it discards pending changes.
        /// </summary>
        private void BreakEditionIfOpen()
        {
            if (InEditMode)
            {
                CloseEditMode();
                this.shownPanel.RevertChanges();
            }
        }

        #endregion
    }
}
