/*
 * Backs an editor for an ObvariaCentralUnit. One constructor loads an existing unit's values into
 * bindable properties, the other starts a blank editor with defaults, and GetNewAppObject writes
 * the values back into MainObject. Validation rules are registered in the constructors and rerun
 * from OnCentralPropertyChanged when the matching property changes. IP, IP-plus-port and serial
 * number are checked for uniqueness against AppObjects, with the edited object excluded by Id.
 * When the unit has SNMP devices, choosing an agent copies that device's ports and community into
 * the editor, and saving writes them back to both the unit and the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using Calsavex;
using Calsavex.NIS;
using Calsavex.NIS.Client;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Text.RegularExpressions;

using Microsoft.Win32;

using System.Security;
using Obvaria.Interfaces;
using Lextm.SharpSnmpLib;
using Calsavex.NIS.Client.ViewModels;
using Translation;

namespace Calsavex.NIS.Client
{
    class ObvariaCentralUnitPropViewModel : BasePropControlViewModel
    {

               
       
        /// <summary>
        /// Editing constructor: copies the stored unit into the editor properties and, if the unit
        /// lists SNMP devices, builds the agent list and preselects one.
        /// </summary>
        public ObvariaCentralUnitPropViewModel(INavigator navigator, Calsavex.NIS.Common.ITorlaren torlaren, List<AppObject> objs, ObvariaCentralUnit ob) : base(navigator, torlaren, objs)
        {
            AgentVisibility = Visibility.Collapsed;

            AddRule(nameof(IP), () => ValidateDeviceIp());
            AddRule(nameof(SNMPVersion), () => ValidateSNMPVersion());
            AddRule(nameof(Port), () => ValidateDeviceIpPort());
            AddRule(nameof(SerialNumber), () => ValidateSerialNumber());
            AddRule(nameof(Community), () => ValidateCommunity());

           

            // The handler is attached before any value is copied in, so each copy below that
            // raises PropertyChanged already goes through the validation and agent logic in
            // OnCentralPropertyChanged.
            PropertyChanged += OnCentralPropertyChanged;

            fillSnmpVersions();

           

            MainObject = ob;
            MainObject = ob;
            SerialNumber = ob.SerialNumber;
            AccessCode = ob.CentralUnitAccessCode;
            SNMPVersion = ob.SNMPVersion;
            IP = ob.IP;
            Port = ob.Port;
            // A stored 0 counts as unset and is replaced by a default. For example, a stored
            // SNMPTimeout of 0 becomes 10000 (milliseconds, per LabelSNMPTimeout), and a stored
            // 2500 is kept.
            if (ob.SNMPTimeout != 0)
            {
                SNMPTimeout = ob.SNMPTimeout;
            }
            else
            {
                SNMPTimeout = 10000;
            }
            // The three ask-state timeouts use the same rule as SNMPTimeout: zero falls back to 3
            // and any other stored value is kept.
            if (ob.AskStateTimeout != 0)
            {
                AskTimeout = ob.AskStateTimeout;
            }
            else
            {
                AskTimeout = 3;
            }
            if (ob.AskStateZonesTimeout != 0)
            {
                AskTimeoutZones = ob.AskStateZonesTimeout;
            }
            else
            {
                AskTimeoutZones = 3;
            }
            if (ob.AskStateDetectorsTimeout != 0)
            {
                AskTimeoutDetector = ob.AskStateDetectorsTimeout;
            }
            else
            {
                AskTimeoutDetector = 3;
            }

            Name = ob.Name;
            Community = ob.DecryptedCommunity;
            Bypass = ob.CentralUnitbypass;
            CentralNumber = ob.CentralUnitId;

            // Agents are offered only when the unit has at least one SNMP device, so a null or
            // empty SNMPDevices leaves the list empty and the agent controls collapsed.
            if (ob.SNMPDevices != null && ob.SNMPDevices.Any())
            {
                foreach (var device in ob.SNMPDevices)
                {
                    // The display text is the translated "SNMP Agent" label followed by the device
                    // id. For example, DeviceId 4 gives the label text plus " 4".
                    snmpAgents.Add(new ObvariaSNMPAgentKeyValue(dictionary.Instance["SNMP Agent"] + " " + device.DeviceId.ToString(), device));
                }

                // An AgentId of 0 means no agent was stored, so the first agent is chosen;
                // indexing [0] is reached only after Any() succeeded. A stored id that matches no
                // device yields null from FirstOrDefault.
                if(ob.AgentId!=0)
                {
                    SelectedAgent = snmpAgents.Where(x => x.Device.DeviceId == ob.AgentId).FirstOrDefault();
                }
                else
                {
                    SelectedAgent = snmpAgents[0];
                }


                // This repeats the copy the SelectedAgent handler performs, so the editor shows
                // the agent's community and ports even on this first selection. A null selection
                // leaves the unit's own community from above.
                if (SelectedAgent != null)
                {
                    Community = SelectedAgent.Device.DecryptedCommunityString;
                    SNMPTrapPort = SelectedAgent.Device.ExternDevicePort;
                    SNMPAgentPort = SelectedAgent.Device.DevicePort;
                }

                // Visible agent controls also switch on Community validation in
                // OnCentralPropertyChanged.
                AgentVisibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Label properties look the text up in dictionary.Instance on every get, so bindings show
        /// the current translation.
        /// </summary>
        public string LabelTimeout
        {
            get
            {
                return dictionary.Instance["AskStatePeriodInSec"];
            }

        }
        public string LabelTimeoutZones
        {
            get
            {
                return dictionary.Instance["AskTimeoutZones"];
            }

        }
        public string LabelTimeoutDetectors
        {
            get
            {
                return dictionary.Instance["AskTimeoutDetector"];
            }

        }

        /// <summary>
        /// Setting this raises the SelectedAgent branch of OnCentralPropertyChanged, which
        /// overwrites SNMPTrapPort, SNMPAgentPort and Community with the chosen device's values.
        /// </summary>
        ObvariaSNMPAgentKeyValue _selectedAgent;
        public ObvariaSNMPAgentKeyValue SelectedAgent
        {
            get => _selectedAgent;
            set
            {
                SetProperty(ref _selectedAgent, value);
            }
        }

        

        /// <summary>
        /// Only an empty or null version fails; the value is otherwise expected to be one of the
        /// names in SNMPVersions.
        /// </summary>
        private RuleResult ValidateSNMPVersion()
        {
            RuleResult result = RuleResult.Valid;
            if (string.IsNullOrEmpty(snmpVersion))
            {
                result = new RuleResult("Version cannot be empty");
            }
            return result;
        }


        /// <summary>
        /// Fills SNMPVersions with the names of VersionCode, which Enum.GetNames returns ordered by
        /// their underlying values. It is called once per constructor; a second call would add
        /// duplicate entries.
        /// </summary>
        void fillSnmpVersions()
        {
            var list = Enum.GetNames(typeof(VersionCode)).ToList();
            foreach (var l in list)
                snmpCollections.Add(l);
        }

        Visibility agentVisibility;
        public Visibility AgentVisibility
        {
            get => agentVisibility;
            set
            {
                SetProperty(ref agentVisibility, value);
            }
        }

        int _snmptimeout;
        public int SNMPTimeout
        {
            get => _snmptimeout;
            set
            {
                SetProperty(ref _snmptimeout, value);
            }
        }

        int _asktimeout;
        public int AskTimeout
        {
            get => _asktimeout;
            set
            {
                SetProperty(ref _asktimeout, value);
            }
        }

        int _asktimeoutZones;
        public int AskTimeoutZones
        {
            get => _asktimeoutZones;
            set
            {
                SetProperty(ref _asktimeoutZones, value);
            }
        }

        int _asktimeoutDetector;
        public int AskTimeoutDetector
        {
            get => _asktimeoutDetector;
            set
            {
                SetProperty(ref _asktimeoutDetector, value);
            }
        }
       
        /// <summary>
        /// Creation constructor: MainObject is left unset, so the uniqueness checks compare against
        /// every object in AppObjects. AskTimeoutZones and AskTimeoutDetector keep 0 here, while
        /// SNMPTimeout and AskTimeout get the same defaults as for a stored zero.
        /// </summary>
        public ObvariaCentralUnitPropViewModel(INavigator navigator, Calsavex.NIS.Common.ITorlaren torlaren, List<AppObject> objs) : base(navigator, torlaren, objs)
        {
            AgentVisibility = Visibility.Collapsed;

            AddRule(nameof(IP), () => ValidateDeviceIp());
            AddRule(nameof(Port), () => ValidateDeviceIpPort());
            AddRule(nameof(SerialNumber), () => ValidateSerialNumber());
            AddRule(nameof(Community), () => ValidateCommunity());

            fillSnmpVersions();
            SNMPTimeout = 10000;
            AskTimeout = 3;



            // The first VersionCode name becomes the default version; version is null only if the
            // enum has no names.
            string version = snmpCollections.FirstOrDefault();
            if (version != null)
            {
                SNMPVersion = version;
            }

            // The handler is attached after the defaults are set, so these initial assignments do
            // not trigger validation through it.
            PropertyChanged += OnCentralPropertyChanged;
        }

        string snmpVersion = "";
        public string SNMPVersion
        {
            get => snmpVersion;
            set
            {
                SetProperty(ref snmpVersion, value);
            }
        }

        public string LabelSerialNumber
        {
            get
            {
                return dictionary.Instance["Serial number"];
            }
        }

        public string LabelAccessCode
        {
            get
            {
                return dictionary.Instance["Access code"];
            }
        }

        public string LabelIP
        {
            get
            {
                return dictionary.Instance["IP"];
            }
        }

        public string LabelPort
        {
            get
            {
                return dictionary.Instance["Port"];
            }
        }
        public string LabelSNMPAgentPort
        {
            get
            {
                return dictionary.Instance["SNMP Agent Port"];
            }
        }
        public string LabelSNMPTrapPort
        {
            get
            {
                return dictionary.Instance["SNMP Trap Port"];
            }
        }

        public string LabelBypass
        {
            get
            {
                return dictionary.Instance["Bypass"];
            }
        }

        public string LabelSNMPSettings
        {
            get
            {
                return dictionary.Instance["SNMP settings"];
            }
        }

        public string LabelCentralSettings
        {
            get
            {
                return dictionary.Instance["Central settings"];
            }
        }
        public string LabelAskSettings
        {
            get
            {
                return dictionary.Instance["LabelAskSettings"];
            }
        }




        public string LabelSNMPTimeout
        {
            get
            {
                // The unit suffix is appended after translation, so it stays " [ms]" in every
                // language.
                return dictionary.Instance["SNMPTimeout"] + " [ms]";
            }
        }

        public string LabelSNMPVersion
        {
            get
            {
                return dictionary.Instance["SNMP Version"];
            }
        }


        public string LabelSNMPAgent
        {
            get
            {
                return dictionary.Instance["SNMP Agent"];
            }
        }




        /// <summary>
        /// Both collections are created at declaration, so they exist before either constructor
        /// body fills them.
        /// </summary>
        ObservableCollection<string> snmpCollections = new ObservableCollection<string>();
        public ObservableCollection<string> SNMPVersions
        {
            get => snmpCollections;

        }


        ObservableCollection<ObvariaSNMPAgentKeyValue> snmpAgents = new ObservableCollection<ObvariaSNMPAgentKeyValue>();
        public ObservableCollection<ObvariaSNMPAgentKeyValue> SNMPAgents { get => snmpAgents; }



        /// <summary>
        /// Forwards every change to the base OnPropertyNameChanged first, then revalidates only the
        /// property that changed.
        /// </summary>
        void OnCentralPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
            if (e.PropertyName.Equals(nameof(IP)))
            {

                Validate(nameof(IP));
            }
            if (e.PropertyName.Equals(nameof(Port)))
            {
                Validate(nameof(Port));
            }
            if (e.PropertyName.Equals(nameof(SerialNumber)))
            {
                Validate(nameof(SerialNumber));
            }
            if (e.PropertyName.Equals(nameof(AccessCode)))
            {
                Validate(nameof(AccessCode));
            }
            // Community is validated only while the agent controls are visible, so a unit without
            // SNMP devices is never required to have a community.
            if (e.PropertyName.Equals(nameof(Community)))
            {
                if (AgentVisibility == Visibility.Visible)
                {
                    Validate(nameof(Community));
                }
            }
            // Choosing another agent replaces the editor's ports and community with that device's
            // values, discarding any edits made for the previous agent. Assigning Community here
            // comes back through this handler for its own validation.
            if (e.PropertyName.Equals(nameof(SelectedAgent)))
            {
                if (SelectedAgent != null)
                {
                    SNMPTrapPort = SelectedAgent.Device.ExternDevicePort;
                    SNMPAgentPort = SelectedAgent.Device.DevicePort;
                    Community = SelectedAgent.Device.DecryptedCommunityString;
                }



            }
            if (e.PropertyName.Equals(nameof(SNMPVersion)))
            {
                Validate(nameof(SNMPVersion));
            }

        }



        /// <summary>
        /// Writes the editor values into the existing MainObject and returns that same instance, so
        /// it must be set and be an ObvariaCentralUnit or the casts throw. Agent fields are written
        /// only when an agent is selected; otherwise the unit keeps its stored agent id, ports and
        /// community.
        /// </summary>
        public override T GetNewAppObject<T>()
        {

            if (SelectedAgent != null)
            {
                ((ObvariaCentralUnit)MainObject).AgentId = SelectedAgent.Device.DeviceId;
                ((ObvariaCentralUnit)MainObject).DecryptedCommunity = Community;
                ((ObvariaCentralUnit)MainObject).AgentPort = SNMPAgentPort;
                ((ObvariaCentralUnit)MainObject).TrapPort = SNMPTrapPort;






                // Besides the unit fields, the matching entry in SNMPDevices (found by DeviceId)
                // gets the same community and ports, so the device list agrees with the agent
                // fields written above. A device that is no longer in the list is skipped.
                var agent = ((ObvariaCentralUnit)MainObject).SNMPDevices.Where(x => x.DeviceId == SelectedAgent.Device.DeviceId).FirstOrDefault();
                if (agent != null)
                {
                    agent.DecryptedCommunityString = Community;
                    agent.DevicePort = SNMPAgentPort;
                    agent.ExternDevicePort = SNMPTrapPort;
                }
            }


            ((ObvariaCentralUnit)MainObject).SerialNumber = SerialNumber;
            ((ObvariaCentralUnit)MainObject).CentralUnitAccessCode = AccessCode;
            ((ObvariaCentralUnit)MainObject).IP = IP;
            ((ObvariaCentralUnit)MainObject).Port = Port;
            ((ObvariaCentralUnit)MainObject).CentralUnitId = CentralNumber;
            ((ObvariaCentralUnit)MainObject).Name = Name;
            ((ObvariaCentralUnit)MainObject).CentralUnitbypass = Bypass;
            ((ObvariaCentralUnit)MainObject).SNMPVersion = SNMPVersion;
            ((ObvariaCentralUnit)MainObject).SNMPTimeout = this.SNMPTimeout;
            ((ObvariaCentralUnit)MainObject).AskStateZonesTimeout = this.AskTimeoutZones;
            ((ObvariaCentralUnit)MainObject).AskStateDetectorsTimeout = this.AskTimeoutDetector;
            ((ObvariaCentralUnit)MainObject).AskStateTimeout = this.AskTimeout;



            // The as cast returns null if MainObject is not a T.
            return MainObject as T;
        }

        /// <summary>
        /// Checks in order: not blank, a dotted IPv4 address, then no other network device or
        /// SystemIP in AppObjects using the same address, whatever its port. The first failure is
        /// returned at once.
        /// </summary>
        RuleResult ValidateDeviceIp()
        {
            RuleResult result = RuleResult.Valid;
            if (string.IsNullOrEmpty(_ip) || string.IsNullOrWhiteSpace(_ip))
            {
                return new RuleResult(dictionary.Instance["IP Address must be not empty"]);
            }
            var regex = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!regex.Match(_ip).Success)
            {
                return new RuleResult(dictionary.Instance["Enter the correct IP address"]);
            }

            SystemIP ob;
            IObvariaNetworkDevice central = null;
            // Without AppObjects the duplicate check is skipped and a well-formed address is
            // valid. When editing, the unit itself is excluded by Id, so its own stored address
            // does not clash.
            if (AppObjects != null)
            {
                if (MainObject == null)
                {
                    central = AppObjects.Where(x => (x is IObvariaNetworkDevice) && ((IObvariaNetworkDevice)x).IP == _ip).Select(a => a as IObvariaNetworkDevice).FirstOrDefault();
                }
                else
                {
                    central = AppObjects.Where(x => (x is IObvariaNetworkDevice) && ((IObvariaNetworkDevice)x).IP == _ip && x.Id != this.MainObject.Id).Select(a => a as IObvariaNetworkDevice).FirstOrDefault();
                }


                if (MainObject == null)
                {
                    ob = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip).Select(a => a as SystemIP).FirstOrDefault();
                }
                else
                {
                    ob = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip && x.Id != this.MainObject.Id).Select(a => a as SystemIP).FirstOrDefault();
                }


                if (ob != null || central != null)
                {
                    result = new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);

                }
            }
            return result;
        }


        /// <summary>
        /// While creating (MainObject null), only blankness is checked; the duplicate-serial search
        /// runs only when editing and matches any IObvariaDevice except the edited one.
        /// </summary>
        RuleResult ValidateSerialNumber()
        {
            RuleResult result = RuleResult.Valid;
            if (string.IsNullOrEmpty(_serialnumber) || string.IsNullOrWhiteSpace(_serialnumber))
            {
                result = new RuleResult(dictionary.Instance["Serial number must be not empty"]);
            }

            else if (MainObject != null && AppObjects != null)
            {
                var dev = AppObjects.Where(x => x is IObvariaDevice && ((IObvariaDevice)x).SerialNumber == _serialnumber && x.Id != MainObject.Id).FirstOrDefault();
                if (dev != null)
                {
                    result = new RuleResult(dictionary.Instance["Device with this serial number already exists"]);

                }
            }
            return result;
        }


        RuleResult ValidateAccessCode()
        {
            RuleResult result = RuleResult.Valid;
            int accessCodeNumber = 0;
            if (!Int32.TryParse(_accessCode, out accessCodeNumber))
            {
                result = new RuleResult(dictionary.Instance["Enter the correct access code number"]);
            }
            return result;
        }

        /// <summary>
        /// The range is inclusive: 0 and 65535 pass, and 70000 fails without reaching the
        /// credential check.
        /// </summary>
        RuleResult ValidateDeviceIpPort()
        {
            RuleResult result = RuleResult.Valid;
            if (Port < 0 || Port > 65535)
            {
                result = new RuleResult(dictionary.Instance["Port number must be between 0 and 65535"]);
            }
            else
            {
                result = ValidateDeviceCredentials();
            }
            return result;
        }

        RuleResult ValidateDeviceCredentials()
        {
            if (AppObjects != null)
            {
                SystemIP ob;
                if (MainObject == null)
                {
                    ob = (SystemIP)AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port)).FirstOrDefault();
                }
                else
                {
                    ob = (SystemIP)AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port) && x.Id != this.MainObject.Id).FirstOrDefault();
                }

                IObvariaNetworkDevice central;
                if (MainObject == null)
                {
                    central = (IObvariaNetworkDevice)AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == IP && ((IObvariaNetworkDevice)x).Port == Convert.ToInt32(Port)).FirstOrDefault();
                }
                else
                {
                    central = (IObvariaNetworkDevice)AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == IP && ((IObvariaNetworkDevice)x).Port == Convert.ToInt32(Port) && x.Id != this.MainObject.Id).FirstOrDefault();
                }

                if (ob != null || central != null)
                {
                    return new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// These string fields start as a single space, so a new editor fails the blank checks on
        /// IP and serial number until real values are entered.
        /// </summary>
        string _serialnumber = " ";
        public string SerialNumber
        {
            get => _serialnumber;
            set
            {
                SetProperty(ref _serialnumber, value);
            }
        }


        string _accessCode = " ";
        public string AccessCode
        {
            get => _accessCode;
            set
            {
                SetProperty(ref _accessCode, value);
            }
        }

        string _ip = " ";
        public string IP
        {
            get => _ip;
            set
            {
                SetProperty(ref _ip, value);
            }
        }

        int _port;
        public int Port
        {
            get => _port;
            set
            {
                SetProperty(ref _port, value);
            }
        }

        int _number;
        public int CentralNumber
        {
            get => _number;
            set
            {
                SetProperty(ref _number, value);
            }
        }

        int _bypass;
        public int Bypass
        {
            get => _bypass;
            set
            {
                SetProperty(ref _bypass, value);
            }
        }

        public string LabelPassword
        {
            get
            {
                return dictionary.Instance["Password"];
            }
        }

        /// <summary>
        /// A single-space community passes ValidateCommunity, which rejects only null or empty
        /// text.
        /// </summary>
        string community = " ";
        public string Community
        {
            get => community;
            set
            {
                SetProperty(ref community, value);
            }
        }
        string bypassText = " ";
        /// <summary>
        /// Defaults are the standard SNMP ports, 161 for agent requests and 162 for traps, and are
        /// used until an agent's own ports are copied in.
        /// </summary>
        int _snmpAgentPort = 161;
        public int SNMPAgentPort
        {
            get => _snmpAgentPort;
            set
            {
                SetProperty(ref _snmpAgentPort, value);
            }
        }

        int _snmpTrapPort = 162;
        public int SNMPTrapPort
        {
            get => _snmpTrapPort;
            set
            {
                SetProperty(ref _snmpTrapPort, value);
            }
        }

        /// <summary>
        /// Creates the unit only when no validation errors are present; otherwise MainObject stays
        /// as it was. Only Name, IP and Port are passed, and GetNewAppObject fills in the rest, so
        /// a new unit needs this call before GetNewAppObject.
        /// </summary>
        public void CreateCentral()
        {
            if (!HasErrors)
            {
                MainObject = new ObvariaCentralUnit(Name, IP, Port);
            }
        }

        

        /// <summary>
        /// Runs the base initialisation first, then for a new unit sets a loopback address, which
        /// passes the IP format rule, port 0, which is within range, and an empty community.
        /// </summary>
        public override void InitData()
        {
            base.InitData();
            if (this.MainObject == null)
            {
                IP = "127.0.0.1";
                Port = 0;
                Community = "";
            }
        }

        RuleResult ValidateCommunity()
        {
            RuleResult result = RuleResult.Valid;
            if (string.IsNullOrEmpty(community) )
            {
                result = new RuleResult(dictionary.Instance["Password must be not empty"]);
            }
            
            return result;
        }

        /// <summary>
        /// Only a Bypass value of exactly 1 shows "Yes"; 0 and every other value show "No".
        /// </summary>
        public string BypassText
        { get
            {
                if (Bypass == 1)
                {
                    return dictionary.Instance["Yes"];
                }
                return dictionary.Instance["No"];
            }
        }
        /// <summary>
        /// Gives int.MaxValue as the upper bound for numeric inputs bound to it.
        /// </summary>
        public int MaxNumber
        { get
            {
                return int.MaxValue;
            }
        }
    }
}
