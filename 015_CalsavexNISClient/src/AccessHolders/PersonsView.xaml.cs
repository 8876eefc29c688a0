using System.Windows;
using Client.Core;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client.AccessHolders
{
    /// <summary>
    /// The card holders with their photos and cards; OK uploads the changed photos and saves the holders and cards (AccessHolders.TrySet, Cards.TrySet).
    /// </summary>
    public partial class PersonsView : CfgControl
    {
        public PersonsView()
        {
            InitializeComponent();
            var torlaren = new TorlarenClient();
            ViewModel = new PersonsViewModel(new Navigator(), torlaren, torlaren.RemoteFileProvider);
            DataContext = ViewModel;
        }

        internal PersonsViewModel ViewModel { get; private set; }

        public override string WindowName => Translation.dictionary.Instance["Users"];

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
