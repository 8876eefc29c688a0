/*
 * Window for configuring time filters that hands its data work to a ConfigTimeFilterViewModel; the
 * constructor taking a SetTimeFilter passes it to the view model. The overrides give the window
 * its translated title, a 920 by 540 size, and the Cancel, Ok, Save and Refresh buttons.
 */
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.TimeFilters
{
    public partial class ConfigTimeFilters : CfgControlWithTimeFilterValidations
    {
        public ConfigTimeFilters()
        {
            InitializeComponent();

            ViewModel = new ConfigTimeFilterViewModel();
        }

        public ConfigTimeFilters(SetTimeFilter setTimeFilter)
        {
            InitializeComponent();

            ViewModel = new ConfigTimeFilterViewModel(setTimeFilter);
        }

        public override string WindowName
        {
            get { return Translation.dictionary.Instance["TimeFilter"]; }
        }

        public override Size WindowSize
        {
            get { return new Size(920d, 540d); }
        }

        public override EnumButtons WindowButtons
        {
            get { return EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Save | EnumButtons.Refresh; }
        }

        internal override void OnRefresh()
        {
            // SetElement is passed once and then cleared, so later refreshes hand null to the view
            // model.
            ViewModel.Refresh(SetElement, timeDataGrid);            
            
            if (SetElement != null)
                SetElement = null;
        }

        internal override void OnSave()
        {
            ViewModel.Save();
        }

        private void timeFilter_GotFocus(object sender, RoutedEventArgs e)
        {
            SetLastItem(sender);
        }

        private void SetLastItem(object sender)
        {
            SetTimeFilter SelectedFilter = (sender as DataGrid).SelectedItem as SetTimeFilter;
            // The view model is only updated when the grid's selected item is a SetTimeFilter
            // different from the current one.
            if (SelectedFilter != null && SelectedFilter != ViewModel.SelectedTimeFilter)
            {
                ViewModel.SelectedTimeFilter = SelectedFilter;
            }
        }
    }
}
