/*
 * Keeps one top-level window fitted to the bounds of a single screen and hosts one tab per
 * monitor, each holding either a panel window or a configuration menu. The constructor sizes and
 * places the window from Screens, adds a panel window only for the QUASAREN2 client type, and then
 * shows it. Each add method records the new window in its local list, in the tab control and in
 * the shared PanelWindows registry, and subscribes to its HasBeenClosed event. When a close leaves
 * no panels or menus, the window removes itself from MainWindows and closes; otherwise only that
 * monitor's tab is dropped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Client.QUASAREN2_Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Image = System.Drawing.Image;

namespace Calsavex.NIS.Client
{
    public partial class MainWindow : NotClosingWindow, IMainWindow
    {
        /// <summary>
        /// Screen index used for every Screens lookup and as the key this window removes from
        /// MainWindows when it closes.
        /// </summary>
        public int ScreenNumber { get; private set; }

        /// <summary>
        /// Re-entry guards: assigning Top/Left or Width/Height can raise LocationChanged or
        /// SizeChanged, which call back into the setters, and these flags make the nested call do
        /// nothing.
        /// </summary>
        private bool locationIsChanging;
        private bool sizeIsChanging;
        /// <summary>
        /// Set after each location pass so that the next SizeChanged reapplies the screen size
        /// exactly once.
        /// </summary>
        private bool locationHasBeenChanged;
        private List<PanelWindow> thisPanelWindows;
        private List<ConfigurationMenu> thisConfigurationMenus;

        public MainWindow(int screenNb, int monitorNb)
        {
            InitializeComponent();

            ScreenNumber = screenNb;
            thisPanelWindows = new List<PanelWindow>();
            thisConfigurationMenus = new List<ConfigurationMenu>();

            // Runs before Show so the window is already on its assigned screen when it first
            // appears.
            SetLocationAndSizeAccordingToScreenNumber();

            if (ClientInfo.AppClientType == ClientType.QUASAREN2)
            {
                // No need for a panel window in the configuration mode
                AddPanelWindow(monitorNb);
            }

            this.Show();
        }

        /// <summary>
        /// Rereads the screen bounds and reloads the canvas of each hosted panel window;
        /// configuration menus are not reloaded.
        /// </summary>
        public void RefreshLocationSizeAndPanel()
        {
            SetLocationAndSizeAccordingToScreenNumber();

            foreach (var pw in thisPanelWindows)
            {
                pw.ReloadCanvasAndElements();
            }
        }

        /// <summary>
        /// Only panel windows receive the lost-connection state; configuration menus are skipped.
        /// </summary>
        public void SetLostConnection()
        {
            foreach (var pw in thisPanelWindows)
            {
                pw.SetLostConnection();
            }
        }

        /// <summary>
        /// Same registration sequence as AddPanelWindow, but the menu goes into
        /// thisConfigurationMenus; the HasBeenClosed argument is the monitor number. UpdateLayout
        /// forces a layout pass before the menu is returned.
        /// </summary>
        public IPanelWindow AddConfigurationPanelWindow(int monitorNb)
        {
            var newConfigurationMenu = new ConfigurationMenu();
            newConfigurationMenu.Init(monitorNb);
            newConfigurationMenu.HasBeenClosed += (s, e) => PanelWindowHasBeenClosed(e);
            thisConfigurationMenus.Add(newConfigurationMenu);
            this.monitorsTabControl.AddNewMonitorTabItem(newConfigurationMenu);
            PanelWindows.Instance.Add(newConfigurationMenu);

            newConfigurationMenu.UpdateLayout();
            return newConfigurationMenu;
        }

        public IPanelWindow AddPanelWindow(int monitorNb)
        {
            var newPanelWindow = new PanelWindow();
            newPanelWindow.Init(monitorNb);
            newPanelWindow.HasBeenClosed += (s, e) => PanelWindowHasBeenClosed(e);
            thisPanelWindows.Add(newPanelWindow);
            this.monitorsTabControl.AddNewMonitorTabItem(newPanelWindow);
            PanelWindows.Instance.Add(newPanelWindow);

            newPanelWindow.UpdateLayout();
            return newPanelWindow;
        }

        public void ReplacePanelWindow(Common.Panel panel, int monitor)
        {
            this.monitorsTabControl.ReplaceTabItem(panel, monitor);
        }

        /// <summary>
        /// Checks panel windows only, so a monitor that holds just a configuration menu reports
        /// false.
        /// </summary>
        public bool HasPanelWindow(int monitorNb)
        {
            return thisPanelWindows.Exists(pw => pw.MonitorNb == monitorNb);
        }

        public void Minimize()
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Restores to Normal rather than Maximized, because the screen-sized bounds come from the
        /// size methods.
        /// </summary>
        public void Maximize()
        {
            this.WindowState = System.Windows.WindowState.Normal;
        }

        public void SetActivate()
        {
            this.Activate();
        }

        /// <summary>
        /// Removes by monitor number from both lists. Example: with panels on monitors 1 and 2,
        /// closing 1 only removes its tab; closing 2 then empties both lists, so the window
        /// unregisters and closes without removing the tab.
        /// </summary>
        private void PanelWindowHasBeenClosed(int monitorNb)
        {
            thisPanelWindows.RemoveAll(pw => pw.MonitorNb == monitorNb);
            thisConfigurationMenus.RemoveAll(pw => pw.MonitorNb == monitorNb);
            if (thisPanelWindows.Count == 0 && thisConfigurationMenus.Count == 0)
            {
                MainWindows.Instance.Remove(ScreenNumber);
                DoClose();
            }
            else
            {
                this.monitorsTabControl.Remove(monitorNb);
            }
            
        }

        #region Position & Size

        /// <summary>
        /// The IsLoaded check ignores moves made during construction; after loading, any move snaps
        /// back to the screen's position.
        /// </summary>
        private void window_LocationChanged(object sender, EventArgs e)
        {
            if (this.IsLoaded)
            {
                SetLocationAccordingToScreenNumber();
            }
        }

        private void SetLocationAndSizeAccordingToScreenNumber()
        {
            SetLocationAccordingToScreenNumber();
            SetSizeAccordingToScreenNumber();
        }

        private void SetLocationAccordingToScreenNumber()
        {
            if (!this.locationIsChanging)
            {
                locationIsChanging = true;
                // Bounds are divided by the screen's ratio: bounds Left 3840 with ratio 2 gives
                // Left 1920. A ratio of 0 skips the assignment and leaves the current position.
                var bounds = Screens.GetBounds(ScreenNumber);
                var ratio = Screens.GetRatio(ScreenNumber);
                if (Screens.GetRatio(ScreenNumber) != 0)
                {
                    this.Top = bounds.Top / ratio;
                    this.Left = bounds.Left / ratio;
                }
                locationIsChanging = false;
                // Set even when the ratio was 0, so the next SizeChanged still reapplies the size.
                locationHasBeenChanged = true;
            }
        }

        private void SetSizeAccordingToScreenNumber()
        {
            if (!this.sizeIsChanging)
            {
                this.sizeIsChanging = true;
                var bounds = Screens.GetBounds(ScreenNumber);
                var ratio = Screens.GetRatio(ScreenNumber);
                if (Screens.GetRatio(ScreenNumber) != 0)
                {
                    this.Width = bounds.Width / ratio;
                    this.Height = bounds.Height / ratio;
                }
                this.sizeIsChanging = false;
            }
        }


        /// <summary>
        /// Only the first SizeChanged after a location pass resets the size, and clearing the flag
        /// lets later resizes stand until the next move.
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (locationHasBeenChanged && this.IsLoaded)
            {
                SetSizeAccordingToScreenNumber();
                locationHasBeenChanged = false;
            }
        }
        #endregion
    }
}
