/*
 * Code-behind for a tool window that hands its view model two callbacks, makes it the data context
 * and starts a group refresh on opening. The Save button runs the view model's save command only
 * when it can execute. The Exit button closes the window with a false dialog result.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
    public partial class SaikManageEmployeeGroup : ToolWindowBase
    {
        internal SaikManageEmployeeGroup(SaikManageEmployeeGroupsViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            // The view model decides the dialog result: whatever it passes to this callback
            // becomes DialogResult before the window closes.
            ViewModel.CloseWindow = CloseThisWin;
            ViewModel.ErrorWindow = ErrorWindow;
            DataContext = ViewModel;
            // This is not awaited, so the refresh may still be pending when the constructor
            // returns.
            RefreshGroups();
            Title = Translation.Texts.Groups;
        }

        internal SaikManageEmployeeGroupsViewModel ViewModel { get; private set; }

        private void ErrorWindow()
        {
            // An error closes the window without setting DialogResult.
            DoClose();
        }

        private void CloseThisWin(bool val)
        {
            DialogResult = val;
            DoClose();
        }

        private async void RefreshGroups()
        {
            // Dispatcher.Invoke puts the command back on the UI thread, so Task.Run only takes the
            // queued call off the constructor's path.
            await Task.Run(() => Dispatcher.Invoke(() =>
            {
                if (ViewModel != null && ViewModel.RefreshCommand.CanExecute(null))
                {
                    ViewModel.RefreshCommand.Execute(null);
                }
            }));

        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null && ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            DoClose();
        }
    }
}
