/*
 * Code-behind for two access-area views. AccessAreasView creates its own view model and binds it
 * as DataContext. It forwards the host window's Ok/Cancel actions and its load and unload events
 * to that view model. ValbeBexAccessAreaView passes grid selections to its view model's
 * SelectCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Client.Core;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Helpers;


namespace Calsavex.NIS.Client.AccessAreas
{
    public partial class AccessAreasView
    {
        public AccessAreasView()
        {
            InitializeComponent();
            // Each view instance builds its own view model with new Navigator and TorlarenClient
            // instances, rather than receiving one from a caller.
            ViewModel = new AccessAreasViewModel(new Navigator(), new TorlarenClient());
            DataContext = ViewModel;
        }

        internal AccessAreasViewModel ViewModel { get; private set; }

        public override string WindowName => Translation.dictionary.Instance["AccessAreas"];

        public override Size WindowSize => new Size(1100, 700);

        public override EnumButtons WindowButtons => EnumButtons.Ok | EnumButtons.Cancel;
        /// <summary>
        /// Cancel and save run the view model's command only when CanExecute allows it, so a button
        /// press in a disallowed state does nothing.
        /// </summary>
        internal override void OnCancel()
        {
            if (ViewModel.CancelCommand.CanExecute(null))
                ViewModel.CancelCommand.Execute(null);
        }

        internal override void OnSave()
        {
            if (ViewModel.SaveCommand.CanExecute(null))
                ViewModel.SaveCommand.Execute(null);
        }

        /// <summary>
        /// Loading starts whenever the view enters the tree and is paired with Unload when it
        /// leaves, so it can repeat if the view is reloaded.
        /// </summary>
        private async void areasView_Loaded(object sender, RoutedEventArgs e) => await ViewModel.LoadAsync();

        private void areasView_Unloaded(object sender, RoutedEventArgs e) => ViewModel.Unload();
    }

    public partial class ValbeBexAccessAreaView
    {
        public ValbeBexAccessAreaView()
        {
            InitializeComponent();
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;

            // The grid's whole SelectedItems list is passed, so multi-selection reaches the
            // command; if the DataContext is another type, the selection is ignored.
            if (dataGrid.DataContext is ValbeBexAccessAreaViewModel vm && vm.SelectCommand.CanExecute(dataGrid.SelectedItems))
                vm.SelectCommand.Execute(dataGrid.SelectedItems);
        }
    }
}
