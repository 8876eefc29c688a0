using System.Windows;
using Client.Core;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client.WeekSchedules
{
    /// <summary>
    /// The week schedules of the access rights; OK saves them with WeekSchedules.TrySet.
    /// </summary>
    public partial class WeekSchedulesView : CfgControl
    {
        public WeekSchedulesView()
        {
            InitializeComponent();
            ViewModel = new WeekSchedulesViewModel(new TorlarenClient());
            DataContext = ViewModel;
        }

        internal WeekSchedulesViewModel ViewModel { get; private set; }

        public override string WindowName => Translation.dictionary.Instance["Schedules"];

        public override Size WindowSize => new Size(1000, 700);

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
