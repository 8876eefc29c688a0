/*
 * Provides the form for creating or editing a simulator server of one of the
 * SimulatorServer.SimulatorType kinds. The type combo is filled with the enum's names. Picking a
 * type pre-fills a translated default name and a fixed port. The Central getter turns the chosen
 * name back into the enum and builds the matching central subclass, or updates an already loaded
 * central through SetProp. The setter loads an existing central, detaches the selection handler
 * and locks the combo, so the type of an existing central cannot change. NewDevices wraps the
 * getter's result in a list, which is empty when the getter returns null.
 */
using CustomControls;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Logika interakcji dla klasy SimulatorPropControl.xaml
    /// </summary>
    public partial class SimulatorPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        #region Variables

        /// <summary>
        /// Null for a new simulator until the getter builds one; set directly when an existing one
        /// is loaded.
        /// </summary>
        private SimulatorServer central;



        #endregion
        #region Constructors

        public SimulatorPropControl()
        {
            InitializeComponent();
            hasError = true;
            FillCentralTypeCombo();
            setBinding(nTextBoxName);
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            // Once loaded, the control raises OnValidationPropertyChanged so any listener sees the
            // initial validation state.
            this.Loaded += SimulatorPropControl_Loaded;
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownPort.Title = Translation.dictionary.Instance["Port"];
            SimulatorLabel.Text = Translation.dictionary.Instance["Simulator"].ToUpper();
            // The handler is attached before SelectedIndex is set to 0, so the first enum name's
            // defaults are filled in at construction.
            nComboBoxCentType.SelectionChanged += comboBoxCentType_SelectionChanged;
            nComboBoxCentType.SelectedIndex = 0;

        }

        private void SimulatorPropControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }

        /// <summary>
        /// this() first fills in the defaults of the first type; the setter then overwrites them
        /// with the loaded central's values.
        /// </summary>
        public SimulatorPropControl(SimulatorServer central) : this()
        {
            Central = central;
        }
        #endregion

        #region Properties
        public SimulatorServer Central
        {
            get
            {
                if (FieldsAreSet)
                {
                    if (validateAddressIP(nTextBoxIP.Value))
                    {
                        if (central == null)
                        {

                            // The combo holds enum names as strings, so Enum.Parse maps the
                            // selection back to the enum value.
                            string type = nComboBoxCentType.SelectedValue.ToString();
                            SimulatorServer.SimulatorType simulatorType = (SimulatorServer.SimulatorType)Enum.Parse(typeof(SimulatorServer.SimulatorType), type);
                            if (Enum.IsDefined(typeof(SimulatorServer.SimulatorType), simulatorType))
                            {
                                // Each type gets its own central class, and all of them receive
                                // the type name as a string.
                                switch (simulatorType)
                                {
                                    case SimulatorServer.SimulatorType.KD:
                                        central = new KaDeCentral(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, simulatorType.ToString());
                                        break;
                                    case SimulatorServer.SimulatorType.CCTV:
                                        central = new CCTVCentral(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, simulatorType.ToString());
                                        break;
                                    case SimulatorServer.SimulatorType.SSWIN:
                                        central = new SSWINCentral(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, simulatorType.ToString());
                                        break;
                                    case SimulatorServer.SimulatorType.PPOZ:
                                        central = new PPOZCentral(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, simulatorType.ToString());
                                        break;
                                    case SimulatorServer.SimulatorType.V1000:
                                        central = new LANControllerCentral(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, simulatorType.ToString());
                                        break;
                                    // An unmatched type leaves central null, so the getter returns
                                    // null.
                                    default:
                                        break;
                                }
                            }

                        }

                        else
                        {
                            // An existing central keeps its type; only name, IP and port are
                            // refreshed from the form.
                            SetProp();
                        }
                        return central;
                    }
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                // Also reached when the IP check fails; in that case no "Set all fields" message
                // is shown.
                return null;
            }
            set
            {
                central = value;
                DataContext = value;
                nTextBoxName.Value = central.Name;
                nTextBoxIP.Value = central.IP;
                nUpDownPort.Value = central.Port;
                // Detaching the handler first stops SelectedValue from replacing the loaded name
                // and port with the type's defaults.
                nComboBoxCentType.SelectionChanged -= comboBoxCentType_SelectionChanged;
                nComboBoxCentType.SelectedValue = central.simulatorType;
                // Locking the combo matches the getter, which only reads the type when creating a
                // new central.
                nComboBoxCentType.IsEnabled = false;

            }
        }

        #endregion


        #region INewDevice members

        public List<AppObject> NewDevices
        {
            get
            {
                var list = new List<AppObject>();
                if (Central != null)
                {
                    list.Add(Central);
                }
                return list;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Wypelnienie ComboBox
        /// </summary>
        private void FillCentralTypeCombo()
        {
            // Names are added in declaration order, so index 0 is the first declared simulator
            // type.
            nComboBoxCentType.Items.Clear();
            foreach (string r in Enum.GetNames(typeof(SimulatorServer.SimulatorType)))
            {
                nComboBoxCentType.Items.Add(r);
            }
        }

        private List<AppObject> GetDeafultChildren()
        {
            return new List<AppObject>();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Ustawienie danych dla ISetProp
        /// </summary>
        public void SetProp()
        {
            central.Name = nTextBoxName.Value;
            central.IP = nTextBoxIP.Value;
            central.Port = (int)nUpDownPort.Value;
        }

        private void comboBoxCentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string deviceName = "";
            // A non-string item gives null here, which skips every update below.
            string sim = e.AddedItems[0] as string;
            if (!string.IsNullOrWhiteSpace(sim))
            {
                // The ports run 52000 to 52004 in the order KD, CCTV, SSWIN, PPOZ, V1000; for
                // example, choosing SSWIN sets port 52002 and the name "Central SSWIN" in the
                // current translation.
                switch (sim)
                {
                    case "KD":
                        deviceName = $"{Translation.dictionary.Instance["Server"]} KD";
                        nUpDownPort.Value = 52000;
                        break;
                    case "CCTV":
                        deviceName = $"{Translation.dictionary.Instance["Server"]} CCTV";
                        nUpDownPort.Value = 52001;
                        break;
                    case "SSWIN":
                        deviceName = $"{Translation.dictionary.Instance["Central"]} SSWIN";
                        nUpDownPort.Value = 52002;
                        break;
                    case "PPOZ":
                        deviceName = $"{Translation.dictionary.Instance["Central"]} PPOZ";
                        nUpDownPort.Value = 52003;
                        break;
                    case "V1000":
                        deviceName = $"{Translation.dictionary.Instance["Module"]} V1000";
                        nUpDownPort.Value = 52004;
                        break;
                }
                // For a name outside the switch, deviceName stays empty and the name field is
                // cleared, while the port keeps its previous value.
                nTextBoxName.Value = deviceName;
            }

        }
        #endregion


        #region Public Properties

        /// <summary>
        /// Czy wszystkie pola ustawione
        /// </summary>
        public bool FieldsAreSet
        {
            get
            {
                // The port is checked through its text form, and the IP is only checked for being
                // non-blank here.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value) && !string.IsNullOrWhiteSpace(nTextBoxIP.Value) && !string.IsNullOrWhiteSpace(nUpDownPort.Value.ToString());

            }
        }
        #endregion
    }
}
