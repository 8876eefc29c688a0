/*
 * Shows a door tree in a dialog window with Ok and Cancel buttons, forwarding them to the save and
 * cancel commands of the view model supplied through the internal constructor.
 */
using System.Windows;
using Calsavex.NIS.Client.Controls;


namespace Calsavex.NIS.Client.AccessAreas
{
    public partial class DoorTreeView
    {
        public DoorTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML is built before the view model
        /// becomes the DataContext.
        /// </summary>
        internal DoorTreeView(DoorTreeViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            DataContext = ViewModel;
        }

        internal DoorTreeViewModel ViewModel { get; set; }

        public override string WindowName => Translation.Texts.Doors;

        public override Size WindowSize => new Size(1100, 700);

        public override EnumButtons WindowButtons => EnumButtons.Ok | EnumButtons.Cancel;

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
    }
}
