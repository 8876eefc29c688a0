/*
 * Hosts the filter configuration screen as a dialog-style control. It creates a
 * ConfigFiltersViewModel, loads it when the control is loaded and when Refresh is pressed, and
 * passes Save, Cancel and exit to it. A Filter given to the constructor is handed to those loads
 * until OnRefresh clears it. Refresh and Save are refused while the view model reports IsLoading.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Seldelor.Utilities;

using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для ConfigFilters.xaml
    /// </summary>
    public partial class ConfigFilters : CfgControlWithFilterValidation
    {
        #region Private fields

        Task workerTask;
        CancellationTokenSource cancellationSource;
        CancellationToken cancelToken;

        #endregion Private fields

        #region Constructors

        public ConfigFilters()
        {
            InitializeComponent();
            ViewModel = new ConfigFiltersViewModel();
        }

        #endregion Constructors

        #region Private methods

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.RefreshCommand.Execute(SetElement);
            }
        }
        #endregion Private methods

        #region Constructors

        /// <summary>
        /// Chains to the parameterless constructor first, so ViewModel already exists before
        /// SetElement is stored for the later load.
        /// </summary>
        public ConfigFilters(Filter setFilter) : this()
        {
            SetElement = setFilter;
        }

        #endregion Constructors

        #region Override methods

        public override string WindowName
        {
            get { return dictionary.Instance["ItemsAndEventsFilter"]; }
        }

        public override Size WindowSize { get { return new Size(900, 550); } }

        /// <summary>
        /// The flags are combined with |, so the host shows all four buttons together.
        /// </summary>
        public override EnumButtons WindowButtons
        {
            get { return EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Save | EnumButtons.Refresh; }
        }

        internal override void OnRefresh()
        {
            // While a load is running, the request is dropped and a message is shown, so this
            // method never starts a second refresh on top of a running one.
            if (ViewModel.IsLoading == true)
            {
                MessageWindow.Show(dictionary.Instance["Working"]);
                return;
            }

            ViewModel.RefreshCommand.Execute(SetElement);

            // Clearing SetElement after an explicit refresh means every later refresh passes null
            // instead of the initial filter.
            if (SetElement != null)
                SetElement = null;
        }

        internal override void OnSave()
        {
            
            if (ViewModel.IsLoading == true)
            {
                MessageWindow.Show(dictionary.Instance["Working"]);
                return;
            }
            ViewModel.Save();
        }

        private void filter_GotFocus(object sender, RoutedEventArgs e)
        {
            this.SetLastItem(sender);
        }

        /// <summary>
        /// Expects sender to be a DataGrid and ViewModel.SelectedFilter to be set. The selection
        /// changes only when the focused row holds a filter with a different Id, so focusing the
        /// same filter again does not reassign it.
        /// </summary>
        private void SetLastItem(object sender)
        {
            DataGrid dataGrid = sender as DataGrid;
            FilterWindowViewModel filterViewModel = dataGrid.SelectedItem as FilterWindowViewModel;

            if (filterViewModel != null && filterViewModel.Filter.Id != this.ViewModel.SelectedFilter.Filter.Id)
                this.ViewModel.SelectedFilter = filterViewModel;
        }

        internal override void OnCancel()
        {
            if (ViewModel != null)
            {
                ViewModel.Cancel();
            }
        }

        internal override void OnExit()
        {
            if (ViewModel != null)
            {
                ViewModel.Cancel();
            }
        }

        #endregion Override methods

        private void CfgControlWithFilterValidation_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.RefreshCommand.Execute(SetElement);
            }
        }
    }
}
