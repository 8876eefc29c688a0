using System.Windows;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client.AccessGroups
{
    /// <summary>
    /// Picks the access areas and doors of an access group; the navigator opens it for an
    /// AreasAndDoorsViewModel.
    /// </summary>
    public partial class AreasAndDoorsView : CfgControl
    {
        public AreasAndDoorsView()
        {
            InitializeComponent();
        }

        internal AreasAndDoorsView(AreasAndDoorsViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            DataContext = ViewModel;
        }

        internal AreasAndDoorsViewModel ViewModel { get; set; }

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
