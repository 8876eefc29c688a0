using System.Collections.ObjectModel;
using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Listec;

namespace Calsavex.NIS.Client.Devices.Listec.Temperature
{
    /// <summary>
    /// The temperature settings of one Listec zone or sensor, one item per Listec temperature
    /// setting it holds. Each item writes its edits straight into that setting.
    /// </summary>
    public class ListecTemperatureViewModel : ViewModelBase
    {
        public ObservableCollection<ListecTemperatureItemViewModel> MeasureData { get; }

        public ListecTemperatureViewModel(IListecMeasurent item)
        {
            var settings = item.MeasureSettings?.OfType<ListecTemperatureSettings>() ?? Enumerable.Empty<ListecTemperatureSettings>();
            MeasureData = new ObservableCollection<ListecTemperatureItemViewModel>(settings.Select(s => new ListecTemperatureItemViewModel(s)));
        }
    }
}
