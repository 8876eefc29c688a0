using System.Windows;
using Client.Core;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client.Cards
{
    /// <summary>
    /// The cards, their holders and access groups, with CSV import and export; OK saves them with Cards.TrySet.
    /// </summary>
    public partial class CardsView : CfgControl
    {
        public CardsView()
        {
            InitializeComponent();
            ViewModel = new CardsViewModel(new Navigator(), new TorlarenClient());
            DataContext = ViewModel;
        }

        internal CardsViewModel ViewModel { get; private set; }

        public override string WindowName => Translation.Texts.Card;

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

        private async void view_Loaded(object sender, RoutedEventArgs e) => await ViewModel.LoadAsync();
    }
}
