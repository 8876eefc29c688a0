/*
 * Backs the property form for a BellarelCentral: its IP address, network number and an optional
 * TLS setup with certificate and private key paths. Both constructors register rules for IP, key
 * and certificate and route every property change through OnPropChanged, which reruns the matching
 * rule. A TLS choice asks for key and certificate paths only when the server address is local. For
 * a new central, CreateCentral builds MainObject once the form has no errors. GetNewAppObject then
 * copies the form values and freshly built connection parameters onto that object.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;
using ZENRIREN.Core;
using Bellarel.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using Translation;
using Utilities;
using EnumHelper = Calsavex.NIS.Common.EnumHelper;

namespace Calsavex.NIS.Client
{
    internal class BellarelPropViewModel : BasePropControlViewModel
    {
        #region ctor

        public bool IsLocalhost => ClientSide.Instance.sServerIP == "127.0.0.1" || ClientSide.Instance.sServerIP == "localhost";

        /// <summary>
        /// This constructor is for editing: it loads the existing central's values.
        /// SelectedProtocol is set last, and its setter reruns the key and certificate rules
        /// against the stored protocol.
        /// </summary>
        public BellarelPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs,
            BellarelCentral sen) : base(navigator, torlaren, objs)
        {
            AddRule(nameof(IP), () => ValidateIp());
            AddRule(nameof(KeyPath), () => ValidateKey());
            AddRule(nameof(CertificatePath), () => ValidateCertificate());
            PropertyChanged += OnPropChanged;

            MainObject = sen;
            Name = sen.Name;
            IP = sen.IP;
            NetworkId = sen.NetworkId;
            ConParams = MakeParams();
            initProtocols();
            KeyPath = sen.KeyPath;
            CertificatePath = sen.CertificatePath;
            // A network number outside 1 to 10 is replaced by 1. For example, a stored 0 or 11
            // opens as 1.
            if (NetworkId <= 0 || NetworkId > 10)
            {
                NetworkId = 1;
            }

            SelectedProtocol = new Tuple<SslProtocols, string>(sen.SslProtocol, dictionary.Instance[EnumHelper.Description(sen.SslProtocol)]);
        }

       

    

        /// <summary>
        /// This constructor is for a new central. NetworkId starts at 0 and is moved to 1 by the
        /// range check. The protocol keeps its field default of None.
        /// </summary>
        public BellarelPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs
           ) : base(navigator, torlaren, objs)
        {
            AddRule(nameof(IP), () => ValidateIp());
            AddRule(nameof(KeyPath), () => ValidateKey());
            AddRule(nameof(CertificatePath), () => ValidateCertificate());
            PropertyChanged += OnPropChanged;
            initProtocols();
            if (NetworkId <= 0 || NetworkId > 10)
            {
                NetworkId = 1;
            }
            ConParams = MakeParams();
        }

        private RuleResult ValidateKey()
        {
            RuleResult result = RuleResult.Valid;
            try
            {
                // An empty path is an error only when ProtocolOtherThanNone is true. With None, or
                // with a server that is not local, any value passes.
                if (ProtocolOtherThanNone && string.IsNullOrEmpty(KeyPath))
                {
                    result = new RuleResult(dictionary.Instance["Incorrect path"]);
                    return result;
                }
            }
            catch (Exception e)
            {
                result = new RuleResult(Translation.Texts.Error);
                LogsTools.AddErrorToFileWithInnerExceptions("BellarelPropViewModel validate key error", e);
            }

            return result;
        }

        private RuleResult ValidateCertificate()
        {
            RuleResult result = RuleResult.Valid;
            try
            {
                if (ProtocolOtherThanNone && string.IsNullOrEmpty(CertificatePath))
                {
                    result = new RuleResult(dictionary.Instance["Incorrect path"]);
                    return result;
                }
            }
            catch (Exception e)
            {
                result = new RuleResult(Translation.Texts.Error);
                LogsTools.AddErrorToFileWithInnerExceptions("BellarelPropViewModel validate certificate error", e);
            }
            return result;
        }
        /// <summary>
        /// Only the name and IP rules run here. The key and certificate rules run when their paths
        /// or the protocol change.
        /// </summary>
        public override void InitData()
        {
            Validate(nameof(Name));
            Validate(nameof(IP));
            
        }

        #endregion




        private RuleResult ValidateIp()
        {
            if (string.IsNullOrEmpty(_ip) || string.IsNullOrWhiteSpace(_ip))
                return new RuleResult(dictionary.Instance["IP Address must be not empty"]);
            var pattern = "^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";
            var ipAddress = _ip;
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            Match match = regex.Match(ipAddress);
            if (!match.Success)
            {
                return new RuleResult(dictionary.Instance["Enter the correct IP address"]);
            }

            INetworkDeviceElement devElem = null;
            if (AppObjects != null)
            {
                if (MainObject == null)
                {
                    // A duplicate is any network element with the same IP whose Port equals
                    // NetworkId plus 849. For example, network 1 clashes with an element on port
                    // 850.
                    devElem = AppObjects
                    .Where(x => x is INetworkDeviceElement && ((INetworkDeviceElement)x).IP == _ip && ((INetworkDeviceElement)x).Port == NetworkId + 849)
                    .Select((AppObject a) => a as INetworkDeviceElement).FirstOrDefault();
                }
                else
                {
                    // In edit mode, the central's own Id is left out so that it does not clash
                    // with itself.
                    devElem = AppObjects
                   .Where(x => x is INetworkDeviceElement && ((INetworkDeviceElement)x).IP == _ip && ((INetworkDeviceElement)x).Port == NetworkId + 849 && x.Id != MainObject.Id)
                   .Select((AppObject a) => a as INetworkDeviceElement).FirstOrDefault();
                }

                if (devElem != null)
                {
                    return new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }

            return RuleResult.Valid;
        }


        #region prop

        private string _certificatePath = "";
        private string _keyPath = "";
        private int networkId;

        private Tuple<SslProtocols, string> selectedProtocol =
          new Tuple<SslProtocols, string>(SslProtocols.None, dictionary.Instance[EnumHelper.Description(SslProtocols.None)]);

        private ObservableCollection<Tuple<SslProtocols, string>> sslProtocols = new ObservableCollection<Tuple<SslProtocols, string>>();
        private string _ip = "";


        public int NetworkId
        {
            get => networkId;
            set => SetProperty(ref networkId, value);

        }
        public string IP
        {
            get => _ip;
            set => SetProperty(ref _ip, value);

        }
        #endregion
     
        private void OnPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base handler runs first. After that, the rule of the changed field is run
            // again; a NetworkId change also reruns the IP rule, whose duplicate test uses it.
            OnPropertyNameChanged(sender, e);
            if (e.PropertyName == nameof(IP) || e.PropertyName == nameof(NetworkId))
                Validate(nameof(IP));
            if (e.PropertyName == nameof(KeyPath))
                Validate(nameof(KeyPath));
            if (e.PropertyName == nameof(CertificatePath))
                Validate(nameof(CertificatePath));
        }



        /// <summary>
        /// A new list is built on every read. initProtocols pairs each entry with its translated
        /// description.
        /// </summary>
        public List<SslProtocols> AvailableProtocols => new List<SslProtocols>()
        {
          SslProtocols.None,SslProtocols.Tls,SslProtocols.Tls11,SslProtocols.Tls12
        };

        #region prop

        private BellarelConnectionParams ConParams;

        public bool ProtocolOtherThanNone
        {
            get
            {
                if (SelectedProtocol == null)
                    return false;
                // Both a TLS protocol and a local server are needed. A remote server with TLS
                // still reports false, so the paths stay optional and MakeParams leaves them out.
                return SelectedProtocol.Item1 != SslProtocols.None && IsLocalhost;
            }
        }

        public Tuple<SslProtocols, string> SelectedProtocol
        {
            get => selectedProtocol;
            set
            {
                // The rules are rerun after the value is stored, because they read
                // ProtocolOtherThanNone, which depends on the new selection.
                SetProperty(ref selectedProtocol, value);
                Validate(nameof(CertificatePath));
                Validate(nameof(KeyPath));
                OnPropertyChanged(nameof(ProtocolOtherThanNone));

            }
        }


        private void initProtocols()
        {
            // The collection is replaced, not cleared, and the change is raised through
            // SetProperty so that bindings pick up the new instance.
            SSLProtocols = new ObservableCollection<Tuple<SslProtocols, string>>();
            foreach (var protocol in AvailableProtocols)
            {
                SSLProtocols.Add(new Tuple<SslProtocols, string>(protocol, dictionary.Instance[EnumHelper.Description(protocol)]));
            }
        }

        public ObservableCollection<Tuple<SslProtocols, string>> SSLProtocols
        {
            get => sslProtocols;
            set
            {
                SetProperty(ref sslProtocols, value);
            }
        }

        public string CertificatePath
        {
            get => _certificatePath;
            set => SetProperty(ref _certificatePath, value);

        }

        public string KeyPath
        {
            get => _keyPath;
            set => SetProperty(ref _keyPath, value);
        }
     
        #endregion




        public void CreateCentral()
        {
            // When any rule still fails, nothing happens and MainObject keeps its previous value.
            if (!HasErrors)
            {
                ConParams = MakeParams();
               
               
                MainObject = new BellarelCentral(
                    Name, ConParams);
            }
        }
        /// <summary>
        /// MainObject must already be set, either by the edit constructor or by CreateCentral;
        /// otherwise the first cast access fails. Port is taken from the rebuilt connection
        /// parameters, not from a form field.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            ConParams = MakeParams();
            
            ((BellarelCentral)MainObject).Name = Name;
        
            ((BellarelCentral)MainObject).IP = IP;
        
            ((BellarelCentral)MainObject).NetworkId = NetworkId;
       
            ((BellarelCentral)MainObject).Port = ConParams.Port;
            ((BellarelCentral)MainObject).KeyPath = KeyPath;

            ((BellarelCentral)MainObject).CertificatePath = CertificatePath;
            ((BellarelCentral)MainObject).SslProtocol = SelectedProtocol.Item1;
            return MainObject as T;
        }

        /// <summary>
        /// TLS details are passed only when ProtocolOtherThanNone is true. NetworkId is cast to
        /// uint, so the 1 to 10 range from the constructors keeps the value positive.
        /// </summary>
        private BellarelConnectionParams MakeParams()
        {
            if (ProtocolOtherThanNone)
                return new BellarelConnectionParams(IP, (uint)NetworkId, SelectedProtocol.Item1, CertificatePath, KeyPath);
            return new BellarelConnectionParams(IP, (uint)NetworkId);
        }

          #region labels


        public string LabelIP => dictionary.Instance["IP"];
        public string LabelKey => dictionary.Instance["PrivateKey"];

        public string LabelCertificate => dictionary.Instance["Certificate"];
        public string LabelNetworkId => dictionary.Instance["Network number"];

        public string LabelNetworkType => dictionary.Instance["NetworkType"];
        #endregion

    }
}
