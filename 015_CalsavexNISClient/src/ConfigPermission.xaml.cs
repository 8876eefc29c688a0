/*
 * Hosts the users-and-cards permission window. It shows a filterable list of permission-capable
 * devices and, in the DeviceConfiguration border, an editor chosen by the runtime type of the
 * selected device. The constructor builds a collection view over the devices that
 * GlobalMethods.ObtainPermissionDevices picks from the current app objects, and attaches
 * FilterLogTypes to that view. SearchTextBox_SearchRequest stores the search text and case flag in
 * fields, then refreshes the view, which re-runs the filter for every item. Selecting a device
 * replaces the editor; closing stops a Kantech REST view's card reloading before DoClose.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Permissions;
using Calsavex.NIS.Client.Permissions.KantechRestNew;
using Calsavex.NIS.Client.Permissions.Saik;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Saik;
using Translation;
using SearchTextBox = Calsavex.NIS.Client.Controls.SearchTextBox;
using Utilities.ExtensionMethods;


namespace Calsavex.NIS.Client
{
    public partial class ConfigPermission
    {
        /// <summary>
        /// Registered under the name NoValidationError with a default of true; the
        /// NoValidationError property reads and writes through this field.
        /// </summary>
        public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register(nameof(NoValidationError), typeof(bool), typeof(ConfigPermission), new PropertyMetadata(true));
        public ConfigPermission()
        {
            InitializeComponent();
            appObjects = ClientSide.Instance.CurrentAppObjects;
            List<AppObject> list = GlobalMethods.ObtainPermissionDevices(appObjects);
            // With no devices the view is never created, so userDevices stays null and the list
            // gets no items source; the search handler allows for this with null-conditional
            // Refresh calls.
            if (list.Count > 0)
            {
                userDevices = CollectionViewSource.GetDefaultView(list);
                // The filter runs each time the view is refreshed and reads deviceSearchText and
                // deviceMatchCase as they are at that moment.
                userDevices.Filter = FilterLogTypes;
                listViewDevice.ItemsSource = userDevices;
            }

            Title = Texts.UsersAndCards;
            buttonCancel.Content = dictionary.Instance["Exit"];
        }
        #region Fields

        private CommonSystem activeDevice;
        private List<AppObject> appObjects;
        private ICollectionView userDevices;

        /// <summary>
        /// Null or empty means no filtering; a Search request sets it and ClearSearch resets it to
        /// null.
        /// </summary>
        private string deviceSearchText;
        private bool deviceMatchCase;

        #endregion
        #region Properties

        public bool NoValidationError
        {
            get => (bool)GetValue(HasValidationErrorProperty);
            set => SetValue(HasValidationErrorProperty, value);
        }
        #endregion

        public void RefreshCommandButtons()
        {
        }

        private void listViewDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as cast yields null for a cleared selection or an item that is not a
            // CommonSystem; then no branch below matches and the panel stays empty.
            activeDevice = listViewDevice.SelectedItem as CommonSystem;
            // Clearing the child first means a device type not matched below shows an empty panel
            // instead of the previous device's editor.
            DeviceConfiguration.Child = null;
            if (activeDevice is IntegraEthn)
            {
                // настроить инегр
                List<Personnel> pers = MessagesSender.Instance.GetSatelPersonel(activeDevice.Id);
                // Personnel is fetched from the server before the control is built, and the
                // control also gets every Integra device among the permission devices, re-read
                // from ClientSide rather than taken from appObjects.
                DeviceConfiguration.Child = new NewIntegraPermissionControl(pers, activeDevice.Id, GlobalMethods.ObtainPermissionDevices(ClientSide.Instance.CurrentAppObjects).OfType<IntegraEthn>());
            }
            else if (activeDevice is KantechServer)
            {
                // Kantech, Kantech REST, Saik and KaDe editors are built only for a connected
                // device; otherwise a NotImplementedPermission placeholder carrying the device
                // name is shown.
                if (activeDevice.IsConnected)
                {
                    DeviceConfiguration.Child = new EditCardPropControl(activeDevice as KantechServer);
                }
                else
                {
                    DeviceConfiguration.Child = new NotImplementedPermission(activeDevice.Name);
                }
            }
            else if (activeDevice is KantechRestServer)
            {
                if (activeDevice.IsConnected)
                {
                    KantechRestPersonsView kantechRestPersonsView = new KantechRestPersonsView(activeDevice as KantechRestServer);
                    DeviceConfiguration.Child = kantechRestPersonsView;
                }
                else
                {
                    DeviceConfiguration.Child = new NotImplementedPermission(activeDevice.Name);
                }
            }
            else if (activeDevice is SaikServer)
            {
                if (activeDevice.IsConnected)
                {
                    SaikPersonsView kantechRestPersonsView = new SaikPersonsView(activeDevice as SaikServer);
                    DeviceConfiguration.Child = kantechRestPersonsView;
                }
                else
                {
                    DeviceConfiguration.Child = new NotImplementedPermission(activeDevice.Name);
                }
            }
            else if (activeDevice is KaDe)
            {
                if (activeDevice.IsConnected)
                {
                    DeviceConfiguration.Child = new EditKaDeCardPropControl(activeDevice as KaDe);
                }
                else
                {
                    DeviceConfiguration.Child = new NotImplementedPermission(activeDevice.Name);
                }
            }
            else if (activeDevice is KaDeCentral)
            {
                // KaDeCentral gets the placeholder without a name, whatever its connection state.
                DeviceConfiguration.Child = new NotImplementedPermission();
            }
            else if (activeDevice is Galaxy)
            {
                List<GalaxyPersonel> pers = MessagesSender.Instance.GetGalaxyPersonel(activeDevice.Id);
                DeviceConfiguration.Child = new GalaxyPermissionControl(pers, activeDevice as Galaxy);
            }
            else if (activeDevice is Siemens)
            {
                List<SiemensPersonel> pers = MessagesSender.Instance.GetSiemensPersonel(activeDevice.Id);
                DeviceConfiguration.Child = new SiemensPermissionControl(pers, activeDevice.Id, ((Siemens)activeDevice).passwordLenght);
            }
            else if (activeDevice is HartmannDataBase)
            {
                List<HartmannPersonel> pers = MessagesSender.Instance.GetHartmannPersonel(activeDevice.Id);
                DeviceConfiguration.Child = new HartmannPermissionControl(pers, activeDevice.Id);
            }
            else if (activeDevice is AssaServer)
            {
                DeviceConfiguration.Child = new AssaAbloyPermissionControl((AssaServer)activeDevice);
            }
            else if (activeDevice is DSCNEO)
            {
                List<DscNeoPersonel> pers = MessagesSender.Instance.GetDscNeoPersonel(activeDevice.Id);
                DeviceConfiguration.Child = new DscNeoPermissionControl(pers, activeDevice as DSCNEO, appObjects);
            }
            else if (activeDevice is Common.Calteto)
            {
                DeviceConfiguration.Child = new CaltetoPermissionControl((Common.Calteto)activeDevice);
            }
        }


        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only a Kantech REST view has card reloading to stop, and it is stopped before
            // DoClose is called.
            if (DeviceConfiguration.Child is KantechRestPersonsView)
            {
                ((KantechRestPersonsView)DeviceConfiguration.Child).StopReloadCards();
            }
            DoClose();
        }


        private void SearchTextBox_SearchRequest(object sender, SearchEventArgs e)
        {
            switch (e.Operation)
            {
                case SearchOperation.Search:
                    deviceSearchText = e.Text;
                    deviceMatchCase = e.MatchCase;
                    // Refresh re-evaluates FilterLogTypes for every device with the new text, and
                    // CompleteSearch then tells the search box the search has finished.
                    userDevices?.Refresh();
                    deviceSearch.CompleteSearch();
                    break;
                case SearchOperation.ClearSearch:
                    // Only the text is reset; the match-case flag keeps its last value but has no
                    // effect while the text is empty.
                    deviceSearchText = null;
                    userDevices?.Refresh();
                    break;
            }
        }
        private bool FilterLogTypes(object item)
        {
            // Items that are not CommonSystem are hidden even when there is no search text.
            if (!(item is CommonSystem))
                return false;
            if (string.IsNullOrEmpty(deviceSearchText))
                return true;

            CommonSystem device = (CommonSystem)item;
            // While a search is active, unnamed devices are hidden. For example, text "Gal" with
            // match case on leads to StringContains("Gal", true) being called on a device named
            // "Galaxy 2".
            if (string.IsNullOrEmpty(device.Name))
                return false;

            return device.Name.StringContains(deviceSearchText, deviceMatchCase);
        }
    }
}
