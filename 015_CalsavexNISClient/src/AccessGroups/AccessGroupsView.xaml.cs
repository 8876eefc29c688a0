using System.Windows;
using Client.Core;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Helpers;

namespace Calsavex.NIS.Client.AccessGroups
{
    /// <summary>
    /// The access groups of the product's own access system and the areas and doors each one grants; OK saves them with AccessGroups.TrySet.
    /// </summary>
    public partial class AccessGroupsView : CfgControl
    {
        public AccessGroupsView()
        {
            InitializeComponent();
            ViewModel = new AccessGroupsViewModel(new Navigator(), new TorlarenClient());
            DataContext = ViewModel;
        }

        internal AccessGroupsViewModel ViewModel { get; private set; }

        public override string WindowName => Translation.dictionary.Instance["Access groups"];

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
