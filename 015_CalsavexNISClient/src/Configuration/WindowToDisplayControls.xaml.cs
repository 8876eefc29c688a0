/*
 * Hosts a configuration control in a window and takes its size, resize mode, state and data
 * context from that control. Both constructors run the same setup and differ only in placement: a
 * start-up position or the centre of a given screen. Setup also hands the control a close
 * callback, so the control can close the window as well as the buttons can. Button handlers pass
 * cancel, exit, save and refresh on to the control, and close the window after cancel, exit and
 * Ok.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Windows;
using System.Windows.Input;

namespace Calsavex.NIS.Client.Configuration
{
    public partial class WindowToDisplayControls
    {
        public CfgControl CtrlCfg { get; set; }

        /// <summary>
        /// Returns the hosted control as T, or null when the type check fails or the cast does not
        /// apply.
        /// </summary>
        public T TryGetControl<T>()
            where T : class
        {
            T control = null;
            if (CtrlCfg.GetType().IsSameOrBaseFor(typeof(T)))
                control = CtrlCfg as T;

            return control;
        }

        internal WindowToDisplayControls(CfgControl _ctrl)
        {
            Init(_ctrl);
            
            this.SetStartUpWindowPosition();
        }

        internal WindowToDisplayControls(CfgControl _ctrl, int screenNumber)
        {
            Init(_ctrl);

            this.SetOnCenter(screenNumber);
        }

        private void Init(CfgControl _ctrl)
        {
            InitializeComponent();
            // Must be set before the reads below, which all come from it.
            this.CtrlCfg = _ctrl;
            this.MaxHeight = this.CtrlCfg.MaxHeight;
            this.MaxWidth = this.CtrlCfg.MaxWidth;
            this.WindowState = this.CtrlCfg.SetWindowState;
            this.Width = this.CtrlCfg.WindowSize.Width;
            this.Height = this.CtrlCfg.WindowSize.Height;
            this.ResizeMode = this.CtrlCfg.WindowResizeMode;
            DataContext = this.CtrlCfg;
            this.SizeToContent = CtrlCfg.SizeToContentProperty;
            CtrlCfg.CloseWindow = DoClose;
            RefreshCommandButtons();
        }

        public void RefreshCommandButtons()
        {
            // Ok and Save show only when the server is not read-only and the control offers that
            // button.
            CtrlCfg.ButtonOkVisibility = !ClientMethods.CheckServerReadOnlyMode() && CtrlCfg.HasOk;
            CtrlCfg.ButtonSaveVisibility =  !ClientMethods.CheckServerReadOnlyMode() && CtrlCfg.HasSave;
        }
      
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.CtrlCfg.OnCancel();
            this.DoClose();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            CtrlCfg.OnExit();
            this.DoClose();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Saves before closing, and device configuration also clears its lists.
            this.CtrlCfg.OnSave();
            if (CtrlCfg is ConfigDevices)
                ((ConfigDevices)CtrlCfg).CleanLists();

            this.DoClose();

        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saves but keeps the window open, unlike Ok.
            this.CtrlCfg.OnSave();
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this.CtrlCfg.OnRefresh();
        }

        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
