/*
 * View model for the property editor of a central unit: it loads a VaryaCentralUnit into bindable
 * properties, checks them with named rules and writes them back through GetNewAppObject. The
 * constructor taking an existing unit copies its values and any SNMP agents into the view model.
 * The other constructor starts with defaults. OnCentralPropertyChanged re-runs the matching rule
 * after each property change, and choosing an agent copies that agent's ports and community into
 * the editable fields. Duplicate checks compare against the AppObjects list supplied to the base
 * class, skipping the edited object by Id.
 */
using Lextm.SharpSnmpLib;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Varya.Interfaces;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Client
{
    class VaryaCentralUnitPropViewModel : BasePropControlViewModel
    {
        /// <summary>
        /// Filled once from the SNMP VersionCode enum names and exposed unchanged as SNMPVersions.
        /// </summary>
        private ObservableCollection<string> snmpCollections = new ObservableCollection<string>();
        /// <summary>
        /// Starts empty, so ValidateSNMPVersion fails until a version is assigned.
        /// </summary>
        private string snmpVersion = "";
        private SNMPAgentKeyValue _selectedAgent;
        private ObservableCollection<SNMPAgentKeyValue> snmpAgents = new ObservableCollection<SNMPAgentKeyValue>();
        private Visibility agentVisibility;
        private int _snmptimeout;
        private int _asktimeout;
        /// <summary>
        /// Starts as a single space, which is not empty, so ValidateCommunity passes until a real
        /// value replaces it.
        /// </summary>
        private string community = " ";

        /// <summary>
        /// Editing constructor: the change handler is attached before the values are loaded, so
        /// each assignment below already runs its validation rule.
        /// </summary>
        public VaryaCentralUnitPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaCentralUnit ob) : base(navigator, torlaren, objs)
        {
            AgentVisibility = Visibility.Collapsed;

            AddRule("IP", () => ValidateDeviceIp());
            AddRule("SNMPVersion", () => ValidateSNMPVersion());
            AddRule("Port", () => ValidateDeviceIpPort());
            AddRule("SerialNumber", () => ValidateSerialNumber());
            AddRule("Community", () => ValidateCommunity());

            PropertyChanged += OnCentralPropertyChanged;
            fillSnmpVersions();

            MainObject = ob;
            MainObject = ob;
            SerialNumber = ob.SerialNumber;
            AccessCode = ob.CentralUnitAccessCode;
            SNMPVersion = ob.SNMPVersion;
            IP = ob.IP;
            Port = ob.Port;
            // A stored zero means no timeout was saved, so the defaults apply: SNMPTimeout 0
            // becomes 10000 ms and AskStateTimeout 0 becomes 3000 ms.
            SNMPTimeout = ob.SNMPTimeout != 0 ? ob.SNMPTimeout : 10000;
            AskTimeout = ob.AskStateTimeout != 0 ? ob.AskStateTimeout : 3000;
            Name = ob.Name;
            Community = ob.DecryptedCommunity;
            Bypass = ob.CentralUnitbypass;
            CentralNumber = ob.CentralUnitId;

            if (ob.SNMPDevices != null && ob.SNMPDevices.Any())
            {
                foreach (var device in ob.SNMPDevices)
                {
                    // Each entry is labelled with the translated "SNMP Agent" text plus the device
                    // id, for example device 5 gives "<translation> 5".
                    SNMPAgents.Add(new SNMPAgentKeyValue(Translation.dictionary.Instance["SNMP Agent"] + " " + device.DeviceId.ToString(), device));
                }
                if (ob.AgentId != 0)
                {
                    // FirstOrDefault yields null when no listed device has the stored AgentId,
                    // which is why the null check follows.
                    SelectedAgent = SNMPAgents.Where(x => x.Device.DeviceId == ob.AgentId).FirstOrDefault();
                }
                else
                {
                    SelectedAgent = SNMPAgents[0];
                }
                if (SelectedAgent != null)
                {
                    // The selected agent's community overrides the value loaded from the unit's
                    // DecryptedCommunity a few lines above.
                    Community = SelectedAgent.Device.DecryptedCommunityString;
                    SNMPTrapPort = SelectedAgent.Device.ExternDevicePort;
                    SNMPAgentPort = SelectedAgent.Device.DevicePort;
                }
                // Visible is also the switch that lets the change handler validate Community, so
                // units without agents never get a community error.
                AgentVisibility = Visibility.Visible;
            }
        }

        public string LabelTimeout => Translation.dictionary.Instance["AskStatePeriod"];
        public SNMPAgentKeyValue SelectedAgent
        {
            get => _selectedAgent;
            set
            {
                SetProperty(ref _selectedAgent, value);
            }
        }

        /// <summary>
        /// Rejects only null or empty; the message is a literal and is not passed through the
        /// translation dictionary.
        /// </summary>
        private RuleResult ValidateSNMPVersion()
        {
            if (string.IsNullOrEmpty(snmpVersion))
            {
                return new RuleResult("Version cannot be empty");
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Enum.GetNames returns the names ordered by enum value, and the new-object constructor
        /// takes the first of them as its default version.
        /// </summary>
        private void fillSnmpVersions()
        {
            var cmds = Enum.GetNames(typeof(VersionCode)).ToList();
            foreach (var pcd in cmds)
            {
                snmpCollections.Add(pcd);
            }
        }

        public Visibility AgentVisibility
        {
            get => agentVisibility;
            set
            {
                SetProperty(ref agentVisibility, value);
            }
        }

        public int SNMPTimeout
        {
            get => _snmptimeout;
            set
            {
                SetProperty(ref _snmptimeout, value);
            }
        }

        public int AskTimeout
        {
            get => _asktimeout;
            set
            {
                SetProperty(ref _asktimeout, value);
            }
        }

        /// <summary>
        /// New-object constructor. It sets defaults before attaching the change handler, so these
        /// assignments are not validated here. The SNMPVersion rule is not registered in this
        /// constructor.
        /// </summary>
        public VaryaCentralUnitPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs) : base(navigator, torlaren, objs)
        {
            AgentVisibility = Visibility.Collapsed;

            AddRule("IP", () => ValidateDeviceIp());
            AddRule("Port", () => ValidateDeviceIpPort());
            AddRule("SerialNumber", () => ValidateSerialNumber());
            AddRule("Community", () => ValidateCommunity());

            fillSnmpVersions();

            SNMPTimeout = 10000;

            AskTimeout = 3000;
            // FirstOrDefault guards against an empty enum; a null result leaves snmpVersion as the
            // empty string.
            var sn = snmpCollections.FirstOrDefault();
            if (sn != null)
            {
                SNMPVersion = sn;
            }

            PropertyChanged += OnCentralPropertyChanged;
        }

        public string SNMPVersion
        {
            get => snmpVersion;
            set
            {
                SetProperty(ref snmpVersion, value);
            }
        }

        public string LabelSerialNumber => Translation.dictionary.Instance["Serial number"];
        public string LabelAccessCode => Translation.dictionary.Instance["Access code"];
        public string LabelIP => Translation.dictionary.Instance["IP"];
        public string LabelPort => Translation.dictionary.Instance["Port"];
        public string LabelSNMPAgentPort => Translation.dictionary.Instance["SNMP Agent Port"];
        public string LabelSNMPTrapPort => Translation.dictionary.Instance["SNMP Trap Port"];
        public string LabelBypass => Translation.dictionary.Instance["Bypass"];
        public string LabelSNMPSettings => Translation.dictionary.Instance["SNMP settings"];
        public string LabelCentralSettings => Translation.dictionary.Instance["Central settings"];
        /// <summary>
        /// The " [ms]" suffix states the unit of SNMPTimeout, matching the 10000 and 3000 defaults.
        /// </summary>
        public string LabelSNMPTimeout => Translation.dictionary.Instance["SNMPTimeout"] + " [ms]";
        public string LabelSNMPVersion => Translation.dictionary.Instance["SNMP Version"];
        public string LabelSNMPAgent => Translation.dictionary.Instance["SNMP Agent"];
        /// <summary>
        /// Returns the same collection instance each time, so bindings see items added later.
        /// </summary>
        public ObservableCollection<string> SNMPVersions => snmpCollections;
        public ObservableCollection<SNMPAgentKeyValue> SNMPAgents => snmpAgents;

        /// <summary>
        /// Runs the base handler first, then re-validates only the property that changed. Names
        /// that match no branch are passed only to the base handler.
        /// </summary>
        private void OnCentralPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
            if (e.PropertyName == "IP")
            {
                Validate("IP");
            }
            if (e.PropertyName == "Port")
            {
                Validate("Port");
            }
            if (e.PropertyName == "SerialNumber")
            {
                Validate("SerialNumber");
            }
            if (e.PropertyName == "AccessCode")
            {
                Validate("AccessCode");
            }
            // Community is only required when agents exist; with agents collapsed, any value,
            // including empty, raises no error here.
            if (e.PropertyName == "Community" && AgentVisibility == Visibility.Visible)
            {
                Validate("Community");
            }
            // Copying the agent's values raises further change events, so setting Community here
            // in turn runs the Community check when agents are visible.
            if (e.PropertyName == "SelectedAgent")
            {
                if (SelectedAgent != null)
                {
                    SNMPTrapPort = SelectedAgent.Device.ExternDevicePort;
                    SNMPAgentPort = SelectedAgent.Device.DevicePort;
                    Community = SelectedAgent.Device.DecryptedCommunityString;
                }
            }
            if (e.PropertyName == "SNMPVersion")
            {
                Validate("SNMPVersion");
            }
        }

        /// <summary>
        /// Writes the edited values into MainObject and returns it cast to T, which is null if
        /// MainObject is not a T. Agent settings are written only when an agent is selected. The
        /// matching entry in SNMPDevices gets the same community and ports, so the unit and its
        /// device record agree.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            if (SelectedAgent != null)
            {
                (MainObject as VaryaCentralUnit).AgentId = SelectedAgent.Device.DeviceId;
                (MainObject as VaryaCentralUnit).DecryptedCommunity = Community;
                (MainObject as VaryaCentralUnit).AgentPort = SNMPAgentPort;
                (MainObject as VaryaCentralUnit).TrapPort = SNMPTrapPort;
                // Looks the device up by DeviceId in the unit's own list instead of using the
                // SelectedAgent instance.
                var dev = (MainObject as VaryaCentralUnit).SNMPDevices.Where(x=>x.DeviceId == SelectedAgent.Device.DeviceId).FirstOrDefault();
                if (dev != null)
                {
                    dev.DecryptedCommunityString = Community;
                    dev.DevicePort = SNMPAgentPort;
                    dev.ExternDevicePort = SNMPTrapPort;
                }
            }
            (MainObject as VaryaCentralUnit).SerialNumber = SerialNumber;
            (MainObject as VaryaCentralUnit).CentralUnitAccessCode = AccessCode;
            (MainObject as VaryaCentralUnit).IP = IP;
            (MainObject as VaryaCentralUnit).Port = Port;
            (MainObject as VaryaCentralUnit).CentralUnitId = CentralNumber;
            (MainObject as VaryaCentralUnit).Name = Name;
            (MainObject as VaryaCentralUnit).CentralUnitbypass = Bypass;
            (MainObject as VaryaCentralUnit).SNMPVersion = SNMPVersion;
            (MainObject as VaryaCentralUnit).SNMPTimeout = SNMPTimeout;
            (MainObject as VaryaCentralUnit).AskStateTimeout = AskTimeout;
            return MainObject as T;
        }

        private RuleResult ValidateDeviceIp()
        {
            var result = RuleResult.Valid;
            // Whitespace-only input such as the initial " " is treated as empty.
            if (string.IsNullOrEmpty(_ip) || string.IsNullOrWhiteSpace(_ip))
            {
                return new RuleResult(Translation.dictionary.Instance["IP Address must be not empty"]);
            }
            var deviceAddressRegex = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            var ipaddrMatch = deviceAddressRegex.Match(_ip);
            if (!ipaddrMatch.Success)
            {
                result = new RuleResult(Translation.dictionary.Instance["Enter the correct IP address"]);
            }
            else
            {
                SystemIP sys = null;
                IObvariaNetworkDevice nwd = null;
                // An address is rejected if any other network device or SystemIP already uses it,
                // regardless of port. When editing, the edited object's own Id is excluded so its
                // unchanged IP does not clash with itself.
                if (AppObjects != null)
                {
                    if (MainObject == null)
                        nwd = AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == _ip).Select(a => a as IObvariaNetworkDevice).FirstOrDefault();
                    else
                        nwd = AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == _ip && x.Id != MainObject.Id).Select(a => a as IObvariaNetworkDevice).FirstOrDefault();
                    if (MainObject == null)
                        sys = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip).Select(a => a as SystemIP).FirstOrDefault();
                    else
                        sys = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip && x.Id != MainObject.Id).Select(a => a as SystemIP).FirstOrDefault();
                }
                // One message covers both kinds of clash, so the user is not told which object
                // holds the address.
                if (sys != null || nwd != null)
                {
                    result = new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }
            return result;
        }

        private RuleResult ValidateSerialNumber()
        {
            // Empty or whitespace serial numbers are rejected first, which covers the initial " "
            // value.
            if (string.IsNullOrEmpty(_serialnumber) || string.IsNullOrWhiteSpace(_serialnumber))
            {
                return new RuleResult(Translation.dictionary.Instance["Serial number must be not empty"]);
            }

            // Uniqueness is checked only when MainObject is set; with no MainObject, only the
            // empty check applies.
            if (MainObject != null)
            {
                if (AppObjects != null)
                {
                    if (AppObjects.Where(x => x is IObvariaDevice && ((IObvariaDevice)x).SerialNumber == _serialnumber && x.Id != MainObject.Id).FirstOrDefault() != null)
                    {
                        return new RuleResult(Translation.dictionary.Instance["Device with this serial number already exists"]);
                    }
                }
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Accepts any text that int.TryParse reads as an Int32, for example "1234"; the initial "
        /// ", letters and values beyond the Int32 range fail.
        /// </summary>
        private RuleResult ValidateAccessCode()
        {
            var result = RuleResult.Valid;
            int number;
            bool success = int.TryParse(_accessCode, out number);
            if (!success)
            {
                result = new RuleResult(Translation.dictionary.Instance["Enter the correct access code number"]);
            }
            return result;
        }

        private RuleResult ValidateDeviceIpPort()
        {
            RuleResult result = RuleResult.Valid;
            // The range is inclusive, so 0 and 65535 pass and 65536 fails. Only an in-range port
            // goes on to the IP-and-port duplicate check.
            if (Port < 0 || Port > 65535)
            {
                result = new RuleResult(Translation.dictionary.Instance["Port number must be between 0 and 65535"]);
            }
            else
            {
                var deviceCredentialValidity = ValidateDeviceCredentials();
                if (deviceCredentialValidity != RuleResult.Valid)
                {
                    result = deviceCredentialValidity;
                }
            }
            return result;
        }

        private RuleResult ValidateDeviceCredentials()
        {
            if (AppObjects != null)
            {
                SystemIP acu1 = null;
                IObvariaNetworkDevice dev = null;
                if (MainObject == null)
                {
                    acu1 = (AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port)).FirstOrDefault() as SystemIP);
                }
                else
                {
                    acu1 = (AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id).FirstOrDefault() as SystemIP);
                }
                if (MainObject == null)
                {
                    dev = (AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == IP && ((IObvariaNetworkDevice)x).Port == Convert.ToInt32(Port)).FirstOrDefault() as IObvariaNetworkDevice);
                }
                else
                {
                    dev = (AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == IP && ((IObvariaNetworkDevice)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id).FirstOrDefault() as IObvariaNetworkDevice);
                }
                if (acu1 != null || dev != null)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }
            return RuleResult.Valid;
        }

        public string LabelPassword => Translation.dictionary.Instance["Password"];
        public string Community
        {
            get
            {
                return community;
            }

            set
            {
                SetProperty(ref community, value);
            }
        }

        /// <summary>
        /// 161 is the standard SNMP agent port; it stays in use until an agent's DevicePort
        /// replaces it.
        /// </summary>
        private int _snmpAgentPort = 161;
        public int SNMPAgentPort
        {
            get { return _snmpAgentPort; }
            set { SetProperty(ref _snmpAgentPort, value); }
        }

        /// <summary>
        /// 162 is the standard SNMP trap port; a selected agent's ExternDevicePort replaces it.
        /// </summary>
        private int _snmpTrapPort = 162;
        public int SNMPTrapPort
        {
            get { return _snmpTrapPort; }
            set { SetProperty(ref _snmpTrapPort, value); }
        }

        /// <summary>
        /// Creates a fresh unit from Name, IP and Port only when the base reports no validation
        /// errors; otherwise MainObject is left as it was.
        /// </summary>
        public void CreateCentral()
        {
            if (!HasErrors)
                MainObject = new VaryaCentralUnit(Name, IP, Port);
        }

        public override void InitData()
        {
            base.InitData();
            if (MainObject == null)
            {
                IP = "127.0.0.1";
                Port = 0;
                Community = "";
            }
        }
        /// <summary>
        /// Checks the backing field; an empty string fails, but the initial single space passes.
        /// </summary>
        private RuleResult ValidateCommunity()
        {
            RuleResult result = RuleResult.Valid;
            if (string.IsNullOrEmpty(community))
            {
                result = new RuleResult(Translation.dictionary.Instance["Password must be not empty"]);
            }
            return result;
        }

        private string _serialnumber = " ";
        public string SerialNumber
        {
            get { return _serialnumber; }
            set { SetProperty(ref _serialnumber, value); }
        }

        private string _accessCode = " ";
        public string AccessCode
        {
            get { return _accessCode; }
            set { SetProperty(ref _accessCode, value); }
        }

        private string _ip = " ";
        public string IP
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value); }
        }

        private int _port;
        public int Port
        {
            get { return _port; }
            set { SetProperty(ref _port, value); }
        }

        private int _number;
        public int CentralNumber
        {
            get { return _number; }
            set { SetProperty(ref _number, value); }
        }
        private int _bypass;
        public int Bypass
        {
            get { return _bypass; }
            set
            {
                SetProperty(ref _bypass, value);
            }
        }
        string bypassText = " ";
        /// <summary>
        /// Only 1 maps to the translated "Yes"; 0 and every other value show "No".
        /// </summary>
        public string BypassText => Bypass == 1 ? Translation.dictionary.Instance["Yes"] : Translation.dictionary.Instance["No"];

        /// <summary>
        /// Always returns Int32.MaxValue (2147483647).
        /// </summary>
        public int MaxNumber
        {
            get { return Int32.MaxValue; }
        }
    }
}
