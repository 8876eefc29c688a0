/*
 * Edits the connection settings of an MPDU central (name, IP, port, login, password, HTTPS) and,
 * for a new central, produces it together with a fixed set of child devices. The private Central
 * property is the hub. Its setter loads an existing MPDUSocket into the fields. Its getter checks
 * that the fields are filled and the IP is valid, then either builds a new MPDUSocket or writes
 * the fields back through SetProp. NewDevices reads Central and, when it is not null, appends
 * default sockets, inputs and sensors, each parented to the central's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using CustomControls;

using Calsavex.NIS.Common;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for MPDUSocketPropControl.xaml
    /// </summary>
    public partial class MPDUSocketPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// Setting unique defaults form Central Control
        private Calsavex.NIS.Common.MPDUSocket _central;

        #region Constructors
        //Constructor for creating new element from inside Config. It is string with global things that have address (Central, Control...)
        public MPDUSocketPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownPort.Title = Translation.dictionary.Instance["Port"];
            nPassword.Title = Translation.dictionary.Instance["Password"];
            nLogin.Title = Translation.dictionary.Instance["Login"];
            checkBoxHttps.Content = Translation.dictionary.Instance["Https connection"];
            checkBoxHttps.IsChecked = false;

            setBinding(nTextBoxName);
        }


        //Constructor for creating MPDUSocketPropControl based on Central
        public MPDUSocketPropControl(Calsavex.NIS.Common.MPDUSocket central)
            : this()
        {
            // The setter fills every field from the given central, so the HTTPS check below acts
            // on the loaded values.
            Central = central;
            checkBoxHttps.Visibility = Visibility.Visible;
            // For an HTTPS central the shown port is replaced with 443, whatever Port the object
            // held.
            if (central.IsHttps == 1)
            {
                nUpDownPort.Value = 443;
            }
        }

        //Constructor for modifying Central and its connected Sockets
        public MPDUSocketPropControl(Calsavex.NIS.Common.MPDUSocket central, List<AppObject> appObjects)
            : this(central)
        {
            // Name validation gets the edited central's Id together with the existing objects.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(central.Id, appObjects);
        }

        //Constructor for creating Central and its connected Sockets
        public MPDUSocketPropControl(List<AppObject> appObjects)
            : this()
        {
            // No central exists yet, so -1 is passed instead of an Id.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
        }


        #endregion

        public bool AllSet
        {
            get
            {
                    // True only when IP, name, port text, login and password are all non-blank;
                    // the IP format itself is checked later in Central's getter.
                    if (!String.IsNullOrWhiteSpace(nTextBoxIP.Value) && !String.IsNullOrWhiteSpace(nTextBoxName.Value))
                        if (!String.IsNullOrWhiteSpace(nUpDownPort.Value.ToString()) && !String.IsNullOrWhiteSpace(nLogin.Value))
                            if (!String.IsNullOrWhiteSpace(nPassword.Value))
                            {
                                return true;
                            }
                return false;
            }
        }

        public void SetProp()
        {
            _central.Name = nTextBoxName.Value;
            _central.IP = nTextBoxIP.Value;
            _central.Port = (int)nUpDownPort.Value;
            _central.Login = nLogin.Value;
            _central.DecryptedPassword = nPassword.Value;
            // IsHttps is stored as an int: 1 when the box is checked, and 0 otherwise, including
            // an unset box.
            _central.IsHttps = checkBoxHttps.IsChecked == true ? 1 : 0;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> temp = new List<AppObject>();

                // Central returns null when a field is blank or the IP fails validation, and then
                // an empty list is returned rather than null.
                if (Central != null)
                {
                    temp.Add(Central);
                    temp.AddRange(GetDeafultInputsAndOutputs());
                }

                return temp;
            }

        }

        private MPDUSocket Central
        {
            get
            {
                if (AllSet)
                {
                    // An invalid IP returns null with no message, unlike blank fields.
                    if (!validateAddressIP(nTextBoxIP.Value))
                        return null;

                    // The object is built only once; later reads reuse it and copy the current
                    // field values into it through SetProp.
                    if (_central == null)
                    {
                        _central = new MPDUSocket(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, nLogin.Value, nPassword.Value);
                        if (checkBoxHttps.IsChecked == true)
                        {
                            _central.IsHttps = 1;
                            // The port field now shows 443 while the object keeps the typed port;
                            // the next read of Central copies 443 in through SetProp.
                            nUpDownPort.Value = 443;
                        }
                    }
                    else SetProp();

                    return _central;
                }
                else MessageWindow.Show(Translation.dictionary.Instance["Set all fields"]); return null;
            }
            set
            {
                // The central also becomes the DataContext, so bindings in the markup see the same
                // object.
                this.DataContext = value;
                _central = value;

                nTextBoxName.Value = _central.Name;
                nTextBoxIP.Value = _central.IP;
                nUpDownPort.Value = _central.Port;
                nLogin.Value = _central.Login;
                nPassword.Value = _central.DecryptedPassword;
                checkBoxHttps.IsChecked = _central.IsHttps == 1;
            }
        }

        private List<AppObject> GetDeafultInputsAndOutputs()
        {
            var list = new List<AppObject>();

            // The child layout is fixed: 7 sockets numbered 1 to 7, then 2 digital inputs numbered
            // 1 to 2, each with a new Id from Kernel and a translated name followed by its number.
            for (int j = 0; j < 7; ++j)
            {
                list.Add(new SocketMpdu
                {
                    ParentId = Central.Id,
                    Nb = j + 1,
                    Name = Translation.dictionary.Instance["Socket"] + " " + (j + 1).ToString(),
                    Id = Kernel.GetNewId()
                });
            }

            for (int j = 0; j < 2; ++j)
            {
                list.Add(new MPDUSocketInput
                {
                    ParentId = Central.Id,
                    Nb = j + 1,
                    Name = Translation.dictionary.Instance["DigitalInput"] + " " + (j + 1).ToString(),
                    Id = Kernel.GetNewId()
                });
            }

            // Eight temperature sensors are numbered 1 to 8, with thresholds rising from Min 20
            // through Low 25 and High 30 to Max 35.
            for (int j = 0; j < 8; ++j) // Temperature Sensor
            {
                list.Add(new TemperatureSensorMpdu(1)
                {
                    ParentId = Central.Id,
                    Nb = j + 1,
                    Name = Translation.dictionary.Instance["Temperature sensor"] + " " + (j + 1).ToString(),
                    Id = Kernel.GetNewId(),
                    Min = 20,
                    Low = 25,
                    High = 30,
                    Max = 35,
                    Unit = "°C"
                });
            }

            // The three I2C sensors continue the numbering at 9, 10 and 11, after the eight
            // temperature sensors, each with its own thresholds and unit.
            list.Add(new TemperatureI2CMpdu(1)
            {
                ParentId = Central.Id,
                Nb = 9,
                Name = Translation.dictionary.Instance["Temperature sensor"] + " (I2C)",
                Id = Kernel.GetNewId(),
                Min = 20,
                Low = 25,
                High = 30,
                Max = 35,
                Unit = "°C"
            });

            list.Add(new TemperatureI2CMpdu(1)
            {
                ParentId = Central.Id,
                Nb = 10,
                Name = Translation.dictionary.Instance["Humidity sensor"] + " (I2C)",
                Id = Kernel.GetNewId(),
                Min = 15,
                Low = 50,
                High = 70,
                Max = 100,
                Unit = "%"
            });

            list.Add(new TemperatureI2CMpdu(1)
            {
                ParentId = Central.Id,
                Nb = 11,
                Name = Translation.dictionary.Instance["Dew-Point sensor"] + " (I2C)",
                Id = Kernel.GetNewId(),
                Min = 5,
                Low = 15,
                High = 20,
                Max = 30,
                Unit = "D"
            });


            // The list holds 7 + 2 + 8 + 3 = 20 devices, and NewDevices puts the central ahead of
            // them.
            return list;
        }
    }
}
