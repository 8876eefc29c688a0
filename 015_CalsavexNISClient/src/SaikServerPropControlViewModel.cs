/*
 * Edits the connection settings of a SaikServer. The three-argument constructor registers the
 * validation rules and picks the first protocol. The four-argument one attaches an existing
 * server, loads its values and builds ConnectionParameters. While a server is attached, the
 * setters write each change straight through to it. Every property change re-runs the rule for
 * that property only. CreateCentral builds a new server from the entered values, and
 * GetNewAppObject copies the edited values onto ConnectionParameters and the server.
 */
using IntegrationsCommunication.REST.Saik;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// viewmodel для объекта <see cref="SaikServer"/>
    /// </summary>
    class SaikServerPropControlViewModel : BasePropControlViewModel
    {
        #region Поля

        /// <summary>
        /// Port and Timeout are kept as text, as typed, and are only parsed when copied to the
        /// server or to ConnectionParameters.
        /// </summary>
        private string _login;
        private string _pass;
        private string _ipAddress;
        private string _protocol;
        private string _port;
        private string _timeout;

        /// <summary>
        /// Only set by the four-argument constructor or CreateCentral; GetNewAppObject reads it
        /// without a check, so one of those must have run first.
        /// </summary>
        private SaikBaseRestParam connectionParameters;
        #endregion

        #region Свойства             
        public string Login
        {
            get => _login;
            set
            {
                // Write-through happens only when SetProperty reports a change and a server is
                // attached. For a new server the values stay here until CreateCentral.
                if (SetProperty(ref _login, value))
                {
                    if (MainObject != null)
                    {
                        (MainObject as SaikServer).Login = value;
                    }
                }
            }
        }

        public string Password
        {
            get => _pass;
            set
            {
                if (SetProperty(ref _pass, value))
                {
                    if (MainObject != null)
                    {
                        (MainObject as SaikServer).DecryptedPassword = value;
                    }
                }
            }
        }

        public string IpAddress
        {
            get => _ipAddress;
            set
            {
                if (SetProperty(ref _ipAddress, value))
                {
                    if (MainObject != null)
                    {
                        (MainObject as SystemIP).IP = value;
                    }
                }
            }
        }

        public string Protocol
        {
            get => _protocol;
            set
            {
                if (SetProperty(ref _protocol, value))
                {
                    if (MainObject != null)
                    {
                        (MainObject as SaikServer).Protocol = value;
                    }
                }
            }
        }

        public string Port
        {
            get => _port;
            set
            {
                if (SetProperty(ref _port, value))
                {
                    // Text that does not parse stays in _port but is not written; for example
                    // "80a" leaves the server's Port unchanged, and ValidateDeviceIpPort reports
                    // it.
                    if (MainObject != null && int.TryParse(value, out int nPort))
                    {
                        (MainObject as SystemIP).Port = nPort;
                    }
                }
            }
        }

        public string Timeout
        {
            get => _timeout;
            set
            {
                if (SetProperty(ref _timeout, value))
                {
                    // Convert.ToInt32 on a string gives 0 for null and throws FormatException for
                    // non-numeric text; Timeout has no rule registered here.
                    if (MainObject != null)
                    {
                        (MainObject as SaikServer).Timeout = Convert.ToInt32(value);
                    }
                }
            }
        }

        /// <summary>
        /// The first entry, "http", becomes the default protocol in the constructor.
        /// </summary>
        private List<string> _avaliableProtocols = new List<string>() { "http", "https" };
        public List<string> AvaliableProtocols => _avaliableProtocols;
        #endregion




        public SaikServerPropControlViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs)
            : base(navigator, torlaren, objs)
        {
            PropertyChanged += SaikServerPropControlViewModel_PropertyChanged;

            // The Port rule also runs the combined-credentials duplicate check; Timeout has no
            // rule of its own.
            AddRule(nameof(IpAddress), () => ValidateDeviceIp());
            AddRule(nameof(Port), () => ValidateDeviceIpPort());          

            AddRule(nameof(Login), () => ValidateLogin());
            AddRule(nameof(Password), () => ValidatePass());        

            Protocol = AvaliableProtocols.FirstOrDefault();
        }

        private void SaikServerPropControlViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
            // Only the changed property's rule runs, so changing Login alone does not re-run the
            // credentials check that sits under the Port rule.
            if (e.PropertyName == nameof(IpAddress))
                Validate(nameof(IpAddress));
            if (e.PropertyName == nameof(Port))
                Validate(nameof(Port));
            if (e.PropertyName == nameof(Timeout))
                Validate(nameof(Timeout));
            if (e.PropertyName == nameof(Login))
                Validate(nameof(Login));
            if (e.PropertyName == nameof(Password))
                Validate(nameof(Password));
        }
        public SaikServerPropControlViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, SaikServer saikServer)
            : this(navigator, torlaren, objs)
        {
            // Set first, so each setter below also writes its value back onto saikServer; these
            // are the server's own values, so nothing changes.
            MainObject = saikServer;         
            Name = saikServer.Name;          
            Login = saikServer.Login;
            Password = saikServer.DecryptedPassword;
            IpAddress = saikServer.IP;
            Port = saikServer.Port.ToString();
            Timeout = saikServer.Timeout.ToString();
            Protocol = saikServer.Protocol;
            // A positive port uses the constructor with an explicit port; 0, for example, falls
            // back to SaikBaseRestParam(IpAddress, Protocol).
            if (Convert.ToInt32(Port) > 0)
            {
                ConnectionParameters = new SaikBaseRestParam(IpAddress, Convert.ToInt32(Port), Protocol);
            }
            else
            {
                ConnectionParameters = new SaikBaseRestParam(IpAddress, Protocol);
            }
            ConnectionParameters.Timeout = Convert.ToInt32(Timeout);
            ConnectionParameters.Login = Login;
            ConnectionParameters.Password = Password;
        }

        /// <summary>
        /// параметры подключения для проверки соединения
        /// </summary>
        public SaikBaseRestParam ConnectionParameters 
        {
            get { return connectionParameters; }
            set 
            {
                SetProperty(ref connectionParameters, value);
            }
        }

        /// <summary>
        /// Validates Name, IP and credentials up front; the Port rule and its duplicate check run
        /// only when Port changes.
        /// </summary>
        public override void InitData()
        {
            Validate(nameof(Name));
            Validate(nameof(IpAddress));           
            Validate(nameof(Login));
            Validate(nameof(Password));
        }

        public override T GetNewAppObject<T>()
        {
            // Port and Timeout must be numeric text here, or Convert.ToInt32 throws before
            // anything is saved to the server.
            ConnectionParameters.Login = Login;
            ConnectionParameters.Password = Password;
            ConnectionParameters.Protocol = Protocol;
            ConnectionParameters.Port = Convert.ToInt32(Port);
            MainObject.Name = Name;
            (MainObject as SaikServer).IP = IpAddress;
            (MainObject as SaikServer).Port = Convert.ToInt32(Port);
            (MainObject as SaikServer).Timeout = Convert.ToInt32(Timeout);
            (MainObject as SaikServer).Protocol = Protocol;
            (MainObject as SaikServer).Login = Login;
            (MainObject as SaikServer).DecryptedPassword = Password;

            return MainObject as T;
        }

        public string LabelIP => Translation.dictionary.Instance["IP"];

        public string LabelPort => Translation.dictionary.Instance["Port"];

        public string LabelProtocol => Translation.dictionary.Instance["Protocol"];

        public string LabelLogin => Translation.dictionary.Instance["Login"];

        public string LabelPassword => Translation.dictionary.Instance["Password"];



        private RuleResult ValidateLogin()
        {
            var result = RuleResult.Valid;
            if (string.IsNullOrEmpty(_login) || string.IsNullOrWhiteSpace(_login))
                return new RuleResult(Translation.dictionary.Instance["Login must be not empty"]);

            return result;
        }

        private RuleResult ValidatePass()
        {
            if (string.IsNullOrEmpty(_pass) || string.IsNullOrWhiteSpace(_pass))
                return new RuleResult(Translation.dictionary.Instance["Password must be not empty"]);

            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceCredentials()
        {
            SaikServer sample;

            // A clash needs another SaikServer with the same IP, Login, Port and Protocol; when
            // editing, the server itself is excluded by Id.
            if (MainObject == null)
                sample = AppObjects.Where(x => x is SaikServer && (x as SaikServer).IP == IpAddress && (x as SaikServer).Login == Login && (x as SaikServer).Port == Convert.ToInt32(Port) && (x as SaikServer).Protocol == Protocol).FirstOrDefault() as SaikServer;
            else
                sample = AppObjects.Where(x => x is SaikServer && (x as SaikServer).IP == IpAddress && (x as SaikServer).Login == Login && (x as SaikServer).Port == Convert.ToInt32(Port) && (x as SaikServer).Protocol == Protocol && x.Id != MainObject.Id).FirstOrDefault() as SaikServer;

            if (sample != null)
                return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);

            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceIp()
        {
            if (string.IsNullOrEmpty(_ipAddress) || string.IsNullOrWhiteSpace(_ipAddress))
                return new RuleResult(Translation.dictionary.Instance["IP Address must be not empty"]);

            Regex regex = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match match = regex.Match(_ipAddress);
            if (!match.Success)
                return new RuleResult(Translation.dictionary.Instance["Enter the correct IP address"]);

            SaikServer sam;

            // Another SaikServer with the same IP fails on its own, whatever its port or login.
            if (MainObject == null)
                sam = AppObjects.Where(x => x is SaikServer && (x as SaikServer).IP == _ipAddress).Select(a => a as SaikServer).FirstOrDefault();
            else
                sam = AppObjects.Where(x => x is SaikServer && (x as SaikServer).IP == _ipAddress && x.Id != MainObject.Id).Select(a => a as SaikServer).FirstOrDefault();

            if (sam != null)
                return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);


            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceIpPort()
        {
            int port = 0;
            if (!Int32.TryParse(_port, out port))
                return new RuleResult(Translation.dictionary.Instance["Enter the correct port number"]);

            // Port 0 is accepted here; the edit constructor treats 0 as "no explicit port".
            if (port < 0 || port > 65535)
                return new RuleResult(Translation.dictionary.Instance["Port number must be between 0 and 65535"]);


            // Reached only after _port parses, so Convert.ToInt32(Port) inside the credentials
            // check cannot throw.
            return ValidateDeviceCredentials();
        }

        public void CreateCentral()
        {
            // Always uses the explicit-port constructor, even for port 0, and replaces MainObject
            // with a new SaikServer; it throws if Port or Timeout is not numeric.
            ConnectionParameters = new SaikBaseRestParam(IpAddress, Convert.ToInt32(Port), Protocol);
            ConnectionParameters.Timeout = Convert.ToInt32(Timeout);
            ConnectionParameters.Login = Login;
            ConnectionParameters.Password = Password;
            MainObject = new SaikServer(Name, ConnectionParameters);
        }
    }
}
