using Calsavex.NIS.Common;
using Calsavex.NIS.Common.P6000.ConfigurationUpdater;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Devices.PolonModel
{
    /// <summary>
    /// One row of the stored or the newly read fire panel configuration: the element it shows
    /// (none for a padding row), the element it is paired with once merged, and the action decided
    /// for it. The grid shows the element's name.
    /// </summary>
    public class DataGridPolonConfigurationViewModel : BindableBase
    {
        private AppObject deviceElement;
        private bool elementModified;
        private Polon6000DeviceAction actionForElement = Polon6000DeviceAction.None;

        public DataGridPolonConfigurationViewModel()
        {
        }

        public DataGridPolonConfigurationViewModel(AppObject deviceElement)
        {
            this.deviceElement = deviceElement;
        }

        public AppObject DeviceElement
        {
            get { return deviceElement; }
            set
            {
                if (SetProperty(ref deviceElement, value))
                {
                    OnPropertyChanged(nameof(DeviceElementName));
                }
            }
        }

        public AppObject SecondDeviceElement { get; set; }

        /// <summary>
        /// Set when moving another element renumbered this one.
        /// </summary>
        public bool ElementModified
        {
            get { return elementModified; }
            set { SetProperty(ref elementModified, value); }
        }

        public Polon6000DeviceAction ActionForElement
        {
            get { return actionForElement; }
            set { SetProperty(ref actionForElement, value); }
        }

        public string DeviceElementName
        {
            get { return deviceElement != null ? deviceElement.Name : ""; }
        }

        public string ToolTipDeviceText { get; set; }

        public override string ToString()
        {
            return DeviceElementName;
        }
    }
}
