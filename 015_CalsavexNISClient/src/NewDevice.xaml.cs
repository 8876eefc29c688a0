/*
 * Hosts the dialog for adding a device. It builds one property control for each device type the
 * current license allows, lists their names in a combo box, and shows the chosen control in
 * ContentCtrl. Each control gets the existing objects, and some types also get the first free COM
 * number, so they can check names and pick defaults. While the dialog is open it listens to the
 * shared static validation event to mirror the chosen control's error state. OnSave asks the
 * chosen control for its new objects and sets DialogResult to OK only when that list is non-empty;
 * OnCancel always sets Cancel.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for NewDevice.xaml
    /// </summary>
    public partial class NewDevice : CfgControl, IDialogResult
    {
        /// <summary>
        /// Filled only by OnSave from the selected control. It stays null until then, so
        /// NewDevicesList is meaningful only after a save.
        /// </summary>
        private List<AppObject>                        newDevicesList;
        /// <summary>
        /// Maps each name shown in the combo box to its property control. It is built once by
        /// InitDevices, so each control keeps its inputs while the user switches between types.
        /// </summary>
        private Dictionary<string, UserControl> devices;

        /// <summary>
        /// Текущий выбранный контрол добавления объекта
        /// </summary>
        private UserControl selectedDeviceControl;

        #region [+]CfgControl Members

        public override string WindowName
        {
            get { return Translation.dictionary.Instance["New device"]; }

        }

        public override Size WindowSize
        {
            get { return new Size(800, 620); }
        }

        public override EnumButtons WindowButtons
        {
            get
            {
                return EnumButtons.Cancel | EnumButtons.Ok;
            }
        }

        #endregion

        public List<AppObject> NewDevicesList
        {
            get { return newDevicesList; }
        }
        private List<AppObject> appObjectsList { get; set; }

        public NewDevice(List<AppObject> oldAppObjects)
        {
            InitializeComponent();

            // Subscribes to a static event, so the event holds this instance until OnSave returns
            // OK or OnCancel runs; both remove the handler.
            UserControlWithValidationInfo.OnValidationPropertyChanged += OnValidationChanged;
            
            // Both values must be set before InitDevices runs, because the device controls are
            // created from them.
            firstFreeComNb = SystemRS.GetFirsFreeCom(oldAppObjects);
            appObjectsList = oldAppObjects;

            nComboBoxType.Title = Translation.dictionary.Instance["New device type:"];
            nComboBoxType.SelectionChanged += comboBoxDevices_SelectionChanged;

            InitDevices();
            firstFreeComNb = SystemRS.GetFirsFreeCom(oldAppObjects);
            appObjectsList = oldAppObjects;
        }

        private void InitDevices()
        {
            // Each license check adds one or more named controls. Dictionary.Add throws on a
            // repeated key, so every name must stay distinct.
            LicenseOption[] lic = Common.ClientSide.CurrentLicenseSetting.LicenseOptions;
            devices = new Dictionary<string, UserControl>();

            // Several device types, not only CDG 6000, depend on the CDG6000 license option.
            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("CDG 6000", new NewCDG6000PropControl(firstFreeComNb, appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("mCDG 6000", new NewMCDG6000PropControl(firstFreeComNb, appObjectsList));
            }

            if (lic.Contains(LicenseOption.Ascom))
            {
                devices.Add("Ascom NISM", new NewAscomNISMPropControl(appObjectsList));
                devices.Add("Ascom Unite", new NewAscomUnitePropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.Assa_Abloy))
            {
                devices.Add("ASSA ABLOY", new AssaPropertiesControl(appObjectsList));
            }
            
            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("DSC", new NewDSCPropControl(firstFreeComNb, appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("DSC Neo", new NewDSCNeoPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.Galaxy))
            {
                devices.Add("Galaxy", new GalaxyPropControl(firstFreeComNb, appObjectsList));
            }

            if (lic.Contains(LicenseOption.Hartmann))
            {
                devices.Add("Hartmann Systems", new HartmannDataBasePropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("KaDe", new NewKaDePropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("Kantech", new NewKantechPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("KantechREST", new NewKantechRestPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.LISTEC))
            {
                devices.Add("LISTEC", new ListecCentralPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.SAIK))
            {
                devices.Add("SAIK", new SaikServerPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("Moxa I/O", new MoxaPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("QUASAREN", new NewQUASARENPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("Polon 4000", new NewPolonPropControl(firstFreeComNb, appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("Polon 6000", new NewPolon6000PropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.Calteto))
            {
                devices.Add("Calteto", new CaltetoPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.Integra))
            {
                devices.Add("Satel", new NewIntegraPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.Siemens))
            {
                devices.Add("Siemens", new SiemensPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.Stentofon))
            {
                devices.Add("Stentofon", new StentofonPropControl(appObjectsList, -1));
            }

            if (lic.Contains(LicenseOption.Bellarel))
            {
                devices.Add("Bellarel", new BellarelPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.Texecom))
            {
                devices.Add("Texecom", new TexecomPropControl(firstFreeComNb, appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("Tinycontrol - LAN v4", new LanControllerV4PropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("Tinycontrol - Power Socket", new MPDUSocketPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("V-1000/IOM", new LANControllerPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.CDG6000))
            {
                devices.Add("V-1230/6/IOPS", new IPPowerSocketPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.V_ALERT))
            {
                // The key joins a fixed prefix with translated text, so the shown name depends on
                // the current language.
                devices.Add("V-alert - " + Translation.dictionary.Instance["Processor card"], new VAlertPropControl(appObjectsList, false, -1));
            }

            if (lic.Contains(LicenseOption.VaryaCentralUnit))
            {
                devices.Add("Varya", new NewVaryaCentralUnitPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.ObvariaCentralUnit))
            {
                devices.Add("Obvaria", new NewObvariaCentralUnitPropControl(appObjectsList));
            }

            if (lic.Contains(LicenseOption.NorroTor))
            {
                devices.Add("NorroTor", new NorroTorPropControl(appObjectsList));
            }

            // The simulator is added whatever the license allows, under a translated name.
            devices.Add(Translation.dictionary.Instance["TORLAREN integration simulator"], new SimulatorPropControl());

            // The combo box lists only the keys of the filtered dictionary, while a selection is
            // later looked up by name in the full devices dictionary.
            nComboBoxType.ItemsSource = VisualRestrictions.DeviceFilter(devices).Keys;
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so this 1 is replaced before
        /// InitDevices reads it.
        /// </summary>
        int firstFreeComNb = 1;

        private void comboBoxDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Detaches the previous control and clears its margin before the new lookup.
            if (selectedDeviceControl != null)
            {
                ContentCtrl.Content = null;
                ContentCtrl.Margin = new Thickness(0);
            }
            selectedDeviceControl = null;
            ContentCtrl.Content   = selectedDeviceControl;
            // SelectedValue must be non-null here because ToString is called on it. TryGetValue
            // sets selectedDeviceControl to null when the name is not found, which leaves the
            // content area empty.
            devices.TryGetValue(nComboBoxType.SelectedValue.ToString(), out selectedDeviceControl);

            if (selectedDeviceControl != null)
            {
                // A found control is shown with a margin of 15 on every side and pinned to the top
                // of the area.
                ContentCtrl.Content = selectedDeviceControl;
                ContentCtrl.Margin = new Thickness(15);
                selectedDeviceControl.VerticalAlignment = VerticalAlignment.Top;
            }
        }

        private void OnValidationChanged()
        {
            // Only controls derived from UserControlWithValidationInfo report an error state. For
            // any other control, NoValidationError keeps its last value.
            if (selectedDeviceControl != null && selectedDeviceControl is UserControlWithValidationInfo)
            {
                bool errorStatus = (selectedDeviceControl as UserControlWithValidationInfo).hasError;
                NoValidationError = errorStatus;
            }
        }

        /// <summary>
        /// Holds DialogResult.None, the enum's default, until OnSave or OnCancel assigns a value.
        /// </summary>
        public Forms.DialogResult DialogResult { get; set; }

        internal override void OnSave()
        {
            // Cancel is assumed first, so any path that yields no objects reports Cancel.
            DialogResult = Forms.DialogResult.Cancel;

            if(selectedDeviceControl != null)
            {
                // The cast requires the selected control to implement INewDevice; a control that
                // does not would throw InvalidCastException here.
                newDevicesList = ((INewDevice)selectedDeviceControl).NewDevices;

                // A null or empty list keeps Cancel and leaves the validation handler subscribed.
                // A list with at least one object, for example a central plus its children, gives
                // OK and removes the handler.
                if (newDevicesList != null && newDevicesList.Count > 0)
                {
                    DialogResult = Forms.DialogResult.OK;
                    //Подписчик на событие
                    UserControlWithValidationInfo.OnValidationPropertyChanged -= OnValidationChanged;
                }
            }

            // Runs whether or not the result is OK, copying the data grid's current row index into
            // selectedDBSysIndex.
            if (selectedDeviceControl is HartmannPropControl)
            {
                HartmannPropControl hProp = selectedDeviceControl as HartmannPropControl;
                hProp.selectedDBSysIndex  = hProp.systemsDataGrid.SelectedIndex;
            }
        }

        internal override void OnCancel()
        {
            // Cancel always stops this dialog from listening to the shared validation event.
            DialogResult = Forms.DialogResult.Cancel;
            //Подписчик на событие
            UserControlWithValidationInfo.OnValidationPropertyChanged -= OnValidationChanged;
        }
    }
}
