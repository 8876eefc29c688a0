/*
 * Edits the settings of one Kantech REST server object: login, password, IP address or domain,
 * port, protocol, timeout and two polling periods, each checked by a validation rule. The
 * constructor registers the rules once, and a PropertyChanged handler re-runs the matching rule
 * whenever one of those properties changes, so errors follow the user's input. Once MainObject is
 * set, most setters also write the new value straight onto it. For a new server, CreateCentral
 * builds MainObject and ConnectionParameters from the fields when there are no errors;
 * GetNewAppObject then copies every field onto MainObject and calls InitializeCommunication, so
 * both must be set before it runs.
 */
using IntegrationsCommunication.REST.KantechCommunication;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Translation;

namespace Calsavex.NIS.Client
{
    class KantechRestPropViewModel : BasePropControlViewModel
    {
        private string _login;
        private string _pass;
        private string _ipAddress;
        private string _protocol;
        private string _port;
        private string _statePeriod;
        private string _eventPeriod;
        private IPAddress Ip;
        private bool isnew = false;
        private string domain;
        private KantechBaseRestParam connectionParameters;
        /// <summary>
        /// Choices offered for ConnectBy, each pairing a connection mode with its translated text;
        /// the constructor fills it with the IP and Domain entries.
        /// </summary>
        public ObservableCollection<Tuple<KantechConnectBy, string>> AvaliableConnectionWays { get { return _avaliableConnectionWays; } set { SetProperty(ref _avaliableConnectionWays, value); } }
        private List<string> _avaliableProtocols = new List<string>() { "http", "https" };
        private ObservableCollection<Tuple<KantechConnectBy, string>> _avaliableConnectionWays = new ObservableCollection<Tuple<KantechConnectBy, string>>();
        /// <summary>
        /// Character counts of the translated field labels, gathered once in the constructor and
        /// read by MaxLabelWidth.
        /// </summary>
        private List<int> LabelWidth = new List<int>();
        /// <summary>
        /// Starts in IP mode with the untranslated description text, unlike the translated entries
        /// placed in AvaliableConnectionWays.
        /// </summary>
        private Tuple<KantechConnectBy, string> connectBy = new Tuple<KantechConnectBy, string>(KantechConnectBy.IP, EnumHelper.Description(KantechConnectBy.IP));
        private int timeout = KantechRestStaticClass.DefaultConnectionTimeout;
        /// <summary>
        /// The base's MainObject, seen as the Kantech REST server this editor works on.
        /// </summary>
        public new KantechRestServer MainObject { get => base.MainObject as KantechRestServer; set => base.MainObject = value; }
        /// <summary>
        /// Base constructor for both the new-server and edit cases; the edit constructor chains
        /// here before copying the server's values.
        /// </summary>
        public KantechRestPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs) : base(navigator, torlaren, objs)
        {
            LabelWidth.Add(LabelName.Length);
            LabelWidth.Add(LabelLogin.Length);
            LabelWidth.Add(LabelPassword.Length);
            LabelWidth.Add(LabelIP.Length);
            LabelWidth.Add(LabelPort.Length);
            LabelWidth.Add(LabelProtocol.Length);
            LabelWidth.Add(LabelStatePeriod.Length);
            LabelWidth.Add(LabelEventPeriod.Length);
            LabelWidth.Add(LabelDomain.Length);
            // Assigns the field directly, so "http" becomes the starting protocol without raising
            // PropertyChanged or touching MainObject.
            _protocol = AvaliableProtocols.FirstOrDefault();
            // The rules must be registered before any Validate call or property change below,
            // because the change handler looks them up by property name.
            InitializeRules();
            AvaliableConnectionWays = new ObservableCollection<Tuple<KantechConnectBy, string>>();
            AvaliableConnectionWays.Add(new Tuple<KantechConnectBy, string>(KantechConnectBy.IP, dictionary.Instance[EnumHelper.Description(KantechConnectBy.IP)]));
            AvaliableConnectionWays.Add(new Tuple<KantechConnectBy, string>(KantechConnectBy.Domain, dictionary.Instance[EnumHelper.Description(KantechConnectBy.Domain)]));
        }
        public bool IsNew
        {
            get
            {
                return isnew;
            }
            set
            {
                SetProperty(ref isnew, value);    
            }
        }
        public Tuple<KantechConnectBy, string> ConnectBy
        {
            get
            {
                return connectBy;
            }
            set
            {
                // IPVisible depends on the mode, so its change is raised by hand; both address
                // rules are re-run because each one only checks its own mode.
                SetProperty(ref connectBy, value);
                OnPropertyChanged(nameof(IPVisible));
                Validate(nameof(IpAddress));
                Validate(nameof(Domain));
                // Clearing the field of the unused mode raises PropertyChanged, which re-validates
                // it; the rule then passes because the mode no longer matches.
                if (connectBy?.Item1 == KantechConnectBy.Domain)
                    IpAddress = "";
                else if (connectBy != null)
                    Domain = "";
            }
        }
        /// <summary>
        /// False when no mode is chosen; true only in IP mode.
        /// </summary>
        public bool IPVisible
        {
            get
            {
                if (ConnectBy == null)
                    return false;
                return ConnectBy.Item1 == KantechConnectBy.IP;
            }
        }
        /// <summary>
        /// Edit constructor: loads an existing server's values into the editable fields.
        /// </summary>
        public KantechRestPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, KantechRestServer s) : this(navigator, torlaren, objs)
        {
            // MainObject is set first, so every setter below also writes its value back onto s; in
            // Domain mode the later ConnectBy assignment clears IpAddress and that empty value
            // reaches s.IP too.
            MainObject = s;
            Name = s.Name;
            IpAddress = s.IP;
            Domain = s.Domain;
            Port = s.Port.ToString();
            Protocol = s.Protocol;
            Login = s.Login;
            Timeout = s.Timeout;
            Password = s.DecryptedPassword;
            // A stored period of 0 is shown as "1000"; for example AskEventPeriod 0 gives "1000",
            // while 500 gives "500".
            EventPeriodOfTime = s.AskEventPeriod == 0 ? "1000" : s.AskEventPeriod.ToString();
            StatePeriodOfTime = s.AskPeriod == 0 ? "1000" : s.AskPeriod.ToString();
            // Connection parameters are rebuilt from the loaded fields so GetNewAppObject has an
            // object to update later.
            ConnectionParameters = new KantechBaseRestParam(s.ConnectionWay, IpAddress, Domain, Convert.ToInt32(Port), Protocol);
            ConnectionParameters.Timeout = Timeout;
            ConnectionParameters.Login = Login;
            ConnectionParameters.Password = Password;
            ConnectionParameters.UseDateTimeFormatOnLogin = s.UseDateTimeFormatOnLogin;
            // Prefers the matching translated entry from the list; a new tuple is built only for a
            // mode that is neither IP nor Domain.
            var connect = AvaliableConnectionWays.Where(x => x.Item1 == s.ConnectionWay).FirstOrDefault();
            if (connect != null)
                ConnectBy = connect;
            else
                ConnectBy = new Tuple<KantechConnectBy, string>(s.ConnectionWay, dictionary.Instance[EnumHelper.Description(s.ConnectionWay)]);

        }
        /// <summary>
        /// Longest label length; it never sees an empty list because the constructor always adds
        /// nine entries.
        /// </summary>
        public int MaxLabelWidth => LabelWidth.Max();
        public bool IsValidationError => HasErrors;

        /// <summary>
        /// Copies every edited field onto MainObject and restarts its communication, so MainObject
        /// and ConnectionParameters must be non-null: either the edit constructor ran or
        /// CreateCentral succeeded.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            ConnectionParameters.Login = Login;
            ConnectionParameters.Password = Password;
            ConnectionParameters.Protocol = Protocol;
            MainObject.Name = Name;
            MainObject.IP = IpAddress;
            // Convert.ToInt32 throws on text that is not a number, so this relies on the port rule
            // having passed.
            MainObject.Port = Convert.ToInt32(Port);
            MainObject.Protocol = Protocol;
            MainObject.Domain = Domain;
            MainObject.ConnectionWay = ConnectBy.Item1;
            MainObject.Login = Login;
            MainObject.Timeout = Timeout;
            MainObject.DecryptedPassword = Password;
            MainObject.AskEventPeriod = Convert.ToInt32(EventPeriodOfTime);
            MainObject.AskPeriod = Convert.ToInt32(StatePeriodOfTime);
            // The login date-format flag is taken from ConnectionParameters, which this editor
            // never changes.
            MainObject.UseDateTimeFormatOnLogin = ConnectionParameters.UseDateTimeFormatOnLogin;
            MainObject.InitializeCommunication();
            return MainObject as T;
        }
        /// <summary>
        /// Lets the base handle the change first, then re-runs only the rule of the property that
        /// changed; Protocol and Timeout have no rule here.
        /// </summary>
        private void OnKantechValuesChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
            if (e.PropertyName == "IpAddress")
                Validate(nameof(IpAddress));
            if (e.PropertyName == "Login")
                Validate(nameof(Login));
            if (e.PropertyName == "Password")
                Validate(nameof(Password));
            if (e.PropertyName == "Port")
                Validate(nameof(Port));
            if (e.PropertyName == "EventPeriodOfTime")
                Validate(nameof(EventPeriodOfTime));
            if (e.PropertyName == "StatePeriodOfTime")
                Validate(nameof(StatePeriodOfTime));
            if (e.PropertyName == "Domain")
                Validate(nameof(Domain));
        }
        public string Error { get; set; }
        #region Labels
        public string LabelIP => dictionary.Instance["IP"];
        public string LabelPort => dictionary.Instance["Port"];
        public string LabelProtocol => dictionary.Instance["Protocol"];
        public string LabelLogin => dictionary.Instance["Login"];
        public string LabelDomain => dictionary.Instance["Domain"];
        public string LabelPassword => dictionary.Instance["Password"];
        public string LabelEventPeriod => dictionary.Instance["AskEventPeriod"];
        public string LabelStatePeriod => dictionary.Instance["AskStatePeriod"];
        public string LabelConnection => dictionary.Instance["ConnectionWay"];

        public string Domain
        {
            get
            {
                return domain;
            }
            set
            {
                SetProperty(ref domain, value);
            }
        }
        #endregion
        #region Source
        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                // The value is written onto the server only when SetProperty reports a change and
                // a server is attached.
                if (SetProperty(ref _login, value) && MainObject != null)
                    MainObject.Login = value;
            }
        }
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                if (SetProperty(ref timeout, value) && MainObject != null)
                    MainObject.Timeout = value;
            }
        }
        public string Password
        {
            get
            {
                return _pass;
            }
            set
            {
                if (SetProperty(ref _pass, value) && MainObject != null)
                    MainObject.DecryptedPassword = value;
            }
        }
        public string IpAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                if (SetProperty(ref _ipAddress, value) && MainObject != null)
                    MainObject.IP = value;
            }
        }
        public string Protocol
        {
            get
            {
                return _protocol;
            }
            set
            {
                if (SetProperty(ref _protocol, value) && MainObject != null)
                    MainObject.Protocol = value;
            }
        }
        public List<string> AvaliableProtocols
        {
            get { return _avaliableProtocols; }
        }

        public string Port
        {
            get
            {
                return _port;
            }
            set
            {
                // Text that does not parse, such as "80a", stays in the field for the port rule to
                // flag, while MainObject.Port keeps its last good number.
                if (SetProperty(ref _port, value) && MainObject != null && int.TryParse(value, out int nPort))
                    MainObject.Port = nPort;
            }
        }
        public string StatePeriodOfTime
        {
            get
            {
                return _statePeriod;
            }
            set
            {
                // Unlike Port, this converts without TryParse, so with a server attached the value
                // has to be numeric.
                if (SetProperty(ref _statePeriod, value) && MainObject != null)
                    MainObject.AskPeriod = Convert.ToInt32(value);
            }
        }
        public string EventPeriodOfTime
        {
            get
            {
                return _eventPeriod;
            }
            set
            {
                if (SetProperty(ref _eventPeriod, value) && MainObject != null)
                    MainObject.AskEventPeriod = Convert.ToInt32(value);
            }
        }
        #endregion
        /// <summary>
        /// Prepares a new-server form; for an existing server the edit constructor has already
        /// filled everything in.
        /// </summary>
        public void LoadData()
        {
            if (MainObject == null)
            {
                // Shows the empty-field errors right away for fields that get no default value.
                Validate(nameof(Name));
                Validate(nameof(Login));
                Validate(nameof(Password));
                // These defaults go through the setters, so PropertyChanged triggers their rules;
                // for example "8801" passes the range check and then the duplicate check.
                IpAddress = "127.0.0.1";
                Port = "8801";
                EventPeriodOfTime = "1000";
                StatePeriodOfTime = "1000";
                Protocol = AvaliableProtocols.FirstOrDefault();
            }
        }
        public KantechBaseRestParam ConnectionParameters
        {
            get
            {
                return connectionParameters;
            }
            set
            {
                SetProperty(ref connectionParameters, value);
            }
        }
        /// <summary>
        /// Builds a fresh server from the current fields only when no rule reports an error;
        /// otherwise MainObject keeps its previous value.
        /// </summary>
        public void CreateCentral()
        {
            if (!HasErrors)
            {
                // Convert.ToInt32 on Port and on both periods is covered by the port and period
                // rules having passed.
                ConnectionParameters = new KantechBaseRestParam(ConnectBy.Item1, IpAddress, Domain, Convert.ToInt32(Port), Protocol);
                ConnectionParameters.Timeout = Timeout;
                ConnectionParameters.Login = Login;
                ConnectionParameters.Password = Password;
                MainObject = new KantechRestServer(Name, ConnectionParameters);
                MainObject.AskEventPeriod = Convert.ToInt32(EventPeriodOfTime);
                MainObject.AskPeriod = Convert.ToInt32(StatePeriodOfTime);
                MainObject.Timeout = Timeout;

            }
        }
        /// <summary>
        /// Binds one rule to each validated property name; the period rules read the backing
        /// fields, so they see the latest text.
        /// </summary>
        public void InitializeRules()
        {
            AddRule(nameof(IpAddress), new Func<RuleResult>(() => { return ValidateDeviceIp(); }));
            AddRule(nameof(Domain), new Func<RuleResult>(() => { return ValidateDeviceDomain(); }));
            AddRule(nameof(Port), new Func<RuleResult>(() => { return ValidateDeviceIpPort(); }));
            AddRule(nameof(Login), new Func<RuleResult>(() => { return ValidateLogin(); }));
            AddRule(nameof(Password), new Func<RuleResult>(() => { return ValidatePass(); }));
            AddRule(nameof(StatePeriodOfTime), new Func<RuleResult>(() => { return ValidateDevicePeriod(_statePeriod); }));
            AddRule(nameof(EventPeriodOfTime), new Func<RuleResult>(() => { return ValidateDevicePeriod(_eventPeriod); }));
            // Attached here, so every later property change in this view model runs the
            // re-validation handler.
            PropertyChanged += OnKantechValuesChanged;
        }

        private RuleResult ValidateLogin()
        {
            var result = RuleResult.Valid;
            // IsNullOrWhiteSpace alone already covers null and empty, so a login of "   " is
            // rejected.
            if (string.IsNullOrEmpty(_login) || string.IsNullOrWhiteSpace(_login))
                return new RuleResult(dictionary.Instance["Login must be not empty"]);
            return result;
        }
        private RuleResult ValidatePass()
        {
            if (string.IsNullOrEmpty(_pass) || string.IsNullOrWhiteSpace(_pass))
                return new RuleResult(dictionary.Instance["Password must be not empty"]);
            return RuleResult.Valid;
        }
        /// <summary>
        /// Reports a duplicate when another Kantech REST server already has the same address (IP or
        /// domain, depending on the mode), login, port and protocol.
        /// </summary>
        private RuleResult ValidateDeviceCredentials()
        {
            KantechRestServer sameControllerRestServer = null;
            if (MainObject == null)
            {
                if (ConnectBy.Item1 == KantechConnectBy.IP)
                    sameControllerRestServer = AppObjects.Where(x => x is KantechRestServer && (x as KantechRestServer).IP == IpAddress && (x as KantechRestServer).Login == Login && (x as KantechRestServer).Port == Convert.ToInt32(Port) && (x as KantechRestServer).Protocol == Protocol)
                        .FirstOrDefault() as KantechRestServer;
                else
                    sameControllerRestServer = AppObjects.Where(x => x is KantechRestServer && (x as KantechRestServer).Domain == Domain && (x as KantechRestServer).Login == Login && (x as KantechRestServer).Port == Convert.ToInt32(Port) && (x as KantechRestServer).Protocol == Protocol)
                       .FirstOrDefault() as KantechRestServer;
            }
            else
            {
                // When editing, the server being edited is excluded by Id, so its own saved values
                // do not count as a duplicate.
                if (ConnectBy.Item1 == KantechConnectBy.IP)
                    sameControllerRestServer = AppObjects.Where(x => x is KantechRestServer && (x as KantechRestServer).IP == IpAddress && (x as KantechRestServer).Login == Login && (x as KantechRestServer).Port == Convert.ToInt32(Port) && (x as KantechRestServer).Protocol == Protocol && x.Id != MainObject.Id)
                        .FirstOrDefault() as KantechRestServer;
                else
                    sameControllerRestServer = AppObjects.Where(x => x is KantechRestServer && (x as KantechRestServer).Domain == Domain && (x as KantechRestServer).Login == Login && (x as KantechRestServer).Port == Convert.ToInt32(Port) && (x as KantechRestServer).Protocol == Protocol && x.Id != MainObject.Id)
                    .FirstOrDefault() as KantechRestServer;
            }
            

            if (sameControllerRestServer != null)
                return new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);
            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceDomain()
        {
            // Only checked in Domain mode; in IP mode an empty domain is valid.
            if (ConnectBy?.Item1 == KantechConnectBy.Domain)
            {
                var result = RuleResult.Valid;
                if (string.IsNullOrEmpty(domain) || string.IsNullOrWhiteSpace(domain))
                    return new RuleResult(dictionary.Instance["Domain must be not empty"]);
                if (!string.IsNullOrEmpty(Domain))
                {
                    KantechRestServer sameDomainServer;
                    // Domain must be unique among Kantech REST servers on its own, whatever the
                    // login, port or protocol.
                    if (MainObject == null)
                        sameDomainServer = AppObjects.Where(x => x is KantechRestServer && (x as KantechRestServer).Domain == Domain).Select(a => a as KantechRestServer).FirstOrDefault();
                    else
                        sameDomainServer = AppObjects.Where(x => x is KantechRestServer && (x as KantechRestServer).Domain == Domain && x.Id != MainObject.Id).Select(a => a as KantechRestServer).FirstOrDefault();
                    if (sameDomainServer != null)
                        return new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);
                }

            }
            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceIp()
        {
            // Only checked in IP mode; in Domain mode an empty IP is valid.
            if (ConnectBy?.Item1 == KantechConnectBy.IP)
            {
                var result = RuleResult.Valid;
                if (string.IsNullOrEmpty(_ipAddress) || string.IsNullOrWhiteSpace(_ipAddress))
                    return new RuleResult(dictionary.Instance["IP Address must be not empty"]);
                Regex regex = new Regex("^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                Match match = regex.Match(_ipAddress);
                if (!match.Success)
                    return new RuleResult(Translation.dictionary.Instance["Enter the correct IP address"]);
                // A second server with the same IP is rejected even if its port or login differs.
                KantechRestServer sameIpServer;
                if (MainObject == null)
                    sameIpServer = AppObjects.Where(x => x is KantechRestServer && (x as KantechRestServer).IP == _ipAddress).Select(a => a as KantechRestServer).FirstOrDefault();
                else
                    sameIpServer = AppObjects.Where(x => x is KantechRestServer && (x as KantechRestServer).IP == _ipAddress && x.Id != MainObject.Id).Select(a => a as KantechRestServer).FirstOrDefault();
                if (sameIpServer != null)
                    return new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);
            }
            return RuleResult.Valid;
        }
        /// <summary>
        /// Checks format, then range, then duplicates: "abc" gets the number error, "70000" the
        /// range error, and "8801" goes on to the credentials check.
        /// </summary>
        private RuleResult ValidateDeviceIpPort()
        {
            var result = RuleResult.Valid;
            int v;
            if (!int.TryParse(_port, out v))
                return new RuleResult(dictionary.Instance["Enter the correct port number"]);
            else if (v < 0 || v > 65535)
                return new RuleResult(dictionary.Instance["Port number must be between 0 and 65535"]);
            // The duplicate check runs only after the port has parsed, so its
            // Convert.ToInt32(Port) calls never see non-numeric text.
            return ValidateDeviceCredentials();
        }
        /// <summary>
        /// Shared by both polling periods: "1000" passes, "0" and "-5" fail as not greater than
        /// zero, and "" or "1.5" fail as not a number.
        /// </summary>
        private RuleResult ValidateDevicePeriod(string val)
        {
            int v;
            if (!int.TryParse(val, out v))
                return new RuleResult(dictionary.Instance["Value must be a number"]);
            else if (v <= 0)
                return new RuleResult(dictionary.Instance["Value must be greater than 0"]);
            return RuleResult.Valid;
        }
    }
}
