using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// The schedules of the scenarios (ConfigSchedulesViewModel): names and week rows, saved to the
    /// server with SaveSchedules when every name is set and unique.
    /// </summary>
    public partial class ConfigSchedules : CfgControl
    {
        private readonly ConfigSchedulesViewModel viewModel = new ConfigSchedulesViewModel();

        public ConfigSchedules()
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public override string WindowName => dictionary.Instance["Schedules"];

        public override Size WindowSize => new Size(1100, 600);

        public override ResizeMode WindowResizeMode => ResizeMode.CanResize;

        public override EnumButtons WindowButtons => EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Save | EnumButtons.Refresh;

        internal override void OnSave()
        {
            viewModel.Validate();
            if (viewModel.NoValidationError)
                viewModel.SaveCommand.Execute(null);
            else
                MessageWindow.Show(viewModel.ValidationError);
        }

        internal override void OnRefresh()
        {
            viewModel.Refresh();
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(viewModel.Validate));
        }
    }
}
