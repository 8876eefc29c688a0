/*
 * Edits the settings of a LAN controller in a WPF form and turns them into a new or updated
 * LANController. The constructors choose between new-device mode and edit mode. The private
 * Central getter is where form values are checked and copied into the cached _central, either by
 * constructing it or by calling SetProp. NewDevices reads Central and, when the checkbox is
 * ticked, appends a fixed set of child inputs and outputs that point to the controller through
 * ParentId.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.CustomValidation;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для LANControllerPropControl.xaml
    /// </summary>
    public partial class LANControllerPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        #region private data
        /// <summary>
        /// Set by the Central setter in edit mode; otherwise created on the first successful read
        /// of Central and reused afterwards.
        /// </summary>
        private LANController _central;
        #endregion

        public LANControllerPropControl()
        {
            InitializeComponent();
            // Captions come from the translation dictionary, so they follow the UI language; the
            // frequency caption gets a fixed Hz suffix.
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownPort.Title = Translation.dictionary.Instance["Port"];
            nPassword.Title = Translation.dictionary.Instance["Password"];
            nLogin.Title = Translation.dictionary.Instance["Login"];
            nFrequency.Title = Translation.dictionary.Instance["Frequency"] + " [Hz]";
            checkBoxAddDefault.Content = Translation.dictionary.Instance["Add default inputs and outputs"];
            checkBoxAddDefault.IsChecked = true;

            setBinding(nTextBoxName);
        }

        public LANControllerPropControl(LANController central) : this()
        {
            // Assigning Central fills every field and sets the DataContext, so later reads of
            // Central update this same instance instead of creating a new one.
            this.Central = central;

            this.checkBoxAddDefault.Visibility = System.Windows.Visibility.Hidden;
            this.nFrequency.Visibility = System.Windows.Visibility.Visible;
            this.seperatorFrequency.Visibility = System.Windows.Visibility.Visible;
        }

        public LANControllerPropControl(LANController central, List<AppObject> appObjects) : this(central)
        {
            // Runs after this(central), so the name validator is attached to fields that are
            // already filled; it gets the controller's own Id, whereas the new-device constructor
            // passes -1.
            nTextBoxName.validation = new AppObjectNameValidation(central.Id, appObjects);
        }

        public LANControllerPropControl(List<AppObject> appObjects) : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        #region public properties

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> res = new List<AppObject>();  
                // Each read of Central repeats the checks and, once _central exists, calls
                // SetProp; null means a missing field or an invalid IP, and the list then stays
                // empty.
                if (this.Central != null)
                {
                    res.Add(this.Central);
                    // With the box ticked the list holds the controller plus 27 children (4
                    // digital inputs, 13 analog inputs, 6 outputs and 4 PWM outputs), 28 objects
                    // in all.
                    if (checkBoxAddDefault.IsChecked.Value)
                        res.AddRange(this.GetDeafultInputsAndOutputs());
                }
                return res;
            }
        }

        public bool AllSet
        {
            get
            {
                // All five fields must be non-blank; the port is checked through its string form.
                if (!string.IsNullOrWhiteSpace(nTextBoxIP.Value) && !string.IsNullOrWhiteSpace(nTextBoxName.Value) && !string.IsNullOrWhiteSpace(nUpDownPort.Value.ToString()) && !string.IsNullOrWhiteSpace(nLogin.Value) && !string.IsNullOrWhiteSpace(nPassword.Value))
                    return true;
                else
                    return false;
            }
        }

        private LANController Central
        {
            get
            {
                // A missing field shows a translated message and yields null, while a failed IP
                // check returns null directly.
                if (this.AllSet)
                {
                    //проверка валидности "говорящего" IP-адреса
                    if (!validateAddressIP(nTextBoxIP.Value))
                        return null;

                    // The first successful read builds the controller from the form; later reads
                    // copy the current values into the same object.
                    if (_central == null)
                        _central = new LANController(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, nLogin.Value, nPassword.Value);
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
                // The setter uses value at once, so it needs a non-null controller; the password
                // box receives the decrypted password.
                nTextBoxName.Value = _central.Name;
                nTextBoxIP.Value = _central.IP;
                nUpDownPort.Value = _central.Port;
                nLogin.Value = _central.Login;
                nPassword.Value = _central.DecryptedPassword;
            }
        }
        #endregion

        /// <summary>
        /// Children are numbered from 1 within each kind, and each gets a fresh Kernel.GetNewId and
        /// a ParentId read from Central, so every such read reapplies the form values. Inputs 6 to
        /// 11 share one 20–35 °C profile through the loop, and input 12 repeats that profile
        /// explicitly.
        /// </summary>
        private List<AppObject> GetDeafultInputsAndOutputs()
        {
            List<AppObject> res = new List<AppObject>();
            //Дискретные входы
            for (int i = 0; i < 4; i++)
                res.Add(new LANControllerInput() { ParentId = Central.Id, Nb = i + 1, Name = Translation.dictionary.Instance["DigitalInput"] + " " + (i + 1), Id = Kernel.GetNewId() });
            //Аналоговые входы
            res.Add(new LANControllerAnalogInput(0.01) { ParentId = Central.Id, Nb = 1, Name = Translation.dictionary.Instance["AnalogInput"] + " " + 1, Id = Kernel.GetNewId(), Min = 0.5, Low = 1.2, High = 2.4, Max = 3.6, Unit = "V" });
            res.Add(new LANControllerAnalogInput(0.01) { ParentId = Central.Id, Nb = 2, Name = Translation.dictionary.Instance["AnalogInput"] + " " + 2, Id = Kernel.GetNewId(), Min = 1, Low = 12, High = 24, Max = 36, Unit = "V" });
            res.Add(new LANControllerAnalogInput(0.1) { ParentId = Central.Id, Nb = 3, Name = Translation.dictionary.Instance["AnalogInput"] + " " + 3, Id = Kernel.GetNewId(), Min = 30, Low = 60, High = 90, Max = 120, Unit = "°C" });
            res.Add(new LANControllerAnalogInput(0.01) { ParentId = Central.Id, Nb = 4, Name = Translation.dictionary.Instance["AnalogInput"] + " " + 4, Id = Kernel.GetNewId(), Min = 1, Low = 5, High = 10, Max = 15, Unit = "A" });
            res.Add(new LANControllerAnalogInput(0.1) { ParentId = Central.Id, Nb = 5, Name = Translation.dictionary.Instance["AnalogInput"] + " " + 5, Id = Kernel.GetNewId(), Min = 1, Low = 12, High = 24, Max = 36, Unit = "V" });
            for (int i = 6; i < 12; i++)
                res.Add(new LANControllerAnalogInput(0.1) { ParentId = Central.Id, Nb = i, Name = Translation.dictionary.Instance["AnalogInput"] + " " + i, Id = Kernel.GetNewId(), Min = 20, Low = 25, High = 30, Max = 35, Unit = "°C" });
            res.Add(new LANControllerAnalogInput(0.1) { ParentId = Central.Id, Nb = 12, Name = Translation.dictionary.Instance["AnalogInput"] + " " + 12, Id = Kernel.GetNewId(), Min = 20, Low = 25, High = 30, Max = 35, Unit = "°C" });
            res.Add(new LANControllerAnalogInput(0.1) { ParentId = Central.Id, Nb = 13, Name = Translation.dictionary.Instance["AnalogInput"] + " " + 13, Id = Kernel.GetNewId(), Min = 60, Low = 70, High = 80, Max = 90, Unit = "%" });
            //Дискретные выходы
            for (int i = 0; i < 6; i++)
                res.Add(new LANControllerOutput() { ParentId = Central.Id, Nb = i + 1, Name = Translation.dictionary.Instance["Output"] + " " + (i + 1), Id = Kernel.GetNewId() });
            //ШИМ выходы
            for (int i = 0; i < 4; i++)
                res.Add(new LANControllerPWMOutput() { ParentId = Central.Id, Nb = i+1, Name = Translation.dictionary.Instance["PWMOutput"] + " " + (i + 1), Id = Kernel.GetNewId() });
            return res;
        }

        #region ISetProp

        /// <summary>
        /// Copies the form values into _central without checks and needs _central to be non-null;
        /// the Central getter calls it only after its checks pass.
        /// </summary>
        public void SetProp()
        {
            _central.Name = nTextBoxName.Value;
            _central.IP = nTextBoxIP.Value;
            _central.Port = (int)nUpDownPort.Value;
            _central.Login = nLogin.Value;
            _central.DecryptedPassword = nPassword.Value;
        }
        #endregion
    }
}
