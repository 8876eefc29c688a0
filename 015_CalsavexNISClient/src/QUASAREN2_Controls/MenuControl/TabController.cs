/*
 * Backs a configuration tab host's toolbar with commands and bindable state. When the tab
 * selection changes, TabsChangedCmd looks up the configuration control for SelectedTab, records
 * the newly selected tab in that control's parent step history, and shows the Save and Refresh
 * buttons only when that control supports them. Save, Refresh and Back then act on the control
 * found from SelectedTab, so SelectedTab has to point at the current tab before any command runs.
 * Visibility changes reach the view through SetProperty notifications.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Client.Controls;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using System.Linq;

namespace Calsavex.NIS.Client.QUASAREN2_Controls.MenuControl
{
    public class TabController : BindableBase
    {
        #region Commands
        // Tab Changed Command
        public ICommand TabsChangedCmd
        {
            // Each read builds a new RelayCommand, and its can-execute check always returns true,
            // as with the other three commands.
            get { return new RelayCommand(TabsChangedCmdExecute, CanTabsChangedCmdExcute); }
        }
        private bool CanTabsChangedCmdExcute(object obj) { return true; }
        private void TabsChangedCmdExecute(object obj)
        {
            // Both buttons start collapsed, so a tab without a configuration control, or a failure
            // further down, leaves neither button visible.
            ButtonSaveVisibility = Visibility.Collapsed;
            ButtonRefreshVisibility = Visibility.Collapsed;

            try
            {
                CfgControl selTabItemCfgControl = TabControllerHelper.GetSelectedCfgControl(SelectedTab);

                if (selTabItemCfgControl != null)
                {
                    // Adds the selected tab only when it differs from the last history entry, so
                    // selecting the same tab twice in a row stores it once. For example, history
                    // [A, B] with B selected stays [A, B], and with C selected becomes [A, B, C]
                    // with StepIndex 2.
                    if (selTabItemCfgControl.ConfigurationMenuParent.StepsHistory.Count == 0 ||
                        (selTabItemCfgControl.ConfigurationMenuParent.StepsHistory.Count > 0 &&
                        selTabItemCfgControl.ConfigurationMenuParent.StepsHistory.Last() != (obj as TabControl).SelectedItem as TabItem))
                    {
                        selTabItemCfgControl.ConfigurationMenuParent.StepsHistory.Add((obj as TabControl).SelectedItem as TabItem);
                        // StepIndex follows the newest entry at Count - 1.
                        selTabItemCfgControl.ConfigurationMenuParent.StepIndex = selTabItemCfgControl.ConfigurationMenuParent.StepsHistory.Count - 1;
                    }

                    if (selTabItemCfgControl.HasOk)
                    {
                        ButtonSaveVisibility = Visibility.Visible;
                    }

                    if (selTabItemCfgControl.HasRefresh)
                    {
                        ButtonRefreshVisibility = Visibility.Visible;
                        // Showing a refreshable tab also reloads its content straight away.
                        selTabItemCfgControl.OnRefresh();
                    }
                }
            }
            catch { }
        }

        // Save Command
        public ICommand SaveCmd
        {
            get { return new RelayCommand(SaveCmdExecute, CanSaveCmdExcute); }
        }
        private bool CanSaveCmdExcute(object obj) { return true; }
        private void SaveCmdExecute(object obj)
        {
            try
            {
                CfgControl selTabItemCfgControl = TabControllerHelper.GetSelectedCfgControl(SelectedTab);
                if (selTabItemCfgControl != null)
                {
                    selTabItemCfgControl.OnSave();
                }
            }
            catch (System.Exception ex)
            {
                // Unlike the other commands, save failures are reported to the user in an error
                // box titled Save.
                MessageBox.Show(ex.Message, "Save", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        // Refresh Command
        public ICommand RefreshCmd
        {
            get { return new RelayCommand(RefreshCmdExecute, CanRefreshCmdExcute); }
        }
        private bool CanRefreshCmdExcute(object obj) { return true; }
        private void RefreshCmdExecute(object obj)
        {
            try
            {
                CfgControl selTabItemCfgControl = TabControllerHelper.GetSelectedCfgControl(SelectedTab);
                if (selTabItemCfgControl != null)
                {
                    selTabItemCfgControl.OnRefresh();
                }
            }
            catch { }
        }

        // BackCommand Command
        public ICommand BackCmd
        {
            get { return new RelayCommand(BackCmdExecute, CanBackCmdExcute); }
        }
        private bool CanBackCmdExcute(object obj) { return true; }
        private void BackCmdExecute(object obj)
        {
            try
            {
                // When no tab or control is found this call throws, and the empty catch makes Back
                // do nothing.
                TabControllerHelper.GetSelectedCfgControl(SelectedTab).ConfigurationMenuParent.BackTabItem();
            }
            catch { }
        }
        #endregion //Commands

        #region Properties
        private Visibility buttonSaveV;
        public Visibility ButtonSaveVisibility
        { get { return buttonSaveV; } set { SetProperty(ref buttonSaveV, value); } }

        private Visibility buttonRefreshV;
        public Visibility ButtonRefreshVisibility
        { get { return buttonRefreshV; } set { SetProperty(ref buttonRefreshV, value); } }

        private TabItem selectedTab;
        public TabItem SelectedTab
        { get { return selectedTab; } set { SetProperty(ref selectedTab, value); } }
        #endregion //Properties
    }
}
