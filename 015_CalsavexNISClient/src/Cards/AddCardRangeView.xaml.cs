using System.Windows;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client.Cards
{
    /// <summary>
    /// Adds the cards of a number range; the navigator opens it for an AddCardRangeViewModel.
    /// </summary>
    public partial class AddCardRangeView : CfgControl
    {
        public AddCardRangeView()
        {
            InitializeComponent();
        }

        internal AddCardRangeView(AddCardRangeViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            DataContext = ViewModel;
        }

        internal AddCardRangeViewModel ViewModel { get; set; }

        public override string WindowName => Translation.Texts.Card;

        public override Size WindowSize => new Size(400, 250);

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
