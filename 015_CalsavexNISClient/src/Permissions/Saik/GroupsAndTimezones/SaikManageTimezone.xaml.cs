/*
 * Code-behind for a dialog that manages timezones and hands its work to a view model. The
 * constructor that takes the view model wires its close and error callbacks to this window, makes
 * it the data context, and starts a refresh. The save and exit buttons either run the view model's
 * commands or set the dialog result directly.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones;
using Translation;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
    /// <summary>
    /// Interaction logic for SaikManageTimezone.xaml
    /// </summary>
    public partial class SaikManageTimezone
    {
        internal SaikManageTimezonesViewModel ViewModel;
        public SaikManageTimezone()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The callbacks are wired before RefreshGroups runs, so the view model can close the
        /// window from any later command, including the refresh started below.
        /// </summary>
        internal SaikManageTimezone(SaikManageTimezonesViewModel viewModel)
            : this()
        {
            ViewModel = viewModel;
            ViewModel.CloseWindow = CloseThisWin;
            ViewModel.ErrorWindow = ErrorWindow;
            DataContext = ViewModel;
            RefreshGroups();
            Title = Texts.Timezones;
        }

        /// <summary>
        /// Closes without setting DialogResult, unlike CloseThisWin and btnExit_Click.
        /// </summary>
        private void ErrorWindow()
        {
           
            DoClose();
        }

        /// <summary>
        /// The view model supplies v, which becomes the dialog's result before the window closes.
        /// </summary>
        private void CloseThisWin(bool v)
        {
            this.DialogResult = v;
            DoClose();
        }



        /// <summary>
        /// The background task marshals straight back through Dispatcher.Invoke, so the command
        /// runs on the UI thread. Because the method is async void, the constructor does not wait
        /// for it.
        /// </summary>
        private async void RefreshGroups()
        {
            await Task.Run(() =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (ViewModel != null && ViewModel.RefreshCommand.CanExecute(null))
                    {
                        ViewModel.RefreshCommand.Execute(null);
                    }
                });
            });
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            DoClose();

        }

        /// <summary>
        /// Saving runs only when the command allows it. Closing afterwards is left to the view
        /// model through CloseWindow.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null && ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
            }
        }







    }
}
