/*
 * View model behind the property editor for a CDG-family central. It holds serial settings (COM
 * number, baud rate, parity, stop bits, data bits, DTR/RTS, timeout) and network settings
 * (communication type, IP, port, USB port, slave address) as bindable properties. The constructor
 * fills the choice lists and picks their first entries, and the editing constructor then copies an
 * existing CDGCentral into the properties. Once MainObject is set, the setters push changed values
 * straight into it, and GetNewAppObject copies every property across again before returning it.
 * Rules for IP, Port and SelectedType are registered with the base class and rerun from the
 * PropertyChanged handler; they check address format, port range, duplicate devices among
 * AppObjects and the detector limit of the chosen type.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using Translation;
using Utilities;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Relies on the base class for MainObject, Name, AppObjects, SetProperty, AddRule and
    /// Validate. MainObject is always cast to CDGCentral here, so it must be null or hold a
    /// CDGCentral.
    /// </summary>
    class CDGPropControlViewModel : BasePropControlViewModel
    {
        #region DataMemebers

        /// <summary>
        /// Passed to the central as RSTimeout. The constructor sets 1, and the editing constructor
        /// loads the object's own value.
        /// </summary>
        private int rstimeout;

        /// <summary>
        /// Each choice list pairs a value with the text displayed for it. The constructor clears
        /// and refills every one of these lists, so these empty collections only hold the place
        /// until then.
        /// </summary>
        private ObservableCollection<Tuple<StopBits, string>> stopBits = new ObservableCollection<Tuple<StopBits, string>>();

        private ObservableCollection<Tuple<CDGCentralType, string>> centralTypes = new ObservableCollection<Tuple<CDGCentralType, string>>();

        private ObservableCollection<Tuple<CDGCommunicationType, string>> communicationTypes = new ObservableCollection<Tuple<CDGCommunicationType, string>>();

        private ObservableCollection<Tuple<Parity, string>> parities = new ObservableCollection<Tuple<Parity, string>>();

        private ObservableCollection<Tuple<int, string>> baudRates = new ObservableCollection<Tuple<int, string>>();

        /// <summary>
        /// Starts at StopBits.None, which FillStopBit leaves out of the list. The constructor's
        /// fill therefore always replaces this with the first listed value.
        /// </summary>
        private Tuple<StopBits, string> selectedStopBit = new Tuple<StopBits, string>(System.IO.Ports.StopBits.None, dictionary.Instance[System.IO.Ports.StopBits.None.ToString()]);

        private Tuple<CDGCentralType, string> selectedType = new Tuple<CDGCentralType, string>(CDGCentralType.CDG6000, CDGCentralType.CDG6000.Description());

        private Tuple<Parity, string> selectedParity = new Tuple<Parity, string>(Parity.None, dictionary.Instance[Parity.None.ToString()]);

        /// <summary>
        /// Replaced during construction by 9600, the first entry FillBoundRate adds; 4800 is not
        /// among the offered rates.
        /// </summary>
        private Tuple<int, string> selectedBaudRate = new Tuple<int, string>(4800, "4800");

        /// <summary>
        /// Kept as text so the field can hold input that does not parse, for ValidateDeviceIpPort
        /// to report. It is converted to an int wherever it reaches the central.
        /// </summary>
        private string port = "0";

        private string ip = "127.0.0.1";

        private Tuple<CDGCommunicationType, string> selectedCommunication = new Tuple<CDGCommunicationType, string>(CDGCommunicationType.EthmModule, CDGCommunicationType.EthmModule.Description());

        private int usbport;

        private byte slaveAddress;

        private int comNb;

        private int dataBits;

        private bool dtrEnable;

        private bool rtsEnable;

        #endregion DataMemebers

        #region Properties

        public int RSTimeout
        {
            get { return rstimeout; }
            set { SetProperty(ref rstimeout, value); }
        }

        /// <summary>
        /// Chooses which types FillCentralType offers: true gives CDG6000 and CDG6100, false gives
        /// DP2018, DP2024 and DP2034. It must be set before FillCentralType runs, as the
        /// constructor does.
        /// </summary>
        public bool IsCDG6000;

        /// <summary>
        /// Stop bits
        /// </summary>
        public ObservableCollection<Tuple<StopBits, string>> StopBits
        {
            get { return stopBits; }
            set { SetProperty(ref stopBits, value); }
        }

        /// <summary>
        /// Central types
        /// </summary>
        public ObservableCollection<Tuple<CDGCentralType, string>> CentralTypes
        {
            get { return centralTypes; }
            set { SetProperty(ref centralTypes, value); }
        }

        /// <summary>
        /// Communication types
        /// </summary>
        public ObservableCollection<Tuple<CDGCommunicationType, string>> CommunicationTypes
        {
            get { return communicationTypes; }
            set { SetProperty(ref communicationTypes, value); }
        }

        /// <summary>
        /// Parities
        /// </summary>
        public ObservableCollection<Tuple<Parity, string>> Parities
        {
            get { return parities; }
            set { SetProperty(ref parities, value); }
        }

        /// <summary>
        /// Baud rates
        /// </summary>
        public ObservableCollection<Tuple<int, string>> BaudRates
        {
            get { return baudRates; }
            set { SetProperty(ref baudRates, value); }
        }

        /// <summary>
        /// Creates a central only when none exists yet: CDG6000 when isCdg is true, MCDG6000
        /// otherwise. It is built from the current Name, ComNb and selected baud rate plus
        /// RSTimeout. The other settings are not passed here; they reach the object through later
        /// setter calls or GetNewAppObject.
        /// </summary>
        internal void CreateCentral(bool isCdg)
        {
            if (MainObject is null)
            {
                if (isCdg)
                {
                    CDG6000 tmpCentral = new CDG6000(Name, ComNb, SelectedBaudRate.Item1);
                    tmpCentral.RSTimeout = RSTimeout;
                    MainObject = tmpCentral;
                }
                else
                {
                    MCDG6000 tmpCentral = new MCDG6000(Name, ComNb, SelectedBaudRate.Item1);
                    tmpCentral.RSTimeout = RSTimeout;
                    MainObject = tmpCentral;
                }
            }
        }

        /// <summary>
        /// Selected type
        /// </summary>
        public Tuple<CDGCentralType, string> SelectedType
        {
            get
            {
                return selectedType;
            }
            set
            {
                // Writes to the central only when SetProperty reports a change and a central
                // exists. Until MainObject is set, values live only in this view model.
                if (SetProperty(ref selectedType, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).CentralType = value.Item1;
                }
            }
        }

        /// <summary>
        /// Selected stop bit
        /// </summary>
        public Tuple<StopBits, string> SelectedStopBit
        {
            get
            {
                return selectedStopBit;
            }
            set
            {
                if (SetProperty(ref selectedStopBit, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).StopBitsRS = value.Item1;
                }
            }
        }

        /// <summary>
        /// Selected Parity
        /// </summary>
        public Tuple<Parity, string> SelectedParity
        {
            get
            {
                return selectedParity;
            }
            set
            {
                if (SetProperty(ref selectedParity, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).ParityRS = value.Item1;
                }
            }
        }

        /// <summary>
        /// Selected baudrate
        /// </summary>
        public Tuple<int, string> SelectedBaudRate
        {
            get
            {
                return selectedBaudRate;
            }
            set
            {
                if (SetProperty(ref selectedBaudRate, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).BaudRate = value.Item1;
                }
            }
        }

        /// <summary>
        /// Port
        /// </summary>
        public string Port
        {
            get
            {
                return port;
            }
            set
            {
                // Text that does not parse is still stored for validation to flag, but the central
                // keeps its previous port. For example, "abc" leaves it unchanged, while "8080"
                // writes 8080.
                if (SetProperty(ref port, value) && MainObject is not null && int.TryParse(value, out int nPort))
                {
                    (MainObject as CDGCentral).Port = nPort;
                }
            }
        }

        /// <summary>
        /// USB Port
        /// </summary>
        public int UsbPort
        {
            get
            {
                return usbport;
            }
            set
            {
                if (SetProperty(ref usbport, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).USBPort = value;
                }
            }
        }

        /// <summary>
        /// Slave address
        /// </summary>
        public byte SlaveAddress
        {
            get
            {
                return slaveAddress;
            }
            set
            {
                if (SetProperty(ref slaveAddress, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).SlaveAddress = value;
                }
            }
        }

        /// <summary>
        /// IP
        /// </summary>
        public string IP
        {
            get
            {
                return ip;
            }
            set
            {
                if (SetProperty(ref ip, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).IP = value;
                }
            }
        }

        /// <summary>
        /// Selected commucation type
        /// </summary>
        public Tuple<CDGCommunicationType, string> SelectedCommunication
        {
            get
            {
                return selectedCommunication;
            }
            set
            {
                // Unlike the other setters, this one never writes the type to the central;
                // GetNewAppObject copies it across. IsIpCommunication is computed, so its change
                // is raised here by hand for anything bound to it.
                SetProperty(ref selectedCommunication, value);
                OnPropertyChanged("IsIpCommunication");
                // IP and Port are revalidated because their rules return Valid early for RsModule,
                // so switching the type can change their result.
                Validate(nameof(IP));
                Validate(nameof(Port));

                // For RsModule the network fields are reset to an empty IP and port "0". Through
                // their setters these values also reach the central when one exists, and the
                // handler revalidates them.
                if (selectedCommunication.Item1 == CDGCommunicationType.RsModule)
                {
                    IP = "";
                    Port = "0";
                }
            }
        }

        /// <summary>
        /// Is ip communication
        /// </summary>
        public bool IsIpCommunication
        {
            get
            {
                // A null selection counts as not IP. Only EthmModule counts as IP, so any other
                // communication type gives false.
                return SelectedCommunication is null ? false : SelectedCommunication.Item1 == CDGCommunicationType.EthmModule;
            }
        }

        /// <summary>
        /// COM number
        /// </summary>
        public int ComNb
        {
            get { return comNb; }
            set
            {
                if (SetProperty(ref comNb, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).Com = value;
                }
            }
        }

        /// <summary>
        /// Databits
        /// </summary>
        public int DataBits
        {
            get { return dataBits; }
            set
            {
                if (SetProperty(ref dataBits, value) && MainObject is not null)
                {
                    (MainObject as CDGCentral).DataBits = value;
                }
            }
        }

        /// <summary>
        /// DTR enable
        /// </summary>
        public bool DtrEnable
        {
            get { return dtrEnable; }
            set
            {
                // DTR and RTS are written to the central even when the value is unchanged. The
                // other setters write only when SetProperty reports a change.
                SetProperty(ref dtrEnable, value);
                if (MainObject is not null)
                {
                    (MainObject as CDGCentral).DtrEnable = value;
                }
            }
        }

        /// <summary>
        /// RTS enable
        /// </summary>
        public bool RtsEnable
        {
            get { return rtsEnable; }
            set
            {
                SetProperty(ref rtsEnable, value);
                if (MainObject is not null)
                {
                    (MainObject as CDGCentral).RtsEnable = value;
                }
            }
        }
        #endregion Properties

        #region PrivateMethods

        /// <summary>
        /// Set central types
        /// </summary>
        private void FillCentralType()
        {
            // Every Fill method follows the same steps: create the list if it is null, clear it,
            // add the entries, then select the first. Clearing keeps the same collection instance
            // that is already exposed.
            if (CentralTypes is null)
            {
                CentralTypes = new ObservableCollection<Tuple<CDGCentralType, string>>();
            }

            if (CentralTypes.Count > 0)
            {
                CentralTypes.Clear();
            }

            // Display texts go through the translation dictionary, keyed by each type's
            // Description().
            if (IsCDG6000)
            {
                CentralTypes.Add(new Tuple<CDGCentralType, string>(CDGCentralType.CDG6000, dictionary.Instance[CDGCentralType.CDG6000.Description()]));
                CentralTypes.Add(new Tuple<CDGCentralType, string>(CDGCentralType.CDG6100, dictionary.Instance[CDGCentralType.CDG6100.Description()]));
            }
            else
            {
                CentralTypes.Add(new Tuple<CDGCentralType, string>(CDGCentralType.DP2018, dictionary.Instance[CDGCentralType.DP2018.Description()]));
                CentralTypes.Add(new Tuple<CDGCentralType, string>(CDGCentralType.DP2024, dictionary.Instance[CDGCentralType.DP2024.Description()]));
                CentralTypes.Add(new Tuple<CDGCentralType, string>(CDGCentralType.DP2034, dictionary.Instance[CDGCentralType.DP2034.Description()]));
            }

            if (CentralTypes.Any())
            {
                // Setting SelectedType raises PropertyChanged, so the handler revalidates
                // SelectedType at this point.
                SelectedType = CentralTypes.First();
            }
        }

        /// <summary>
        /// Set values to communication type
        /// </summary>
        private void FillCommunication()
        {
            if (CommunicationTypes is null)
            {
                CommunicationTypes = new ObservableCollection<Tuple<CDGCommunicationType, string>>();
            }

            if (CommunicationTypes.Count > 0)
            {
                CommunicationTypes.Clear();
            }

            // Adds one entry per CDGCommunicationType value in enum order, so the first declared
            // value becomes the default selection.
            foreach (CDGCommunicationType central in Enum.GetValues(typeof(CDGCommunicationType)).OfType<CDGCommunicationType>().ToList())
            {
                CommunicationTypes.Add(new Tuple<CDGCommunicationType, string>(central, dictionary.Instance[central.Description()]));
            }

            if (CommunicationTypes.Any())
            {
                // Runs the SelectedCommunication setter, which also resets IP and Port if the
                // first value is RsModule.
                SelectedCommunication = CommunicationTypes.First();
            }
        }

        /// <summary>
        /// Set parities
        /// </summary>
        private void FillParity()
        {
            if (Parities is null)
            {
                Parities = new ObservableCollection<Tuple<Parity, string>>();
            }

            if (Parities.Count > 0)
            {
                Parities.Clear();
            }

            foreach (Parity parity in Enum.GetValues(typeof(Parity)).OfType<Parity>().ToList())
            {
                // Mark and Space are left out. A central whose ParityRS is one of them keeps the
                // first listed parity in the editing constructor.
                if (parity != Parity.Mark && parity != Parity.Space)
                {
                    Parities.Add(new Tuple<Parity, string>(parity, dictionary.Instance[parity.ToString()]));
                }
            }

            if (Parities.Any())
            {
                SelectedParity = Parities.First();
            }
        }

        /// <summary>
        /// Set stop bit
        /// </summary>
        private void FillStopBit()
        {
            if (StopBits is null)
            {
                StopBits = new ObservableCollection<Tuple<StopBits, string>>();
            }

            if (StopBits.Count > 0)
            {
                StopBits.Clear();
            }

            foreach (StopBits stopbit in Enum.GetValues(typeof(StopBits)).OfType<StopBits>().ToList())
            {
                // None is left out of the choices. A central stored with None keeps the first
                // listed stop bit when edited.
                if (stopbit != System.IO.Ports.StopBits.None)
                {
                    StopBits.Add(new Tuple<StopBits, string>(stopbit, dictionary.Instance[stopbit.ToString()]));
                }
            }

            if (StopBits.Any())
            {
                SelectedStopBit = StopBits.First();
            }
        }

        /// <summary>
        /// Set baudrates
        /// </summary>
        private void FillBoundRate()
        {
            if (BaudRates is null)
            {
                BaudRates = new ObservableCollection<Tuple<int, string>>();
            }

            if (BaudRates.Count > 0)
            {
                BaudRates.Clear();
            }

            // Only these three rates are offered. An existing central with any other rate keeps
            // 9600 selected here, and GetNewAppObject then writes 9600 back to it.
            BaudRates.Add(new Tuple<int, string>(9600, "9600"));
            BaudRates.Add(new Tuple<int, string>(19200, "19200"));
            BaudRates.Add(new Tuple<int, string>(115200, "115200"));

            // Needs no Any() check, because three entries were just added.
            SelectedBaudRate = BaudRates.First();
        }
        #endregion PrivateMethods

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iscdg">is cdg6000 type</param>
        internal CDGPropControlViewModel(INavigator navigator, ITorlaren torlaren, bool iscdg, List<AppObject> objs = null) : base(navigator, torlaren, objs)
        {
            // Subscribed before the fills, so the selections they make already pass through the
            // revalidation handler.
            PropertyChanged += CDG6000PropControl_PropertyChanged;

            // Rules are registered before the fills below, whose selections can trigger Validate
            // calls.
            AddRule(nameof(IP), () => ValidateIP());
            AddRule(nameof(Port), () => ValidateDeviceIpPort());
            AddRule(nameof(SelectedType), () => ValidateType());

            // Must come before FillCentralType, which branches on it.
            IsCDG6000 = iscdg;
            FillBoundRate();
            FillParity();
            FillCommunication();
            FillCentralType();
            FillStopBit();

            // Defaults for a new central: RTS and DTR off, 8 data bits and timeout 1. The editing
            // constructor overwrites them from the object.
            RtsEnable = false;
            DtrEnable = false;
            DataBits = 8;
            RSTimeout = 1;
        }

        /// <summary>
        /// Validate type
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateType()
        {
            // Passes when there is no object list or no central yet. Otherwise it counts the
            // central's children found in AppObjects and fails when there are more than
            // DetectorsCount. For example, a DP2024 (limit 4) with 5 children fails, while 4
            // children pass.
            try
            {
                if (AppObjects is not null)
                {
                    if (MainObject is not null)
                    {
                        // Only children that are CDGBaseElement count toward the limit.
                        var centralChildrens = GlobalMethods.FindAllChildren(MainObject, AppObjects).OfType<CDGBaseElement>().ToList();

                        if (centralChildrens is not null)
                        {
                            if (centralChildrens.Count > DetectorsCount)
                            {
                                return new RuleResult(dictionary.Instance["Invalid detectors count"]);
                            }
                        }
                    }
                }
                return RuleResult.Valid;
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a failed rule instead of being thrown.
                LogsTools.AddErrorToFileWithInnerExceptions("CDGPropViewModel ValidateType ", ex);
                return new RuleResult(dictionary.Instance["Error"]);
            }
        }

        /// <summary>
        /// Validate IP
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateIP()
        {
            try
            {
                // RS communication needs no address, so IP is valid whatever it holds.
                if (SelectedCommunication is not null && SelectedCommunication.Item1 == CDGCommunicationType.RsModule)
                {
                    return RuleResult.Valid;
                }

                // Null, empty or whitespace-only text such as "   " is rejected before the pattern
                // check.
                if (string.IsNullOrEmpty(ip) || string.IsNullOrWhiteSpace(ip))
                {
                    return new RuleResult(dictionary.Instance["IP Address must be not empty"]);
                }

                Regex ip_adr = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!ip_adr.Match(ip).Success)
                {
                    return new RuleResult(dictionary.Instance["Enter the correct IP address"]);
                }

                // Rejects an IP already used by another SystemIP, whatever its port. When editing,
                // the central itself is excluded by Id, so keeping its own address passes.
                // ValidateDeviceCredentials separately checks the IP and port pair.
                if (AppObjects is not null)
                {
                    SystemIP iPEntity;
                    if (MainObject is null)
                        iPEntity = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == ip).Select(a => a as SystemIP).FirstOrDefault();
                    else
                        iPEntity = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == ip && x.Id != MainObject.Id).Select(a => a as SystemIP).FirstOrDefault();

                    if (iPEntity is not null)
                    {
                        return new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("CDGPropViewModel ValidateDeviceIp ", ex);
                return new RuleResult(dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Validate ip & port
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateDeviceIpPort()
        {
            try
            {
                if (SelectedCommunication is not null && SelectedCommunication.Item1 == CDGCommunicationType.RsModule)
                {
                    return RuleResult.Valid;
                }

                int nPort = 0;
                // Text that does not parse and numbers outside 0 to 65535 get the same message.
                // For example, "abc" fails parsing, and "70000" parses but fails the range check.
                if (!int.TryParse(Port, out nPort))
                {
                    return new RuleResult(dictionary.Instance["Port number must be between 0 and 65535"]);
                }
                else if (nPort < 0 || nPort > 65535)
                {
                    return new RuleResult(dictionary.Instance["Port number must be between 0 and 65535"]);
                }

                // Reached only when Port parses, which ValidateDeviceCredentials relies on when it
                // converts Port with Convert.ToInt32.
                return ValidateDeviceCredentials();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AscomNISMViewModel ValidateDeviceIpPort ", ex);
                return new RuleResult(dictionary.Instance["Error"]);
            }
        }

        /// <summary>
        /// Validate device credentials
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateDeviceCredentials()
        {

            // Same RsModule early exit as in its caller.
            if (SelectedCommunication is not null && SelectedCommunication.Item1 == CDGCommunicationType.RsModule)
            {
                return RuleResult.Valid;
            }

            // A duplicate is another SystemIP with the same IP text and the same port number. When
            // editing, the central's own entry is skipped by Id.
            if (AppObjects is not null)
            {
                SystemIP iPEntity;
                if (MainObject is null)
                    iPEntity = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port)).FirstOrDefault() as SystemIP;
                else
                    iPEntity = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id).FirstOrDefault() as SystemIP;

                if (iPEntity is not null)
                {
                    return new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// On property change event
        /// </summary>
        private void CDG6000PropControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handling runs first, then the rule for the changed property.
            OnPropertyNameChanged(sender, e);

            // IP, Port and SelectedType are revalidated here. Port is also revalidated through the
            // SelectedCommunication setter.
            if (e.PropertyName == nameof(IP)) { Validate(nameof(IP)); }

            if (e.PropertyName == nameof(Port)) { Validate(nameof(Port)); }

            if (e.PropertyName == nameof(SelectedType)) { Validate(nameof(SelectedType)); }

        }
        #endregion Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ob">cdg6000 object</param>
        /// <param name="iscdg">is cdg6000 type</param>
        /// <param name="objs">client app objects</param>
        public CDGPropControlViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, CDGCentral ob, bool iscdg) : this(navigator, torlaren, iscdg, objs)
        {
            // The chained constructor has already filled the lists and defaults while MainObject
            // was unset. From here on, each setter also writes to the central.
            MainObject = ob;
            Name = ob.Name;

            // Each stored setting is looked up among the offered entries. When none matches, the
            // first entry chosen by the fill stays selected.
            var cdgParity = Parities.Where(x => x.Item1 == (MainObject as CDGCentral).ParityRS).FirstOrDefault();
            if (cdgParity is not null)
            {
                SelectedParity = cdgParity;
            }

            var cdgRts = StopBits.Where(x => x.Item1 == (MainObject as CDGCentral).StopBitsRS).FirstOrDefault();
            if (cdgRts is not null)
            {
                SelectedStopBit = cdgRts;
            }

            var cdgBaudRate = BaudRates.Where(x => x.Item1 == (MainObject as CDGCentral).BaudRate).FirstOrDefault();
            if (cdgBaudRate is not null)
            {
                SelectedBaudRate = cdgBaudRate;
            }

            RtsEnable = (MainObject as CDGCentral).RtsEnable;
            DtrEnable = (MainObject as CDGCentral).DtrEnable;

            ComNb = (MainObject as CDGCentral).Com;
            DataBits = (MainObject as CDGCentral).DataBits;
            // Depends on IsCDG6000: a central whose type belongs to the other family finds no
            // entry and keeps the first offered type.
            var centralType = CentralTypes.Where(x => x.Item1 == (MainObject as CDGCentral).CentralType).FirstOrDefault();
            if (centralType is not null)
            {
                SelectedType = centralType;
            }

            // Applied before IP and Port because its setter resets both for RsModule. Reading them
            // afterwards makes the view model match what the central holds at that point.
            var communicationType = CommunicationTypes.Where(x => x.Item1 == (MainObject as CDGCentral).CommunicationType).FirstOrDefault();
            if (communicationType is not null)
            {
                SelectedCommunication = communicationType;
            }
            IP = (MainObject as CDGCentral).IP;
            // Goes through the Port setter, which parses the text back and writes the same number
            // to the central.
            Port = (MainObject as CDGCentral).Port.ToString();
            SlaveAddress = (MainObject as CDGCentral).SlaveAddress;
            UsbPort = (MainObject as CDGCentral).USBPort;
            RSTimeout = (MainObject as CDGCentral).RSTimeout;

        }

        /// <summary>
        /// Initialize data
        /// </summary>
        public override void InitData()
        {
            // Name is always validated, but IP only for Ethernet, because the IP rule passes at
            // once for RS.
            base.InitData();
            Validate(nameof(Name));
            if (SelectedCommunication != null && SelectedCommunication.Item1 == CDGCommunicationType.EthmModule)
            {
                Validate(nameof(IP));
            }
        }

        /// <summary>
        /// Label text is looked up in the translation dictionary on every read.
        /// </summary>
        public string ComLabel
        {
            get
            {
                return dictionary.Instance["COM"];
            }
        }

        public string TypeLabel
        {
            get
            {
                return dictionary.Instance["Type"];
            }
        }

        public string LabelIP
        {
            get
            {
                // Comes from Texts rather than from the translation dictionary.
                return Texts.IPAddress;
            }
        }

        /// <summary>
        /// Recomputed on every read from SelectedType, so ValidateType always uses the limit of the
        /// current selection.
        /// </summary>
        public int DetectorsCount
        {
            get
            {
                return SetMaxDetectors();
            }
        }

        private int SetMaxDetectors()
        {
            // Limits per type: CDG6100 99, DP2018 2, DP2024 4, DP2034 8; CDG6000 and any other
            // type fall through to 16. Relies on SelectedType being set, which FillCentralType
            // does during construction.
            if (SelectedType.Item1 == CDGCentralType.CDG6100)
            {
                return 99;
            }
            else if (SelectedType.Item1 == CDGCentralType.DP2018)
            {
                return 2;
            }
            else if (SelectedType.Item1 == CDGCentralType.DP2024)
            {
                return 4;
            }
            else if (SelectedType.Item1 == CDGCentralType.DP2034)
            {
                return 8;
            }
            return 16;
        }

        /// <summary>
        /// Get app object
        /// </summary>
        /// <returns></returns>
        public override T GetNewAppObject<T>()
        {
            (MainObject as CDGCentral).Name = Name;
            (MainObject as CDGCentral).Com = ComNb;
            (MainObject as CDGCentral).DataBits = DataBits;
            (MainObject as CDGCentral).RtsEnable = RtsEnable;
            (MainObject as CDGCentral).DtrEnable = DtrEnable;
            (MainObject as CDGCentral).ParityRS = SelectedParity.Item1;
            (MainObject as CDGCentral).StopBitsRS = SelectedStopBit.Item1;
            (MainObject as CDGCentral).BaudRate = SelectedBaudRate.Item1;
            (MainObject as CDGCentral).CentralType = SelectedType.Item1;
            (MainObject as CDGCentral).CommunicationType = SelectedCommunication.Item1;
            (MainObject as CDGCentral).IP = IP;
            (MainObject as CDGCentral).Port = Convert.ToInt32(Port);
            (MainObject as CDGCentral).USBPort = UsbPort;
            (MainObject as CDGCentral).SlaveAddress = SlaveAddress;
            (MainObject as CDGCentral).RSTimeout = RSTimeout;

            // Every setting has now been copied into the central, so the returned object reflects
            // the whole form. The copy needs MainObject to exist and Port to parse, or it throws.
            // The as cast gives null when the central is not a T.
            return MainObject as T;
        }
    }
}
