using System.Windows;
using Calsavex.NIS.Client.Controls;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Picks the monitor a panel is sent to: OK keeps the chosen screen (1 for the first), Cancel
    /// leaves 0, no monitor.
    /// </summary>
    public partial class ScreensWindow : CfgControl
    {
        private readonly ScreensWindowViewModel viewModel = new ScreensWindowViewModel();

        public ScreensWindow()
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public override string WindowName => dictionary.Instance["Monitor"];

        public override SizeToContent SizeToContentProperty => SizeToContent.WidthAndHeight;

        public override EnumButtons WindowButtons => EnumButtons.Ok | EnumButtons.Cancel;

        internal override void OnSave()
        {
            viewModel.Screen = viewModel.SelectedScreen;
        }

        internal override void OnCancel()
        {
            viewModel.Screen = 0;
        }
    }
}
