/*
 * Edits the settings of a Listec central, which connects either over IP or over serial RTU,
 * through bindable option lists, selected values and validation rules. The first constructor
 * registers the rules, fills the parity, stop-bit, baud-rate, type and connection lists, and
 * selects the first entry of each. The second constructor then loads an existing ListecCentral
 * into those properties. Changing the connection type resets the IP, port and slave address to
 * that mode's defaults, so loaded values must be assigned after it. AddLinesAndSensors, AddGroup,
 * GenerateIOR and GetNewAppObject all read or write MainObject, so CreateCentral or the editing
 * constructor must set it first.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Each option list holds pairs of a raw value and its display text, and each Selected property
    /// holds one of those pairs; the Fill methods rebuild the lists in place.
    /// </summary>
    internal class ListecCentralPropViewModel : BasePropControlViewModel
    {
        #region VISUAL
        /// <summary>
        /// Stop-bit choices filled by FillStopBit, which leaves out StopBits.None.
        /// </summary>
        public ObservableCollection<Tuple<StopBits, string>> StopBits
        {
            get
            {
                return stopBits;
            }
            set
            {
                SetProperty(ref stopBits, value);
            }
        }

        /// <summary>
        /// One entry per ListecModbusConnectionType value; picking one through SelectedConnection
        /// switches the editor between IP and RTU fields.
        /// </summary>
        public ObservableCollection<Tuple<ListecModbusConnectionType, string>> ConnectionTypes
        {
            get
            {
                return connectionTypes;
            }
            set
            {
                SetProperty(ref connectionTypes, value);
            }
        }
        public ObservableCollection<Tuple<ListecCentralType, string>> CentralTypes
        {
            get
            {
                return centralTypes;
            }
            set
            {
                SetProperty(ref centralTypes, value);
            }
        }
        /// <summary>
        /// Parity choices filled by FillParity, which leaves out Mark and Space.
        /// </summary>
        public ObservableCollection<Tuple<Parity, string>> Parities
        {
            get
            {
                return parities;
            }
            set
            {
                SetProperty(ref parities, value);
            }
        }

        /// <summary>
        /// Fixed list of eight rates from 1200 to 115200; display text is the number itself.
        /// </summary>
        public ObservableCollection<Tuple<int, string>> BaudRates
        {
            get
            {
                return baudRates;
            }
            set
            {
                SetProperty(ref baudRates, value);
            }
        }
        #endregion

        #region Api
        /// <summary>
        /// Builds up to two lines with their sensors under MainObject and returns them without
        /// adding them to AppObjects. MainObject must not be null because its Id becomes each
        /// line's parent. A count of zero or less skips that line entirely, so with both counts at
        /// zero the list is empty.
        /// </summary>
        public List<AppObject> AddLinesAndSensors()
        {
            List<AppObject> os = new List<AppObject>();
            ListecLine currentLine = null;

            if (LineASensors > 0)
            {
                currentLine = new ListecLine(Name + "-" + Translation.Texts.Line + " 1", 1, MainObject.Id);
                currentLine.Cable = Translation.Texts.Default;
                os.Add(currentLine);

                for (int i = 1; i <= LineASensors; i++)
                {
                    ListecSensor sen = new ListecSensor(currentLine.Name + "-" + Translation.Texts.Sensor + " " + i.ToString(), currentLine.Id, 1, i, currentLine.Nb);
                    // Address is the text form of the sensor's Nb, so it follows whatever number
                    // the sensor constructor stored.
                    sen.Address = sen.Nb.ToString();
                    os.Add(sen);
                }
            }
            if (LineBSensors > 0)
            {
                currentLine = new ListecLine(Name + "-" + Translation.Texts.Line + " 2", 2, MainObject.Id);
                currentLine.Cable = Translation.Texts.Default;
                os.Add(currentLine);

                for (int i = 1; i <= LineBSensors; i++)
                {
                    ListecSensor sen = new ListecSensor(currentLine.Name + "-" + Translation.Texts.Sensor + " " + i.ToString(), currentLine.Id, 2, i + 100, currentLine.Nb);
                    sen.Address = sen.Nb.ToString();
                    os.Add(sen);
                }
            }

            return os;
        }

        /// <summary>
        /// Creates MainObject only when none exists yet, as an IP central with both timeouts taken
        /// from RWTimeout; the other settings are copied onto it by GetNewAppObject. An existing
        /// MainObject is left untouched.
        /// </summary>
        internal void CreateCentral()
        {
            if (MainObject == null)
            {
                MainObject = new ListecCentral(Name, new ListecConnectionParams(ListecModbusConnectionType.IP)
                {
                    WriteTimeout = RWTimeout,
                    ReadTimeout = RWTimeout
                });
            }
        }

        /// <summary>
        /// Returns the group of type t already under MainObject if AppObjects holds one, otherwise
        /// a new one; either way the group is not added to AppObjects here. The name argument only
        /// names a newly created group and fills in DeviceElementInformation when that text is
        /// empty, so a reused group keeps its name.
        /// </summary>
        public ListecGroup AddGroup(string name, ListecElementType t)
        {
            ListecGroup gp = AppObjects.OfType<ListecGroup>().Where(x => x.ParentId == MainObject.Id && x.GroupType == t).FirstOrDefault();
            if (gp == null)
            {
                gp = new ListecGroup(name, MainObject.Id, t);
            }
            if (string.IsNullOrEmpty(gp.DeviceElementInformation))
            {
                gp.DeviceElementInformation = string.Format("{0} {1}", Translation.Texts.Group, name);
            }
            return gp;
        }
        /// <summary>
        /// Returns three groups and their members in order: 4 inputs, 16 main-board outputs and 16
        /// relays, for 39 objects in all. Members are numbered from 1 within each group and point
        /// at their group's Id, so MainObject must already exist for AddGroup.
        /// </summary>
        public List<AppObject> GenerateIOR()
        {
            List<AppObject> os = new List<AppObject>();
            ListecGroup inputs = AddGroup(Translation.dictionary.Instance["Inputs"], ListecElementType.ListecGroupInputs);

            os.Add(inputs);

            for (int i = 0; i < 4; i++)
            {
                os.Add(new ListecInput(Translation.dictionary.Instance["Input"] + " " + (i + 1).ToString(), i + 1, inputs.Id));
            }

            ListecGroup oups = AddGroup(Translation.dictionary.Instance["Outputs"], ListecElementType.ListecGroupOutputs);

            os.Add(oups);

            for (int i = 0; i < 16; i++)
            {
                os.Add(new ListecMainBoardOutput(Translation.dictionary.Instance["Output"] + " " + (i + 1).ToString(), i + 1, oups.Id));
            }

            ListecGroup relays = AddGroup(Translation.dictionary.Instance["Relays"], ListecElementType.ListecGroupRelays);
            os.Add(relays);

            for (int i = 0; i < 16; i++)
            {
                os.Add(new ListecRelay(Translation.dictionary.Instance["Relay"] + " " + (i + 1).ToString(), i + 1, relays.Id));
            }

            return os;
        }
        #endregion

        #region Reactive properties
        /// <summary>
        /// The Selected properties hold the pair currently chosen in each list; only the value part
        /// (Item1) is copied onto the central by GetNewAppObject.
        /// </summary>
        public Tuple<StopBits, string> SelectedStopBit
        {
            get
            {
                return selectedStopBit;
            }
            set
            {
                SetProperty(ref selectedStopBit, value);
            }
        }
        public Tuple<Parity, string> SelectedParity
        {
            get
            {
                return selectedParity;
            }
            set
            {
                SetProperty(ref selectedParity, value);
            }
        }

        public Tuple<int, string> SelectedBaudRate
        {
            get
            {
                return selectedBaudRate;
            }
            set
            {
                SetProperty(ref selectedBaudRate, value);
            }
        }
        public Tuple<ListecCentralType, string> SelectedType
        {
            get
            {
                return selectedType;
            }
            set
            {
                SetProperty(ref selectedType, value);
            }
        }
        /// <summary>
        /// Kept as text so the editor can bind it directly. ValidateDeviceIpPort parses it, and
        /// GetNewAppObject converts it with Convert.ToInt32, which throws on non-numeric text.
        /// </summary>
        public string Port
        {
            get
            {
                return port;
            }
            set
            {
                SetProperty(ref port, value);
            }
        }

        /// <summary>
        /// A byte, so the range is 0–255; ValidateSlave rejects 0 when the connection is RTU.
        /// </summary>
        public byte SlaveAddress
        {
            get => slaveAddress;
            set => SetProperty(ref slaveAddress, value);
        }

        public string IP
        {
            get
            {
                return ip;
            }
            set
            {
                SetProperty(ref ip, value);
            }
        }

        /// <summary>
        /// After storing the new value, the setter raises IsIpCommunication's change notification
        /// itself, because that property has no backing field. It revalidates IP, Port and
        /// RWTimeout under the new mode and then overwrites IP, Port and SlaveAddress with that
        /// mode's defaults. Anything assigned to those three before this setter is therefore lost,
        /// and a null value throws when Item1 is read.
        /// </summary>
        public Tuple<ListecModbusConnectionType, string> SelectedConnection
        {
            get
            {
                return selectedConnection;
            }
            set
            {
                SetProperty(ref selectedConnection, value);
                OnPropertyChanged("IsIpCommunication");
                Validate(nameof(IP));
                Validate(nameof(Port));
                Validate(nameof(RWTimeout));
                // RTU blanks the IP, sets port to "0" and slave to 1, then checks the slave
                // against other RTU centrals. The IP branch sets loopback, port 502 and slave 0.
                if (selectedConnection.Item1 == ListecModbusConnectionType.RTU)
                {
                    IP = "";
                    Port = "0";
                    SlaveAddress = 1;
                    Validate(nameof(SlaveAddress));
                    Validate(nameof(ComNb));
                }
                else
                {
                    IP = "127.0.0.1";
                    Port = "502";
                    SlaveAddress = 0;
                }
            }
        }
        /// <summary>
        /// Computed from SelectedConnection on each read; false when nothing is selected, so a null
        /// selection counts as RTU for ValidateSlave.
        /// </summary>
        public bool IsIpCommunication
        {
            get
            {
                return SelectedConnection != null && SelectedConnection.Item1 == ListecModbusConnectionType.IP;
            }
        }

        /// <summary>
        /// Together with SlaveAddress, identifies an RTU device; ValidateSlave treats the pair as
        /// the uniqueness key.
        /// </summary>
        public int ComNb
        {
            get => comNb;
            set => SetProperty(ref comNb, value);
        }

        public int LineASensors
        {
            get => lineASensors;
            set => SetProperty(ref lineASensors, value);
        }

        public int LineBSensors
        {
            get => lineBSensors;
            set => SetProperty(ref lineBSensors, value);
        }

        public int DataBits
        {
            get => dataBits;
            set => SetProperty(ref dataBits, value);
        }

        public int TemperaturePeriod
        {
            get => temperaturePeriod;
            set => SetProperty(ref temperaturePeriod, value);
        }

        public int RWTimeout
        {
            get => rwTimeout;
            set => SetProperty(ref rwTimeout, value);
        }

        public bool DtrEnable
        {
            get => dtrEnable;
            set => SetProperty(ref dtrEnable, value);
        }

        public bool RtsEnable
        {
            get => rtsEnable;
            set => SetProperty(ref rtsEnable, value);
        }
        #endregion

        #region Private
        /// <summary>
        /// Clears or creates the list, adds every ListecModbusConnectionType value with its
        /// translated description, and selects the first. That selection runs the
        /// SelectedConnection setter, so this call also resets IP, Port and SlaveAddress.
        /// </summary>
        private void FillCommunication()
        {
            if (ConnectionTypes == null)
            {
                ConnectionTypes = new ObservableCollection<Tuple<ListecModbusConnectionType, string>>();
            }
            if (ConnectionTypes.Count > 0)
            {
                ConnectionTypes.Clear();
            }

            foreach (var item in Enum.GetValues(typeof(ListecModbusConnectionType)).OfType<ListecModbusConnectionType>().ToList())
            {
                ConnectionTypes.Add(new Tuple<ListecModbusConnectionType, string>(item, Translation.dictionary.Instance[item.Description()]));
            }
            if (ConnectionTypes.Any())
            {
                SelectedConnection = ConnectionTypes.First();
            }
        }
        /// <summary>
        /// Same pattern for ListecCentralType: one translated entry per enum value, then the first
        /// becomes SelectedType.
        /// </summary>
        private void FillTypes()
        {
            if (CentralTypes == null)
            {
                CentralTypes = new ObservableCollection<Tuple<ListecCentralType, string>>();
            }
            if (CentralTypes.Count > 0)
            {
                CentralTypes.Clear();
            }

            foreach (var item in Enum.GetValues(typeof(ListecCentralType)).OfType<ListecCentralType>().ToList())
            {
                CentralTypes.Add(new Tuple<ListecCentralType, string>(item, Translation.dictionary.Instance[item.Description()]));
            }
            if (CentralTypes.Any())
            {
                SelectedType = CentralTypes.First();
            }
        }
        /// <summary>
        /// Adds every Parity value except Mark and Space, translated by enum name, and selects the
        /// first one remaining in enum order.
        /// </summary>
        private void FillParity()
        {
            if (Parities == null)
            {
                Parities = new ObservableCollection<Tuple<Parity, string>>();
            }
            if (Parities.Count > 0)
            {
                Parities.Clear();
            }

            foreach (var item in Enum.GetValues(typeof(Parity)).OfType<Parity>().ToList())
            {
                if (item != System.IO.Ports.Parity.Mark && item != System.IO.Ports.Parity.Space)
                {
                    Parities.Add(new Tuple<Parity, string>(item, Translation.dictionary.Instance[item.ToString()]));
                }
            }
            if (Parities.Any())
            {
                SelectedParity = Parities.First();
            }
        }
        /// <summary>
        /// Adds every StopBits value except None and selects the first remaining one, so the None
        /// default held in the field is replaced here.
        /// </summary>
        private void FillStopBit()
        {
            if (StopBits == null)
            {
                StopBits = new ObservableCollection<Tuple<StopBits, string>>();
            }
            if (StopBits.Count > 0)
            {
                StopBits.Clear();
            }

            foreach (var item in Enum.GetValues(typeof(StopBits)).OfType<StopBits>().ToList())
            {
                if (item != System.IO.Ports.StopBits.None)
                {
                    StopBits.Add(new Tuple<StopBits, string>(item, Translation.dictionary.Instance[item.ToString()]));
                }

            }
            if (StopBits.Any())
            {
                SelectedStopBit = StopBits.First();
            }
        }
        /// <summary>
        /// Always selects 1200, the first rate added, and replaces the 4800 default held in the
        /// field.
        /// </summary>
        private void FillBoundRate()
        {
            if (BaudRates == null)
            {
                BaudRates = new ObservableCollection<Tuple<int, string>>();
            }
            if (BaudRates.Count > 0)
            {
                BaudRates.Clear();
            }

            BaudRates.Add(new Tuple<int, string>(1200, "1200"));
            BaudRates.Add(new Tuple<int, string>(2400, "2400"));
            BaudRates.Add(new Tuple<int, string>(4800, "4800"));
            BaudRates.Add(new Tuple<int, string>(9600, "9600"));
            BaudRates.Add(new Tuple<int, string>(19200, "19200"));
            BaudRates.Add(new Tuple<int, string>(38400, "38400"));
            BaudRates.Add(new Tuple<int, string>(57600, "57600"));
            BaudRates.Add(new Tuple<int, string>(115200, "115200"));


            SelectedBaudRate = BaudRates.First();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Lists start empty so bindings never see null before the constructor's Fill calls rebuild
        /// them.
        /// </summary>
        private ObservableCollection<Tuple<StopBits, string>> stopBits = new ObservableCollection<Tuple<StopBits, string>>();
        private ObservableCollection<Tuple<ListecModbusConnectionType, string>> connectionTypes = new ObservableCollection<Tuple<ListecModbusConnectionType, string>>();
        private ObservableCollection<Tuple<ListecCentralType, string>> centralTypes = new ObservableCollection<Tuple<ListecCentralType, string>>();
        private ObservableCollection<Tuple<Parity, string>> parities = new ObservableCollection<Tuple<Parity, string>>();
        private ObservableCollection<Tuple<int, string>> baudRates = new ObservableCollection<Tuple<int, string>>();
        /// <summary>
        /// Initial selections before the Fill methods run. The constructor replaces each with the
        /// first list entry; the stop-bit default of None is not among the list's choices.
        /// </summary>
        private Tuple<StopBits, string> selectedStopBit = new Tuple<StopBits, string>(System.IO.Ports.StopBits.None, Translation.dictionary.Instance[System.IO.Ports.StopBits.None.ToString()]);
        private Tuple<Parity, string> selectedParity = new Tuple<Parity, string>(System.IO.Ports.Parity.None, Translation.dictionary.Instance[System.IO.Ports.Parity.None.ToString()]);
        private Tuple<int, string> selectedBaudRate = new Tuple<int, string>(4800, "4800");
        private Tuple<ListecCentralType, string> selectedType = new Tuple<ListecCentralType, string>(ListecCentralType.dList, Translation.dictionary.Instance[ListecCentralType.dList.Description()]);
        private string port = "0";
        private string ip = "127.0.0.1";
        private Tuple<ListecModbusConnectionType, string> selectedConnection = new Tuple<ListecModbusConnectionType, string>(ListecModbusConnectionType.IP, ListecModbusConnectionType.IP.Description());
        private byte slaveAddress;
        private int comNb;
        private int lineASensors;
        private int lineBSensors;
        private int dataBits;
        private int temperaturePeriod;
        private int rwTimeout;
        private bool dtrEnable;
        private bool rtsEnable;
        #endregion

        #region Ctor
        /// <summary>
        /// Rules are registered before the Fill calls because FillCommunication triggers Validate
        /// through the SelectedConnection setter. Subscribing to PropertyChanged first lets later
        /// assignments trigger the revalidation in ListecPropControl_PropertyChanged.
        /// </summary>
        internal ListecCentralPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs = null) : base(navigator, torlaren, objs)
        {
            PropertyChanged += ListecPropControl_PropertyChanged;
            AddRule(nameof(IP), () =>
            {
                return ValidateIP();
            });
            AddRule(nameof(SlaveAddress), () =>
            {
                return ValidateSlave();
            });
            AddRule(nameof(Port), () =>
            {
                return ValidateDeviceIpPort();
            });
            // Both sensor counts share one rule, which accepts any value.
            AddRule(nameof(LineASensors), () =>
            {
                return ValidateSensorsCount();
            });
            AddRule(nameof(LineBSensors), () =>
            {
                return ValidateSensorsCount();
            });
            LineASensors = 0;
            LineBSensors = 0;
            // After these calls every Selected property holds the first entry of its list, and the
            // connection-specific fields hold the defaults applied by SelectedConnection.
            FillBoundRate();
            FillParity();
            FillTypes();
            FillCommunication();
            FillStopBit();
            RtsEnable = false;
            DtrEnable = false;
            DataBits = 8;
            TemperaturePeriod = 1;
            RWTimeout = 1;
            // Applies mode defaults again according to the first connection type. In the RTU case
            // it sets 19200 baud, 8 data bits, even parity, one stop bit and slave 1, using new
            // pairs rather than the list entries.
            if (IsIpCommunication)
            {
                IP = "127.0.0.1";
                Port = "502";
                SlaveAddress = 0;
            }
            else
            {
                SelectedBaudRate = new Tuple<int, string>(19200, "19200");
                DataBits = 8;
                SelectedParity = new Tuple<Parity, string>(System.IO.Ports.Parity.Even, Translation.dictionary.Instance[System.IO.Ports.Parity.Even.Description()]);
                SelectedStopBit = new Tuple<StopBits, string>(System.IO.Ports.StopBits.One, Translation.dictionary.Instance[System.IO.Ports.StopBits.One.Description()]);
                SlaveAddress = 1;
            }
        }

        /// <summary>
        /// Accepts any sensor count for both lines.
        /// </summary>
        private RuleResult ValidateSensorsCount()
        {
            return RuleResult.Valid;
        }

        /// <summary>
        /// Applies only to RTU, where a central is identified by COM number plus slave address. For
        /// example, two centrals on COM 3 both at address 5 conflict, while address 5 on COM 4 does
        /// not. When editing, MainObject's own Id is excluded so the central does not clash with
        /// itself. Any exception is logged and reported as a generic error instead of propagating.
        /// </summary>
        private RuleResult ValidateSlave()
        {

            try
            {
                if (!IsIpCommunication)
                {
                    // SlaveAddress is a byte, so this rejects exactly the value 0.
                    if (SlaveAddress <= 0)
                    {
                        return new RuleResult(Translation.dictionary.Instance["Value must be greater than 0"]);
                    }
                    var centrals = AppObjects.OfType<ListecCentral>().Where(x => x.ConnectionType == ListecModbusConnectionType.RTU && x.Com == ComNb).ToList();
                    bool alreadyExists = false;
                    if (centrals != null)
                    {
                        if (MainObject == null)
                        {
                            if (centrals.Any(x => x.SlaveAddress == SlaveAddress))
                            {
                                alreadyExists = true;
                            }
                        }
                        else if (centrals.Any(x => x.SlaveAddress == SlaveAddress && (x.Id != MainObject.Id)))
                        {
                            alreadyExists = true;
                        }
                    }
                    if (alreadyExists)
                    {
                        return new RuleResult(Translation.dictionary.Instance["Element with that address already exists"]);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("ListecPropViewModel ValidateSlave ", ex);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Skips the checks for RTU, otherwise requires non-blank text, a dotted IPv4 address and
        /// no other SystemIP in AppObjects with the same address, ignoring MainObject's own Id when
        /// editing. A null SelectedConnection falls through to the IP checks.
        /// </summary>
        private RuleResult ValidateIP()
        {

            try
            {
                if (SelectedConnection != null && SelectedConnection.Item1 == ListecModbusConnectionType.RTU)
                {
                    return RuleResult.Valid;
                }
                if (string.IsNullOrEmpty(ip) || string.IsNullOrWhiteSpace(ip))
                {
                    return new RuleResult(Translation.dictionary.Instance["IP Address must be not empty"]);
                }
                System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$",
  System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                if (!rx.Match(ip).Success)
                {
                    return new RuleResult(Translation.dictionary.Instance["Enter the correct IP address"]);
                }
                SystemIP obj;
                if (AppObjects != null)
                {
                    if (MainObject == null)
                    {
                        obj = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == ip).Select(a => a as SystemIP).FirstOrDefault();
                    }
                    else
                    {
                        obj = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == ip && x.Id != MainObject.Id).Select(a => a as SystemIP).FirstOrDefault();
                    }
                    if (obj != null)
                    {
                        return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                    }
                }

            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("ListecPropViewModel ValidateDeviceIp ", ex);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }
        /// <summary>
        /// For IP connections, Port must parse as an int within 0–65535 (e.g. "502" passes, "70000"
        /// and "abc" fail) before the IP-and-port pair is checked for duplicates. RTU always
        /// passes.
        /// </summary>
        private RuleResult ValidateDeviceIpPort()
        {
            try
            {
                if (SelectedConnection != null && SelectedConnection.Item1 == ListecModbusConnectionType.RTU)
                {
                    return RuleResult.Valid;
                }
                int realports = 0;
                if (!int.TryParse(Port, out realports))
                {
                    return new RuleResult(Translation.dictionary.Instance["Port number must be between 0 and 65535"]);
                }
                if (realports < 0 || realports > 65535)
                {
                    return new RuleResult(Translation.dictionary.Instance["Port number must be between 0 and 65535"]);
                }


                return ValidateDeviceCredentials();

            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("AscomNISMViewModel ValidateDeviceIpPort ", ex);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
        }

        /// <summary>
        /// Looks for another SystemIP whose IP and port both match the current values, excluding
        /// MainObject when editing. It runs only after the caller has confirmed Port parses, so
        /// Convert.ToInt32 receives numeric text here.
        /// </summary>
        private RuleResult ValidateDeviceCredentials()
        {
            if (SelectedConnection != null && SelectedConnection.Item1 == ListecModbusConnectionType.RTU)
            {
                return RuleResult.Valid;
            }
            if (AppObjects != null)
            {
                SystemIP obj;

                if (MainObject == null)
                {
                    obj = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port)).FirstOrDefault() as SystemIP;
                }
                else
                {
                    obj = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id).FirstOrDefault() as SystemIP;
                }
                if (obj != null)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }
            return RuleResult.Valid;

        }
        #endregion

        #region Event_handlers
        /// <summary>
        /// Forwards every change to the base handler first. The slave address and COM number are
        /// revalidated together whenever either changes, because ValidateSlave depends on both.
        /// </summary>
        private void ListecPropControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
            if (e.PropertyName == nameof(IP))
            {
                Validate(nameof(IP));
            }
            if (e.PropertyName == nameof(ComNb) || e.PropertyName == nameof(SlaveAddress))
            {
                Validate(nameof(SlaveAddress));
                Validate(nameof(ComNb));
            }
        }

        #endregion

        /// <summary>
        /// Runs the first constructor to fill the lists and defaults, then loads ob. Parity, stop
        /// bits, baud rate, type and connection are chosen only when ob's value matches a list
        /// entry; otherwise the constructor's selection stays (e.g. a stored baud rate of 14400
        /// keeps the default).
        /// </summary>
        public ListecCentralPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ListecCentral ob) : this(navigator, torlaren, objs)
        {
            MainObject = ob;
            Name = ob.Name;
            Tuple<Parity, string> parity = Parities.Where(x => x.Item1 == ob.ParityRS).FirstOrDefault();
            if (parity != null)
            {
                SelectedParity = parity;
            }
            Tuple<StopBits, string> stopBits = StopBits.Where(x => x.Item1 == ob.StopBitsRS).FirstOrDefault();
            if (stopBits != null)
            {
                SelectedStopBit = stopBits;
            }
            Tuple<int, string> baudrate = BaudRates.Where(x => x.Item1 == ob.BaudRate).FirstOrDefault();
            if (baudrate != null)
            {
                SelectedBaudRate = baudrate;
            }
            RtsEnable = ob.RtsEnable;
            DtrEnable = ob.DtrEnable;
            ComNb = ob.Com;
            TemperaturePeriod = ob.TemperaturePeriod;
            RWTimeout = ob.ReadWriteModbusTimeout;
            DataBits = ob.DataBits;
            // Setting SelectedConnection resets IP, Port and SlaveAddress to mode defaults, which
            // is why those three are copied from ob only after this step.
            Tuple<ListecModbusConnectionType, string> modbusConnection = ConnectionTypes.Where(x => x.Item1 == ob.ConnectionType).FirstOrDefault();
            if (modbusConnection != null)
            {
                SelectedConnection = modbusConnection;
            }

            Tuple<ListecCentralType, string> listeType = CentralTypes.Where(x => x.Item1 == ob.Type).FirstOrDefault();
            if (listeType != null)
            {
                SelectedType = listeType;
            }
            IP = ob.IP;
            Port = ob.Port.ToString();
            SlaveAddress = ob.SlaveAddress;
        }

        /// <summary>
        /// After base initialization, the name is always checked, and the IP only when the selected
        /// connection is IP, since ValidateIP accepts anything for RTU.
        /// </summary>
        public override void InitData()
        {
            base.InitData();
            Validate(nameof(this.Name));
            if (SelectedConnection != null && SelectedConnection.Item1 == ListecModbusConnectionType.IP)
            {
                Validate(nameof(IP));
            }
        }

        #region Labels
        /// <summary>
        /// Label texts are looked up in the translation dictionary on every read, so they follow
        /// the current language.
        /// </summary>
        public string ComLabel
        {
            get
            {
                return Translation.dictionary.Instance["COM"];
            }
        }
        public string TypeLabel
        {
            get
            {
                return Translation.dictionary.Instance["Type"];
            }
        }
        public string LabelIP
        {
            get
            {
                return Translation.Texts.IPAddress;
            }
        }
        #endregion

        /// <summary>
        /// Copies every edited value onto MainObject and returns it. MainObject must be a
        /// ListecCentral (the cast throws otherwise), each Selected property must be non-null, and
        /// Port must be numeric text. The same object is changed in place, so any holder of
        /// MainObject sees the new settings.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            ((ListecCentral)MainObject).Name = Name;
            ((ListecCentral)MainObject).Com = ComNb;
            ((ListecCentral)MainObject).DataBits = DataBits;
            ((ListecCentral)MainObject).RtsEnable = RtsEnable;
            ((ListecCentral)MainObject).DtrEnable = DtrEnable;
            ((ListecCentral)MainObject).ParityRS = SelectedParity.Item1;
            ((ListecCentral)MainObject).StopBitsRS = SelectedStopBit.Item1;
            ((ListecCentral)MainObject).BaudRate = SelectedBaudRate.Item1;
            ((ListecCentral)MainObject).ConnectionType = SelectedConnection.Item1;
            ((ListecCentral)MainObject).Type = SelectedType.Item1;
            ((ListecCentral)MainObject).IP = IP;
            ((ListecCentral)MainObject).TemperaturePeriod = TemperaturePeriod;
            ((ListecCentral)MainObject).ReadWriteModbusTimeout = RWTimeout;
            ((ListecCentral)MainObject).Port = Convert.ToInt32(Port);
            ((ListecCentral)MainObject).SlaveAddress = SlaveAddress;
            // Returns null through the as cast when T is not compatible with the central's type,
            // even though the fields above were already written.
            return MainObject as T;
        }


    }
}
