/*
 * Creates a new LanControllerV4 or edits an existing one. The private Central getter does the
 * central work: it checks AllSet and the IP, then either builds a controller from the fields the
 * first time or copies the fields onto the existing one through SetProp. If a check fails it
 * returns null. NewDevices calls it and, when the defaults checkbox is ticked, appends a fixed set
 * of child inputs, outputs and sensors parented to that controller. The edit constructors load an
 * existing controller, hide the defaults checkbox and show the frequency and HTTPS controls. The
 * list-taking constructors add name validation against the other objects.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common;
using Translation;
using Calsavex.NIS.Client.CustomValidation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for LanControllerV4PropControl.xaml
    /// </summary>
    public partial class LanControllerV4PropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Null until the Central setter runs or the Central getter first succeeds; after that,
        /// every getter call reuses and updates this same object.
        /// </summary>
        LanControllerV4 _central;
    

        public LanControllerV4PropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = dictionary.Instance["Name"];
            nTextBoxIP.Title = dictionary.Instance["IP"];
            nUpDownPort.Title = dictionary.Instance["Port"];
            nPassword.Title = dictionary.Instance["Password"];
            nLogin.Title = dictionary.Instance["Login"];
            nFrequency.Title = dictionary.Instance["Frequency"] + " [Hz]";
            checkBoxAddDefault.Content = dictionary.Instance["Add default inputs and outputs"];
            // Collapsing the checkbox in the edit constructor leaves this value true, so
            // NewDevices still reads it as ticked.
            checkBoxAddDefault.IsChecked = true;
            checkBoxHttps.Content = dictionary.Instance["Https connection"];
            checkBoxHttps.IsChecked = false;
            setBinding(nTextBoxName);
        }

        public LanControllerV4PropControl(LanControllerV4 central) : this()
        {
            Central = central;
            checkBoxAddDefault.Visibility = System.Windows.Visibility.Collapsed;
            nFrequency.Visibility = System.Windows.Visibility.Visible;
            seperatorFrequency.Visibility = System.Windows.Visibility.Visible;
            checkBoxHttps.Visibility = System.Windows.Visibility.Visible;
            // This runs after the Central setter has loaded the stored Port, so an HTTPS
            // controller always shows 443 in the form, whatever port it holds.
            if (central.IsHttps == 1) nUpDownPort.Value = 443;
        }

        public LanControllerV4PropControl(LanControllerV4 central, List<AppObject> appObjects) : this(central)
        {
            // Passes the controller's own Id so that the validation can tell this object apart
            // from the others in appObjects.
            nTextBoxName.validation = new AppObjectNameValidation(central.Id, appObjects);
        }

        public LanControllerV4PropControl(List<AppObject> appObjects) : this()
        {
            // Passes -1 rather than an Id, because no controller exists yet in create mode.
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public bool AllSet
        {
            get
            {
                // Name, IP, port, login and password must all be non-blank. Frequency and the
                // HTTPS box are not checked.
                if (!String.IsNullOrWhiteSpace(nTextBoxIP.Value) && !string.IsNullOrWhiteSpace(nTextBoxName.Value))
                {
                    if (!string.IsNullOrWhiteSpace(nUpDownPort.Value.ToString()) && !string.IsNullOrWhiteSpace(nLogin.Value))
                    {
                        if (!string.IsNullOrWhiteSpace(nPassword.Value))
                        {
                            return true;
                        }
                    }

                }

                return false;
            }
        }

        /// <summary>
        /// Requires _central to be set already. Frequency is not copied here, and the password
        /// field is written to DecryptedPassword.
        /// </summary>
        public void SetProp()
        {
            _central.Name = nTextBoxName.Value;
            _central.IP = nTextBoxIP.Value;
            _central.Port = (int)nUpDownPort.Value;
            _central.Login = nLogin.Value;
            _central.DecryptedPassword = nPassword.Value;
            _central.IsHttps = checkBoxHttps.IsChecked == true ? 1 : 0;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> newDevices = new List<AppObject>();
                // Central may show a message and return null; the caller then gets an empty list
                // rather than null.
                if (Central != null)
                {

                    newDevices.Add(Central);

                    if (checkBoxAddDefault.IsChecked.Value)
                    {
                        newDevices.AddRange(GetDeafultInputsAndOutputs());
                    }
                }
                return newDevices;
            }
        }

        #region functions

        private LanControllerV4 Central
        {
            get
            {
                if (AllSet)
                {
                    // An invalid IP returns null without this getter showing any message.
                    if(!validateAddressIP(nTextBoxIP.Value))
                    {
                        return null;
                    }

                    if (_central == null)
                    {
                        _central = new LanControllerV4(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, nLogin.Value, nPassword.Value);
                        // HTTPS is applied here when the controller is created; later SetProp
                        // copies it from the checkbox.
                        if (checkBoxHttps.IsChecked==true)
                        {
                            _central.IsHttps = 1;
                            // The controller was already built with the typed port. If 80 was
                            // typed with HTTPS ticked, the object holds Port 80 and IsHttps 1
                            // while the form shows 443. The next read of Central goes through
                            // SetProp and stores 443.
                            nUpDownPort.Value = 443;
                        }
                    }
                    else
                    {
                        // Every read of Central on an existing controller re-copies all fields, so
                        // each read writes the current form values.
                        SetProp();
                    }

                    return _central;
                }
                else
                {
                    MessageWindow.Show(dictionary.Instance["Set all fields"], System.Windows.MessageBoxButton.OK);
                    return null;
                }
            }
            set
            {
                // The data context is switched before the fields are filled, so bindings see the
                // new object.
                DataContext = value;
                _central = value;
                nTextBoxName.Value = _central.Name;
                nTextBoxIP.Value = _central.IP;
                nUpDownPort.Value = _central.Port;
                nLogin.Value = _central.Login;
                nPassword.Value = _central.DecryptedPassword;
                checkBoxHttps.IsChecked = _central.IsHttps == 1;
            }
        }

        /// <summary>
        /// Builds 29 children: 6 outputs, 3 PWM outputs, 4 digital inputs, 8 one-wire sensors, 3
        /// analog inputs and 5 I2C sensors. Each object reads Central again, which re-runs the
        /// field checks and SetProp, and each takes a fresh id from Kernel.GetNewId.
        /// </summary>
        private List<AppObject> GetDeafultInputsAndOutputs()
        {
            List<AppObject> newDevices = new List<AppObject>();
            // Outputs, PWM outputs and digital inputs each number from 1, so their Nb values
            // overlap across types.
            for (int i = 0; i < 6; i++)
            {
                newDevices.Add(new LanControllerV4Output()
                {
                    ParentId = Central.Id,
                    Nb = i + 1,
                    Name = dictionary.Instance["Output"] + " " + (i + 1).ToString(),
                    Id = Kernel.GetNewId()
                });
            }
            for (int i = 0; i < 3; i++)
            {
                newDevices.Add(new LanControllerV4PWMOutput()
                {
                    ParentId = Central.Id,
                    Nb = i + 1,
                    Name = dictionary.Instance["PWMOutput"] + " " + (i + 1).ToString(),
                    Id = Kernel.GetNewId()
                });
            }
            for (int i = 0; i < 4; i++)
            {
                newDevices.Add(new LanControllerV4InputDigital()
                {
                    ParentId = Central.Id,
                    Nb = i + 1,
                    Name = dictionary.Instance["DigitalInput"] + " " + (i + 1).ToString(),
                    Id = Kernel.GetNewId(),

                });
            }
            // One-wire sensors take Nb 1–8. The analog inputs and I2C sensors below continue that
            // range from 9 to 16.
            for (int i = 0; i < 8; i++)
            {
                newDevices.Add(new LanControllerV4DsSensor(1)
                {
                    ParentId = Central.Id,
                    Nb = i + 1,
                    Name = dictionary.Instance["Temperature sensor One Wire"] + " " + (i + 1).ToString(),
                    Id = Kernel.GetNewId(),
                    Min = 20,
                    Low = 25,
                    High = 30,
                    Max = 35,
                    Unit = "°C"
                });
            }
            // This separate counter restarts the visible name at 1 while Nb continues. For
            // example, i = 8 gives Nb 9 with the name suffix 1.
            int itt = 0;
            for (int i = 8; i < 11; i++)
            {
                newDevices.Add(new LanControllerV4AnalogInput(1)
                {
                    ParentId = Central.Id,
                    Nb = i + 1,
                    Name = dictionary.Instance["AnalogInput"] + " " + (itt + 1).ToString(),
                    Id = Kernel.GetNewId(),
                    Min = 15,
                    Low = 20,
                    High=25,
                    Max=35
                });
                itt++;
            }
            // The I2C sensors have fixed Nb values from 12 to 16. Each has thresholds in the order
            // Min < Low < High < Max, for example 20/25/30/35.
            newDevices.Add(new LanControllerV4I2CSensor(1)
            {
                ParentId = Central.Id,
                Nb = 12,
                Name = dictionary.Instance["Temperature sensor"] + " (I2C)",
                Id = Kernel.GetNewId(),
                Min = 20,
                Low = 25,
                High = 30,
                Max = 35,
                Unit = "°C"
            });
            newDevices.Add(new LanControllerV4I2CSensor(1)
            {
                ParentId = Central.Id,
                Nb = 13,
                Name = dictionary.Instance["Humidity sensor"] + " (I2C)",
                Id = Kernel.GetNewId(),
                Min = 15,
                Low = 35,
                High = 50,
                Max=75,
                Unit = "%"
            });
            newDevices.Add(new LanControllerV4I2CSensor(1)
            {
                ParentId = Central.Id,
                Nb = 14,
                Name = dictionary.Instance["Air pressure sensor"] + " (I2C)",
                Id = Kernel.GetNewId(),
                Min = 20,
                Low = 25,
                High = 30,
                Max = 35,
                Unit = "hPa"
            });
            // No Unit is set for this sensor, unlike the other I2C sensors.
            newDevices.Add(new LanControllerV4I2CSensor(1)
            {
                ParentId = Central.Id,
                Nb = 15,
                Name = dictionary.Instance["Air quality sensor"] + " (I2C)",
                Id = Kernel.GetNewId(),
                Min = 20,
                Low = 25,
                High = 30,
                Max = 35,
            });
            newDevices.Add(new LanControllerV4I2CSensor(1)
            {
                ParentId = Central.Id,
                Nb = 16,
                Name = dictionary.Instance["Dew-Point sensor"] + " (I2C)",
                Id = Kernel.GetNewId(),
                Min = 20,
                Low = 25,
                High = 30,
                Max = 35,
                Unit = "D"
            });
            return newDevices;
        }
        #endregion
    }


}
