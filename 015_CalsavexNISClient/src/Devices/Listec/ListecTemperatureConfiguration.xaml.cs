/*
 * Shows a tool window for editing the temperature settings of one measurement item, with a view
 * model built from that item as the binding source. Each preview mouse move re-checks the view
 * model's MeasureData and disables Save as soon as any entry reports AreOkValues false. Both
 * buttons close the window through DoClose.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Client.Devices.Listec.Temperature;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.Devices.Listec
{
    /// <summary>
    /// Interaction logic for ListecTemperatureConfiguration.xaml
    /// </summary>
    public partial class ListecTemperatureConfiguration : ToolWindowBase
    {
        public IListecMeasurent Selected;
        private ListecTemperatureViewModel viewModel;

        public ListecTemperatureConfiguration(IListecMeasurent item)
        {
            InitializeComponent();
            // Validation runs on mouse movement, so the Save button's state updates whenever the
            // pointer moves over the window.
            this.PreviewMouseMove += ListecTemperatureConfiguration_PreviewMouseMove;
            this.Selected = item;
            viewModel = new ListecTemperatureViewModel(item);
            this.DataContext = viewModel;
            this.Title = Translation.Texts.TemperatureSettings;
            this.btCancel.Content = Translation.Texts.Cancel;
        }

        private void ListecTemperatureConfiguration_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Starting at true leaves Save enabled when MeasureData is empty, and the loop stops
            // at the first entry that fails.
            var result = true;
            if(viewModel!=null)
            {
                foreach(var item in viewModel.MeasureData)
                {
                    if(!item.AreOkValues)
                    {
                        result = false;
                        break;
                    }
                }
            }
            btSave.IsEnabled = result;
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DoClose();
        }

        private void btSave_Click(object sender, RoutedEventArgs e)
        {
            this.DoClose();
        }
    }
}
