/*
 * Edits the settings of a Moxa device and produces the Moxa object, plus input and output child
 * objects sized by the chosen model. The Central getter checks the name and IP, then either
 * creates the device or pushes the form values into it through SetProp, and NewDevices builds on
 * that getter. The module combo lists MoxaModelType values in enum order, and its selected index
 * is cast back to that enum.
 */
using System.Windows;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using Calsavex.NIS.Client.CustomValidation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для MoxaPropControl.xaml
    /// </summary>
    public partial class MoxaPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Stays null until Central is assigned in edit mode or is first read successfully.
        /// </summary>
        private Moxa _central = null;

        public MoxaPropControl(List<AppObject> appObjects) : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public MoxaPropControl(Moxa central, List<AppObject> list) : this()
        {
            this.Central = central;
            // Set after Central so the fields are already filled; the validator gets the device's
            // own Id, whereas the new-device constructor passes -1.
            nTextBoxName.validation = new AppObjectNameValidation(central.Id, list);
        }

        public MoxaPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownPort.Title = Translation.dictionary.Instance["Port"];
            nPassword.Title = Translation.dictionary.Instance["Password"];
            nComboBoxModule.Title = Translation.dictionary.Instance["Module"];
            foreach (var item in System.Enum.GetValues(typeof(MoxaModelType)))
            {
                // Items follow Enum.GetValues order, so casting SelectedIndex to MoxaModelType
                // holds only while the enum values match their positions.
                nComboBoxModule.comboBox.Items.Add(Tools.GetEnumDescription((System.Enum)item));
            }
            nComboBoxModule.SelectedIndex = 0;
            msg.Text = Translation.dictionary.Instance["Restart connection in case of configuration change."];

            setBinding(nTextBoxName);
        }

        #region public properties
        public bool AllSet
        {
            get
            {
                // Only the IP and the name are required here; the port, password and module are
                // not checked.
                if (!string.IsNullOrWhiteSpace(nTextBoxIP.Value) && !string.IsNullOrWhiteSpace(nTextBoxName.Value))
                    return true;
                else
                    return false;
            }
        }

        public Moxa Central
        {
            get
            {
                // A missing field shows a translated message and returns null; an invalid IP
                // returns null through the check alone.
                if (this.AllSet)
                {
                    //проверка валидности "говорящего" IP-адреса
                    if (!validateAddressIP(nTextBoxIP.Value))
                        return null;

                    if (_central == null)
                        _central = new Moxa(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, (MoxaModelType)nComboBoxModule.SelectedIndex);
                    else
                        SetProp();
                    return _central;
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"]);
                    return null;
                }
            }
            set
            {
                this.DataContext = value;
                _central = value;
                nTextBoxName.Value = _central.Name;
                nTextBoxIP.Value = _central.IP;
                nUpDownPort.Value = _central.Port;
                nPassword.Value = _central.DecryptedPassword;
                // An existing device keeps its model: the combo is set from it and then disabled,
                // so SetProp writes back the same model.
                nComboBoxModule.comboBox.SelectedIndex = (int)_central.model;
                nComboBoxModule.IsEnabled = false;
            }
        }
        #endregion


        #region ISetProp
        public void SetProp()
        {
            _central.Name = nTextBoxName.Value;
            _central.IP = nTextBoxIP.Value;
            _central.Port = (int)nUpDownPort.Value;
            _central.DecryptedPassword = nPassword.Value;
            _central.model = (MoxaModelType)nComboBoxModule.SelectedIndex;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> res = new List<AppObject>();
                if (this.Central != null)
                {
                    res.Add(this.Central);
                    // Channel counts come from MoxaInfo for the selected model, and children are
                    // numbered from 0, so a model with 8 inputs gives Input 0 to Input 7.
                    for (int i = 0; i < MoxaInfo.InputNumber((MoxaModelType)nComboBoxModule.SelectedIndex); i++)
                        res.Add(new MoxaInput() { ParentId = Central.Id, Nb = i, Name = Translation.dictionary.Instance["Input"] + " " + i, Id = Kernel.GetNewId() });
                    for (int i = 0; i < MoxaInfo.OutputNumber((MoxaModelType)nComboBoxModule.SelectedIndex); i++)
                        res.Add(new MoxaOutput() { ParentId = Central.Id, Nb = i, Name = Translation.dictionary.Instance["Output"] + " " + i, Id = Kernel.GetNewId() });
                }
                return res;
            }
        }
        #endregion
    }
}
