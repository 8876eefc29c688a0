/*
 * Provides the form for an IP power socket with name, IP, port, login and password. The Central
 * getter works as the gate. It requires all five fields to be non-blank and the IP to pass
 * validateAddressIP. It then either creates a new IPPowerSocket or copies the fields into the
 * existing one through SetProp. NewDevices returns that socket followed by ten default child
 * objects. The constructors that take appObjects attach a name validator: they pass the edited
 * socket's Id for an existing socket, or -1 for a new one.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.CustomValidation;
using CustomControls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Logika interakcji dla klasy IPPowerSocketPropControl.xaml
    /// </summary>
    public partial class IPPowerSocketPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        #region Variables

        /// <summary>
        /// Null until the Central setter loads an existing socket or the getter creates one.
        /// </summary>
        private IPPowerSocket _central;

        #endregion
        #region Constructors

        public IPPowerSocketPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownPort.Title = Translation.dictionary.Instance["Port"];
            nPassword.Title = Translation.dictionary.Instance["Password"];
            nLogin.Title = Translation.dictionary.Instance["Login"];
            setBinding(nTextBoxName);
        }

        public IPPowerSocketPropControl(IPPowerSocket central) : this()
        {
            Central = central;
        }

        public IPPowerSocketPropControl(IPPowerSocket central, List<AppObject> appObjects) : this(central)
        {
            nTextBoxName.validation = new AppObjectNameValidation(central.Id, appObjects);
        }
        public IPPowerSocketPropControl(List<AppObject> appObjects) : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(-1,appObjects);
        }

        public bool AllSet
        {
            get
            {
                // All five fields must be non-blank; the port is checked through its text form.
                return !string.IsNullOrWhiteSpace(nTextBoxIP.Value) && !string.IsNullOrWhiteSpace(nTextBoxName.Value) && !string.IsNullOrWhiteSpace(nUpDownPort.Value.ToString()) && !string.IsNullOrWhiteSpace(nLogin.Value) && !string.IsNullOrWhiteSpace(nPassword.Value);
            }
        }

        #region Public methods


        public void SetProp()
        {
            _central.Name = nTextBoxName.Value;
            _central.IP = nTextBoxIP.Value;
            _central.Port = (int)nUpDownPort.Value;
            _central.Login = nLogin.Value;
            // The form value goes into DecryptedPassword, the same property the setter reads back
            // into nPassword.
            _central.DecryptedPassword = nPassword.Value;
        }
        #endregion

        #region INewDevice members

        public List<AppObject> NewDevices
        {
            get
            {
                var list = new List<AppObject>();
                // Reading Central runs its checks and can show a message; a null result yields an
                // empty list.
                if (Central != null)
                {
                    list.Add(Central);
                    // The children come after the parent socket in the returned list.
                    list.AddRange(GetDeafultInputsAndOutputs());
                }
                return list;
            }
        }
        #endregion
        private IPPowerSocket Central
        {
            get
            {
                if (AllSet)
                {
                    // A failed IP check yields null without creating or updating the socket.
                    if (!validateAddressIP(nTextBoxIP.Value))
                    {
                        return null;
                    }
                    if (_central == null)
                    {

                        _central = new IPPowerSocket(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, nLogin.Value, nPassword.Value);

                    }

                    else
                    {
                        // An existing socket is updated in place, so the same instance is returned
                        // on each read.
                        SetProp();
                    }
                    return _central;

                }
                MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                return null;


            }
            set
            {
                // Loads an existing socket into both the DataContext and every form field.
                DataContext = value;
                _central = value;
                nTextBoxName.Value = _central.Name;
                nTextBoxIP.Value = _central.IP;
                nUpDownPort.Value = _central.Port;
                nLogin.Value = _central.Login;
                nPassword.Value = _central.DecryptedPassword;
            }
        }
        #endregion

        /// <summary>
        /// Each Central.Id read goes through the getter, so the checks and SetProp run again for
        /// every child created.
        /// </summary>
        private List<AppObject> GetDeafultInputsAndOutputs()
        {
            List<AppObject> deaultChildren = new List<AppObject>();

            // Creates six Socket children numbered 1 to 6, each named with the translated "Socket"
            // plus its number and given a fresh Id from Kernel.GetNewId.
            for (int i = 0; i < 6; i++)
            {
                deaultChildren.Add(new Socket() { ParentId = Central.Id, Nb = i + 1, Name = Translation.dictionary.Instance["Socket"] + " " + (i + 1).ToString(), Id = Kernel.GetNewId() });
            }
            for (int i = 0; i < 4; i++)
            {
                // Creates four temperature sensors numbered 1 to 4, with thresholds Min 20, Low
                // 25, High 30 and Max 35 in °C.
                deaultChildren.Add(new TemperatureSensor() { ParentId = Central.Id, Nb = i + 1, Name = Translation.dictionary.Instance["Temperature sensor"] + " " + (i + 1).ToString(), Id = Kernel.GetNewId(), Min = 20, Low = 25, High = 30, Max = 35, Unit = "°C" });
            }
            return deaultChildren;
        }
    }
}
