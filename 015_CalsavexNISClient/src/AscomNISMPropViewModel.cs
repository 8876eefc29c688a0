/*
 * Backs a property editor for an AscomNismServer device. It holds the address, port, SSH login,
 * password, keep-alive and timeout as strings, validates them, and writes them back onto the
 * device object. One constructor loads an existing device into these fields; the other starts
 * empty and relies on InitData for defaults. Each editable property has a rule registered with
 * AddRule, and the PropertyChanged handler re-runs the rule of whichever property changed.
 * Duplicate checks compare against the other AppObjects, and once MainObject exists they skip it
 * by Id.
 */
using Ascom.Communication;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Utilities;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Numeric settings are held as strings and parsed only by the rules, CreateCentral and
    /// GetNewAppObject, so text that does not parse can sit in a field and be reported.
    /// </summary>
    class AscomNISMPropViewModel : BasePropControlViewModel
    {
        /// <summary>
        /// Items added to this collection do not pass through the UniteServers setter, so only
        /// replacing the whole collection raises the IsAnyUniteExist notification.
        /// </summary>
        ObservableCollection<UniteServer> uniteServers = new ObservableCollection<UniteServer>();
        public ObservableCollection<UniteServer> UniteServers
        {
            get => uniteServers;
            set
            {
                SetProperty(ref uniteServers, value);
                // IsAnyUniteExist depends on this collection, so bindings are told to re-read it
                // whenever the collection is replaced.
                OnPropertyChanged(nameof(IsAnyUniteExist));
            }
        }
        public AscomNISMPropViewModel(INavigator navigator, ITorlaren torlaren, System.Collections.Generic.List<AppObject> objs, AscomNismServer ob) : base(navigator, torlaren, objs)
        {
            // Backing fields are assigned directly and before the handler is attached, so these
            // placeholders raise no change events and trigger no validation. The IP rule treats
            // the single space as empty.
            _ip = " ";
            login = " ";
            pass = " ";
            port = AscomSSH.DefaultAscomSSHPort.ToString();
            keepAliveConnection = SSHBase.DefaultKeepAliveSeconds.ToString();
            timeout = SSHBase.MinimalMinuteTimeSpanSSHConnection.ToString();
            // Rules are keyed by property name, and the PropertyChanged handler passes the same
            // names to Validate, so the two spellings must match.
            AddRule("IpAddress", () => ValidateDeviceIp());
            AddRule("Port", () => ValidateDeviceIpPort());
            AddRule("Login", () => ValidateLogin());
            AddRule("Password", () => ValidatePass());
            AddRule("KeepAliveConnection", () => ValidateInteger(KeepAliveConnection));
            AddRule("Timeout", () => ValidateInteger(Timeout));

            // Attached before the setter calls below, so each loaded value gets validated.
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AscomNISMPropViewModel_PropertyChanged);

            // MainObject must be set before FillUniteServers, which adds nothing while it is null.
            // The list must then be filled before SetUnite looks up the stored id.
            MainObject = ob;
            FillUniteServers();
            SetUnite(ob.UniteServerId);
            Name = ob.Name;
            // These go through the setters, so each raises PropertyChanged and is validated.
            // Because MainObject is already set, the device being edited is excluded from its own
            // duplicate checks.
            IpAddress = ob.IP;
            Port = ob.Port.ToString();
            Login = ob.Login;
            Password = ob.DecryptedPassword;
            KeepAliveConnection = ob.KeepAliveSSHConnection.ToString();
            Timeout = ob.Timeout.ToString();
        }

        /// <summary>
        /// Keeps the stored id only if a listed server has it. For example, stored id 7 with listed
        /// servers 3 and 5 gives -1, meaning no linked server.
        /// </summary>
        void SetUnite(long id)
        {
            if (UniteServers.Any(x => x.Id == id))
            {
                SelectedUniteId = id;
                return;
            }
            SelectedUniteId = -1;
        }

        /// <summary>
        /// Used for a new device: MainObject stays null, so UniteServers stays empty and
        /// IsAnyUniteExist returns false until a device object exists. InitData supplies the
        /// starting values.
        /// </summary>
        public AscomNISMPropViewModel(INavigator navigator, ITorlaren torlaren, System.Collections.Generic.List<AppObject> objs) : base(navigator, torlaren, objs)
        {
            _ip = " ";
            login = " ";
            pass = " ";
            port = AscomSSH.DefaultAscomSSHPort.ToString();
            keepAliveConnection = SSHBase.DefaultKeepAliveSeconds.ToString();
            timeout = SSHBase.MinimalMinuteTimeSpanSSHConnection.ToString();
            AddRule("IpAddress", () => ValidateDeviceIp());
            AddRule("Port", () => ValidateDeviceIpPort());
            AddRule("Login", () => ValidateLogin());
            AddRule("Password", () => ValidatePass());
            AddRule("KeepAliveConnection", () => ValidateInteger(KeepAliveConnection));
            AddRule("Timeout", () => ValidateInteger(Timeout));
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AscomNISMPropViewModel_PropertyChanged);
        }

        /// <summary>
        /// The value -1 means no linked server. It is set by SetUnite and by IsAnyUniteExist, and
        /// GetNewAppObject copies it to UniteServerId.
        /// </summary>
        long selectedUniteId;
        public long SelectedUniteId
        {
            get => selectedUniteId;
            set => SetProperty(ref selectedUniteId, value);
        }

        /// <summary>
        /// The getter has a side effect: when the list is empty, it also clears the selection to
        /// -1, so an id that no longer matches a listed server is not written back.
        /// </summary>
        public bool IsAnyUniteExist
        {
            get
            {
                if (MainObject == null)
                {
                    return false;
                }
                var anyUnite = UniteServers.Count() > 0;
                if (!anyUnite)
                { SelectedUniteId = -1; }
                return anyUnite;

            }
        }
        /// <summary>
        /// Appends every UniteServer found in AppObjects without clearing what is already listed.
        /// On any exception, the collection is replaced with an empty one through the setter and
        /// the error is logged.
        /// </summary>
        public void FillUniteServers()
        {
            try
            {
                if (MainObject != null)
                {
                    var servers = AppObjects.OfType<UniteServer>().ToList();
                    if (servers != null)
                        foreach (var server in servers)
                        {
                            UniteServers.Add(server);
                        }
                }
            }
            catch (Exception ex)
            {
                UniteServers = new ObservableCollection<UniteServer>();
                LogsTools.AddErrorToFileWithInnerExceptions("AscomNISMViewModel " + nameof(FillUniteServers) + " ", ex);
            }
        }
        /// <summary>
        /// Runs only when no rule reports an error. Only the name, address and port are passed to
        /// the new object; GetNewAppObject copies the remaining fields onto it.
        /// </summary>
        public void CreateCentral()
        {
            if (!HasErrors)
            {
                MainObject = new AscomNismServer(Name, IpAddress, Convert.ToInt32(Port));
            }
        }
        /// <summary>
        /// Only null or empty fails, so a password of spaces passes. As in the other rules, any
        /// exception is logged and shown as the translated "Error" message.
        /// </summary>
        private RuleResult ValidatePass()
        {
            try
            {
                var result = RuleResult.Valid;
                if (string.IsNullOrEmpty(Password))
                {
                    result = new RuleResult(Translation.dictionary.Instance["Password must be not empty"]);
                }
                return result;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AscomNISMViewModel " + nameof(ValidatePass) + " ", ex);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
        }
        /// <summary>
        /// Fails on an empty login or, once MainObject exists, when another AscomNismServer with a
        /// different Id has the same login. A non-null result is returned as is; only otherwise
        /// does the IP and port check run.
        /// </summary>
        private RuleResult ValidateLogin()
        {
            try
            {
                var result = RuleResult.Valid;
                if (string.IsNullOrEmpty(Login))
                {
                    result = new RuleResult(Translation.dictionary.Instance["Login must be not empty"]);
                }
                if (MainObject != null)
                    if (AppObjects.Where(x => x is AscomNismServer && x.Id != MainObject.Id &&
                    ((AscomNismServer)x).Login == Login).FirstOrDefault() as SystemIP != null)
                    {
                        result = new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                    }
                if (result != null)
                {
                    return result;
                }
                return ValidateDeviceCredentials();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AscomNISMViewModel " + nameof(ValidateLogin) + " ", ex);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
        }
        /// <summary>
        /// Non-numeric text and out-of-range numbers get the same message. For example, "abc" fails
        /// the parse, and "70000" parses but fails the range check. A valid port then goes through
        /// the IP and port duplicate check.
        /// </summary>
        private RuleResult ValidateDeviceIpPort()
        {
            try
            {
                if (!int.TryParse(Port, out int portNumber))
                {
                    return new RuleResult(Translation.dictionary.Instance["Port number must be between 0 and 65535"]);
                }
                if (portNumber < 0 || portNumber > 65535)
                {
                    return new RuleResult(Translation.dictionary.Instance["Port number must be between 0 and 65535"]);
                }
                return ValidateDeviceCredentials();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AscomNISMViewModel " + nameof(ValidateDeviceIpPort) + " ", ex);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
        }

        private RuleResult ValidateDeviceCredentials()
        {
            if (AppObjects != null)
            {
                SystemIP existing;
                if (MainObject == null)
                {
                    existing = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IpAddress &&
                    ((SystemIP)x).Port == Convert.ToInt32(Port)).FirstOrDefault() as SystemIP;
                }
                else
                {
                    existing = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IpAddress &&
                    ((SystemIP)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id).FirstOrDefault() as SystemIP;
                }
                if (existing != null)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }
            return RuleResult.Valid;
        }
        string _ip;
        /// <summary>
        /// Checks run in order (empty, format, then duplicate) and the first failure is returned.
        /// </summary>
        private RuleResult ValidateDeviceIp()
        {
            try
            {
                if (string.IsNullOrEmpty(_ip) || string.IsNullOrWhiteSpace(_ip))
                {
                    return new RuleResult(Translation.dictionary.Instance["IP Address must be not empty"]);
                }

                var ip = new Regex("^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                var match = ip.Match(_ip);

                if (!match.Success)
                {
                    return new RuleResult(Translation.dictionary.Instance["Enter the correct IP address"]);
                }

                if (AppObjects != null)
                {
                    SystemIP existing;
                    if (MainObject == null)
                    {
                        existing = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip).Select(a => a as SystemIP).FirstOrDefault();
                    }
                    else
                    {
                        existing = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip && x.Id != MainObject.Id).Select(a => a as SystemIP).FirstOrDefault();
                    }
                    if (existing != null)
                    {
                        return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AscomNISMViewModel " + nameof(ValidateDeviceIp) + " ", ex);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }
        /// <summary>
        /// The base handler runs first, then the changed property's rule. Name has no rule here, so
        /// changing it triggers no validation in this handler.
        /// </summary>
        private void AscomNISMPropViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each field that has a rule is validated when it changes.
            OnPropertyNameChanged(sender, e);
            if (e.PropertyName == nameof(IpAddress)) { Validate(nameof(IpAddress)); }
            if (e.PropertyName == nameof(Port)) { Validate(nameof(Port)); }
            if (e.PropertyName == nameof(Login)) { Validate(nameof(Login)); }
            if (e.PropertyName == nameof(Password)) { Validate(nameof(Password)); }
            if (e.PropertyName == nameof(KeepAliveConnection)) { Validate(nameof(KeepAliveConnection)); }
            if (e.PropertyName == nameof(Timeout)) { Validate(nameof(Timeout)); }
        }
        /// <summary>
        /// Accepts any Int32 text, including negatives. For example, "" or "1.5" fails, and
        /// "99999999999" overflows Int32 and fails, all with the generic "Error" message.
        /// </summary>
        private RuleResult ValidateInteger(string value)
        {
            if (!int.TryParse(value, out _))
            {
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }
        /// <summary>
        /// Fills defaults only for a new device, after the base initialisation. The empty login and
        /// password then fail their rules until the user enters values.
        /// </summary>
        public override void InitData()
        {
            base.InitData();
            if (MainObject == null)
            {
                IpAddress = "127.0.0.1";
                Port = AscomSSH.DefaultAscomSSHPort.ToString();
                Login = "";
                Password = "";
                KeepAliveConnection = SSHBase.DefaultKeepAliveSeconds.ToString();
                Timeout = SSHBase.MinimalMinuteTimeSpanSSHConnection.ToString();
            }
        }
        /// <summary>
        /// Copies every field back onto MainObject, which must be an AscomNismServer. Keep-alive
        /// and timeout have rules that reject non-numeric text, on which Convert.ToInt32 throws. A
        /// UniteServerId of -1 means no linked server.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            ((AscomNismServer)MainObject).IP = IpAddress;
            ((AscomNismServer)MainObject).Port = Convert.ToInt32(Port);
            ((AscomNismServer)MainObject).Name = Name;
            ((AscomNismServer)MainObject).Login = Login;
            ((AscomNismServer)MainObject).DecryptedPassword = Password;
            ((AscomNismServer)MainObject).KeepAliveSSHConnection = Convert.ToInt32(KeepAliveConnection);
            ((AscomNismServer)MainObject).Timeout = Convert.ToInt32(Timeout);
            ((AscomNismServer)MainObject).UniteServerId = SelectedUniteId;
            // If MainObject is not a T, the as cast yields null.
            return MainObject as T;
        }
        string timeout;
        public string Timeout
        {
            get => timeout;
            set => SetProperty(ref timeout, value);
        }
        public string IpAddress
        {
            get => _ip;
            set => SetProperty(ref _ip, value);
        }
        string login;
        public string Login
        {
            get => login;
            set => SetProperty(ref login, value);
        }
        string pass;
        public string Password
        {
            get => pass;
            set => SetProperty(ref pass, value);
        }
        string port;
        public string Port
        {
            get => port;
            set => SetProperty(ref port, value);
        }
        string keepAliveConnection;
        public string KeepAliveConnection
        {
            get => keepAliveConnection;
            set => SetProperty(ref keepAliveConnection, value);
        }
        /// <summary>
        /// Each label is looked up in the translation dictionary on every read. The two SSH labels
        /// add their units: seconds for keep-alive and minutes for timeout.
        /// </summary>
        public string LabelIP
        {
            get => Translation.dictionary.Instance["IP"];
        }
        public string LabelPort
        {
            get => Translation.dictionary.Instance["Port"];
        }
        public string LabelPassword
        {
            get => Translation.dictionary.Instance["Password"];
        }
        public string LabelLogin
        {
            get => Translation.dictionary.Instance["Login"];
        }
        public string LabelSSHAliveInterval
        {
            get => Translation.dictionary.Instance["SSHInterval"] + " [s]";
        }
        public string LabelSSHTimeout
        {
            get => Translation.dictionary.Instance["SSHTimeout"] + " [min]";
        }
        public string LabelUniteServer
        {
            get => Translation.dictionary.Instance["Unite server"];
        }
    }
}
