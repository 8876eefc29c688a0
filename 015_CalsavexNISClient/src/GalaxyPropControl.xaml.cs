/*
 * Edits the settings of one Galaxy central, either a new one or an existing one passed in. The
 * constructors fill the combo boxes and set defaults, and the Central setter copies an existing
 * object's values into the fields. Reading Central builds a new Galaxy on first use; once one is
 * held, it copies the fields back through SetProp instead. NewDevices reads Central to return the
 * central and the groups made for it. Handlers for module and model selection show or hide the
 * options that apply, and the user mask is a list edited in a separate dialog.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;


namespace Calsavex.NIS.Client
{
    public partial class GalaxyPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Object being edited. It is null until the Central setter or the first successful read of
        /// Central fills it, and it decides whether that read creates a central or updates one.
        /// </summary>
        private Galaxy _central;
        /// <summary>
        /// User numbers chosen in the mask dialog. It starts from the tool's default mask, is
        /// replaced by the central's list when one is loaded, and is written back by SetProp.
        /// </summary>
        private List<int> UserMask = new List<int>();

        public GalaxyPropControl(Galaxy central, List<AppObject> list)
            : this()
        {
            // Goes through the Central setter, which fills every field from the existing central
            // after the parameterless constructor has set the defaults.
            Central = central;


            // Name validation gets the central's own Id here, while the constructor for a new
            // central passes -1 with the object list.
            nTextBoxName.validation = new AppObjectNameValidation(central.Id, list);

            // The model cannot be changed for an existing central, so the value selected by the
            // setter stays in place.
            nComboBoxModel.IsEnabled = false;
        }

        public GalaxyPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nPassword.Title = Translation.dictionary.Instance["Password"];

            nTextBoxIP.Title = Translation.dictionary.Instance["device_ip_address"];
            nUpDownPortNumber.ToolTip = new ToolTip() {Content = Translation.dictionary.Instance["should_be_unique_for_all_centrals"]};
            nUpDownPortNumber.Value = 10002;
            nUpDownPortNumber.Title = Translation.dictionary.Instance["events_port"];


            nUpDownCom.Title = Translation.dictionary.Instance["COM"];
            nComboBoxBoundRate.Title = Translation.dictionary.Instance["Baud rate"];
            nComboBoxLogType.Title = Translation.dictionary.Instance["Galaxy communication log type"];
            nUpDownDataBits.Title = Translation.dictionary.Instance["Data bits"];
            nComboBoxStopBit.Title = Translation.dictionary.Instance["Stop bit"];
            nComboBoxParity.Title = Translation.dictionary.Instance["Parity"];

            btnUserSetting.Title = Translation.dictionary.Instance["User mask"];
            btnUserSetting.BtnContent = Translation.dictionary.Instance["Set"];

            nUpDownGalaxyResponse.Title = Translation.dictionary.Instance["GalaxyQueryInterval"];

            nUpDownAlarmThreshold.Title = Translation.dictionary.Instance["Alarm threshold"];


            // The lists must be filled before anything is selected in them, because the Central
            // setter later picks items by their text.
            FillBoundRateCombo();
            FillStopBitCombo();
            FillParityCombo();
            FillLogTypeCombo();

            nUpDownDataBits.Value = 8;
            nUpDownGalaxyResponse.Value = 30;
            nUpDownAlarmThreshold.Value = 3;

            // Default mask for a new central; the Central setter replaces it for an existing one.
            UserMask = GalaxyTool.GetDefaultMaskedValue();

            nComboBoxModule.Title = Translation.dictionary.Instance["Module"];
            FillGalaxyModuleType();

            nUpDownSequenceDelay.Value = 0;
            nUpDownSequenceDelay.Title = Translation.Texts.SequenceDelay;

            nComboBoxModel.Title = Translation.dictionary.Instance["Model"];
            FillGalaxyModelType();
            // Index 0 is the first model name, and the model handler shows the Sw3_8 box only for
            // this index.
            nComboBoxModel.SelectedIndex = 0;


            setBinding(nTextBoxName);


            checkBoxSw3_8.IsChecked = true;
        }

        /// <summary>
        /// Adds the module names in Enum.GetNames order, which follows the enum's values. A
        /// selected index can be cast back to GalaxyModuleType only while those values run 0, 1, 2
        /// without gaps.
        /// </summary>
        private void FillGalaxyModuleType()
        {
            foreach (var item in GalaxyModuleType.GetNames(typeof(GalaxyModuleType)))
            {
                nComboBoxModule.Items.Add(item as string);
            }
            nComboBoxModule.SelectedIndex = 0;
        }

        /// <summary>
        /// Same scheme as the module list: the selected index is cast straight to GalaxyModelType
        /// when a central is built or when the user dialog opens.
        /// </summary>
        private void FillGalaxyModelType()
        {
            foreach (var item in GalaxyModelType.GetNames(typeof(GalaxyModelType)))
            {
                nComboBoxModel.Items.Add(item as string);
            }
            nComboBoxModel.SelectedIndex = 0;
        }

        /// <summary>
        /// Items are the translated parity names, so reading and selecting go through the
        /// translated text rather than the index.
        /// </summary>
        private void FillParityCombo()
        {
            foreach (var item in Parity.GetNames(typeof(Parity)))
            {
                nComboBoxParity.Items.Add(Translation.dictionary.Instance[item as string]);
            }

            nComboBoxParity.SelectedIndex = 0;
        }

        private void FillStopBitCombo()
        {
            foreach (var item in StopBits.GetNames(typeof(StopBits)))
            {
                // StopBits.None is left out of the choices, and One is then selected by default.
                if (item != StopBits.None.ToString())
                    nComboBoxStopBit.Items.Add(Translation.dictionary.Instance[item as string]);
            }

            NComboBox.SelectItem(nComboBoxStopBit, Translation.dictionary.Instance[StopBits.One.ToString()]);
        }

        /// <summary>
        /// Baud rates are stored as text. SetProp parses the selected text, and the setter selects
        /// the central's rate by its string form; for example, 19200 selects the third item.
        /// </summary>
        private void FillBoundRateCombo()
        {
            nComboBoxBoundRate.Items.Add("38400");
            nComboBoxBoundRate.Items.Add("57600");
            nComboBoxBoundRate.Items.Add("19200");
            nComboBoxBoundRate.Items.Add("9600");

            nComboBoxBoundRate.SelectedIndex = 0;
        }

        /// <summary>
        /// The selected index is cast to GalaxyLogType, so the order standard, detailed, service
        /// must follow that enum's value order.
        /// </summary>
        private void FillLogTypeCombo()
        {
            nComboBoxLogType.Items.Add(Translation.dictionary.Instance["standard"]);
            nComboBoxLogType.Items.Add(Translation.dictionary.Instance["detailed"]);
            nComboBoxLogType.Items.Add(Translation.dictionary.Instance["service"]);

            nComboBoxLogType.SelectedIndex = 0;
        }



        /// <summary>
        /// Constructor for a new central. It preselects the given COM number and validates the name
        /// with Id -1 against the existing objects.
        /// </summary>
        public GalaxyPropControl(int firstFreeCom, List<AppObject> appObjects)
            : this()
        {
            nUpDownCom.Value = firstFreeCom;

            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        #region ISetProp Members

        /// <summary>
        /// Only the name is required, because every other field has a default.
        /// </summary>
        public bool AllSet
        {
            get
            {
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public Galaxy Central
        {
            get
            {
                if (AllSet)
                {
                    // With the second module entry selected, an IP that fails validateAddressIP
                    // makes this read return null, and no message is shown.
                    if (nComboBoxModule.SelectedIndex == 1 && !validateAddressIP(nTextBoxIP.Value)) return null;

                    // The first read for a new central builds the object from the fields. Later
                    // reads, and any read after the setter, update the same instance through
                    // SetProp, so repeated reads return one object.
                    if (_central == null)
                    {
                        _central = new Galaxy(nTextBoxName.Value, nPassword.Value, 9600, 1, 8, StopBits.None,
                            Parity.None,
                            (GalaxyModelType)nComboBoxModel.SelectedIndex,
                            (GalaxyModuleType)nComboBoxModule.SelectedIndex,
                            nTextBoxIP.Value, 10005, checkBoxSw3_8.IsChecked.Value,
                            (int)nUpDownGalaxyResponse.Value, (GalaxyLogType)nComboBoxLogType.SelectedIndex,
                            (short)nUpDownAlarmThreshold.Value, (short)nUpDownSequenceDelay.Value);
                    }
                    else
                        SetProp();

                    return _central;
                }

                // Reached only when the name is blank, and every read in that state shows the
                // message again.
                MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK);
                return null;
            }
            set
            {
                // DataContext points at the central for the XAML bindings, and the fields below
                // are then filled by hand.
                DataContext = value;

                _central = value;
                nTextBoxName.Value = _central.Name;
                nPassword.Value = _central.DecryptedPassword;
                nTextBoxIP.Value = _central.IpAddress;

                nUpDownPortNumber.Value = _central.PortNumber;
                nUpDownCom.Value = _central.ComNumber;
                // Takes the central's own list, so SetProp writes back that same list unless the
                // mask dialog has replaced it.
                UserMask = _central.UserMask;
                nComboBoxLogType.SelectedIndex = (int)_central.LogErrorType;

                NComboBox.SelectItem(nComboBoxBoundRate, _central.BaudRate.ToString());
                nUpDownDataBits.Value = _central.DataBits;
                nUpDownGalaxyResponse.Value = _central.GalaxyDelay;

                nUpDownAlarmThreshold.Value = _central.AlarmThreshold;
                nUpDownSequenceDelay.Value = _central.SequenceDelay;

                // Stop bit and parity are looked up by their translated names, which matches how
                // those combos were filled.
                NComboBox.SelectItem(nComboBoxStopBit, Translation.dictionary.Instance[_central.StopBit.ToString()]);
                NComboBox.SelectItem(nComboBoxParity, Translation.dictionary.Instance[_central.Parity.ToString()]);
                NComboBox.SelectItem(nComboBoxModule, _central.Modul.ToString());
                NComboBox.SelectItem(nComboBoxModel, _central.Model.ToString());

                checkBoxSw3_8.IsChecked = _central.Sw3_8IsOn;
                checkBoxSortByName.IsChecked = _central.sortByName;

            }
        }

        /// <summary>
        /// Copies every field into _central, so _central must already be set, as the Central getter
        /// ensures before calling this.
        /// </summary>
        public void SetProp()
        {
            _central.Name = nTextBoxName.Value;
            _central.DecryptedPassword = nPassword.Value;
            _central.IpAddress = nTextBoxIP.Value;

            _central.PortNumber = (int)nUpDownPortNumber.Value;
            _central.LogErrorType = (GalaxyLogType)nComboBoxLogType.SelectedIndex;
            _central.ComNumber = (int)nUpDownCom.Value;
            _central.AlarmThreshold = (short)nUpDownAlarmThreshold.Value;
            _central.SequenceDelay = (short)nUpDownSequenceDelay.Value;

            _central.BaudRate = System.Convert.ToInt32(nComboBoxBoundRate.SelectedValue as string);
            _central.GalaxyDelay = System.Convert.ToInt32(nUpDownGalaxyResponse.Value);
            _central.DataBits = (int)nUpDownDataBits.Value;
            // These enum values are read from the selected item, not from the index, because the
            // stop-bit list skips None.
            _central.StopBit = NComboBox.GetSelectedEnumVal<StopBits>(nComboBoxStopBit);
            _central.Parity = NComboBox.GetSelectedEnumVal<Parity>(nComboBoxParity);
            _central.UserMask = UserMask;
            _central.Modul = (GalaxyModuleType)nComboBoxModule.comboBox.SelectedIndex;
            _central.Sw3_8IsOn = checkBoxSw3_8.IsChecked.Value;
            _central.sortByName = checkBoxSortByName.IsChecked.Value;
        }

        /// <summary>
        /// Each use of Central below reruns the getter. The first use creates or updates the
        /// object, and later ones call SetProp again on the same instance. A blank name shows one
        /// message and gives an empty list.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> newDevices = new List<AppObject>();
                if (Central != null)
                {
                    newDevices.Add(Central);
                    // The central is listed before the groups made from it.
                    newDevices.AddRange(GalaxyConfiguration.createGroups(Central));
                }
                return newDevices;
            }
        }
        #endregion

        private void nComboBoxModule_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only string items are handled. The item text is parsed back into GalaxyModuleType,
            // which works because the list holds the enum names unchanged.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is string)
            {
                string aString = e.AddedItems[0] as string;

                GalaxyModuleType currentType = (GalaxyModuleType)System.Enum.Parse(typeof(GalaxyModuleType), aString);
                // Serial module: this shows the RS options, the log type and the query interval,
                // and clears the IP so no old address stays in the field.
                if (currentType == GalaxyModuleType.RsModule)
                {
                    stackEtmOption.Visibility = Visibility.Collapsed;
                    stackRSOption.Visibility = Visibility.Visible;

                    nComboBoxLogType.Visibility = Visibility.Visible;
                    nUpDownGalaxyResponse.Visibility = Visibility.Visible;
                    nTextBoxIP.Value = "";
                }
                else if (currentType == GalaxyModuleType.EthmModule)
                {
                    stackEtmOption.Visibility = Visibility.Visible;
                    stackRSOption.Visibility = Visibility.Collapsed;

                    nUpDownGalaxyResponse.Visibility = Visibility.Collapsed;
                    nUpDownGalaxyResponse.Visibility = Visibility.Visible;
                }
            }
        }

        private void btnUserSetting_Click(object sender, RoutedEventArgs e)
        {
            // The selected model sets how many normal users the dialog offers, with a cap of 50,
            // and the current mask is passed in as the starting selection.
            var infoSystem = GalaxyInfoSystemFactory.GetInfoSystem((GalaxyModelType)nComboBoxModel.SelectedIndex);
            var maxUserNb = 50;

            var userDlg = new SelectionNumberWindow(infoSystem.NormalUserCount, maxUserNb, UserMask);
            userDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var dr = userDlg.ShowDialog();

            // UserMask changes only when the dialog returns true; cancelling keeps the previous
            // list.
            if (dr.Value)
            {
                UserMask = userDlg.data.getSelectedItem();
            }
        }

        private void nComboBoxModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Sw3_8 option applies only to the first model. For any other model it is hidden
            // and unchecked, so SetProp stores false.
            checkBoxSw3_8.Visibility = nComboBoxModel.SelectedIndex == 0 ? Visibility.Visible : Visibility.Hidden;
            if (nComboBoxModel.SelectedIndex != 0)
                checkBoxSw3_8.IsChecked = false;
        }
    }
}
