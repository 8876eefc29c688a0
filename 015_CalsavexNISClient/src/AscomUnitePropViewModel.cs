/*
 * Holds the editable settings of one UniteServer as bindable strings: IP address, communication
 * and subscription ports, phone number, supervision time, client and password. It also holds an
 * OAP version and an encryption choice, each picked from a list built out of its enum. One
 * constructor loads an existing server and the other fills defaults through InitData. In both, the
 * two lists are filled first, then one validation rule per field is registered, then the
 * PropertyChanged handler is attached so that each edit re-runs the matching rule. The encryption
 * choice decides whether the Password and Client rules apply. GetNewAppObject writes the field
 * values back into MainObject, turning the numeric strings into integers.
 */
#region Imports

using CalreVan;
using CalreVan.Encryption;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion Imports

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Class that provides actions and data for the Ascom Unite server properties
    /// </summary>
    class AscomUnitePropViewModel : BasePropControlViewModel
    {
        #region Fields
        /// <summary>
        /// Each entry pairs an enum value with its text. On the normal fill path, Item2 is the enum
        /// name, and that text is what SetTupleVersion matches against and what GetNewAppObject
        /// stores.
        /// </summary>
        private ObservableCollection<Tuple<OAPProtocolVersion, string>> oapVersions = new ObservableCollection<Tuple<OAPProtocolVersion, string>>();
        /// <summary>
        /// On the normal fill path, Item2 here is the translated name from the dictionary. That
        /// same text is what SetTupleAlgorithm matches against and what GetNewAppObject stores in
        /// Algorithm.
        /// </summary>
        private ObservableCollection<Tuple<OAPEncryptionType, string>> oapAlgorithms = new ObservableCollection<Tuple<OAPEncryptionType, string>>();
        private Tuple<OAPProtocolVersion, string> oapVersion;
        private Tuple<OAPEncryptionType, string> oapAlgorithm;
        /// <summary>
        /// ValidatePass requires exactly this many characters whenever an encryption type other
        /// than None is chosen.
        /// </summary>
        private int passLength = 32;
        #endregion Fields

        #region Properties
        public ObservableCollection<Tuple<OAPProtocolVersion, string>> OAPVersions
        {
            get => oapVersions;
            set => SetProperty(ref oapVersions, value);
        }

        public ObservableCollection<Tuple<OAPEncryptionType, string>> OAPAlgorithms
        {
            get => oapAlgorithms;
            set => SetProperty(ref oapAlgorithms, value);
        }

        /// <summary>
        /// Loads an existing server for editing. The lists must be filled before SetTupleAlgorithm
        /// and SetTupleVersion run, because those methods search them by text. The handler is
        /// attached before the field assignments, so assignments that raise PropertyChanged re-run
        /// their rules.
        /// </summary>
        public AscomUnitePropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, UniteServer ob) : base(navigator, torlaren, objs)
        {
            fillOAPVersions();
            fillOAPAlgorithms();

            this.AddRule(nameof(IpAddress), () =>
            {
                return ValidateDeviceIp();
            });

            this.AddRule(nameof(Port), () =>
            {
                return ValidateDeviceIpPort();
            });

            this.AddRule(nameof(ClientPort), () =>
            {
                return ValidateDeviceClientPort();
            });

            this.AddRule(nameof(PhoneNumber), () =>
            {
                return ValidatePhoneNumber();
            });

            this.AddRule(nameof(Password), () =>
            {
                return ValidatePass();
            });

            this.AddRule(nameof(Supervision), () =>
            {
                return ValidateSupervision();
            });

            this.AddRule(nameof(this.Client), () =>
            {
                return ValidateClient();
            });

            this.PropertyChanged += AscomUnitePropViewModel_PropertyChanged; ;

            SetTupleAlgorithm(ob.Algorithm);
            SetTupleVersion(ob.OAPVersion);
            // MainObject is assigned before IpAddress, so the duplicate-IP check in
            // ValidateDeviceIp leaves out this server's own Id.
            MainObject = ob;
            ClientPort = ob.ClientPort.ToString();
            Name = ob.Name;
            IpAddress = ob.IP;
            Port = ob.Port.ToString();
            this.Client = ob.Client;
            Supervision = ob.Supervision.ToString();
            PhoneNumber = ob.PhoneNumber.ToString();
            Password = ob.DecryptedPassword;
        }
        /// <summary>
        /// Returns false when no algorithm is chosen or the choice is None. The OAPAlgorithm setter
        /// raises a change for this property because its value is computed from that selection.
        /// </summary>
        public bool IsPasswordVisible
        {
            get
            {
                if (OAPAlgorithm == null)
                    return false;
                else
                    return OAPAlgorithm.Item1 != OAPEncryptionType.None;
            }
        }


        /// <summary>
        /// Validate field
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidatePass()
        {
            // Applies only when encryption is not None. The checks run in order: empty, then
            // characters outside a-z, A-Z and 0-9, then length. For example, "abc-1" fails the
            // character check, and a 31-character alphanumeric string fails the length check. A
            // null OAPAlgorithm throws here and falls through to the generic error result.
            RuleResult result = null;
            try
            {
                if (OAPAlgorithm.Item1 != OAPEncryptionType.None)
                {
                    if (string.IsNullOrEmpty(Password))
                        result = new RuleResult($"{Translation.dictionary.Instance["Field cannot be empty"]}");
                    else if (!System.Text.RegularExpressions.Regex.Match(Password, @"^[a-zA-Z0-9]+$").Success)
                        result = new RuleResult($"{Translation.dictionary.Instance["not valid character"]}");
                    else if (Password.Length != passLength)
                        result = new RuleResult($"{Translation.dictionary.Instance["Field length must be less than"]} {passLength}");
                    else
                        result = RuleResult.Valid;
                }
                else
                    result = RuleResult.Valid;
            }
            catch (Exception ex)
            {
                // Any exception becomes a generic "Error" rule result and is logged, so the field
                // is shown as invalid instead of the exception escaping.
                result = new RuleResult($"{Translation.dictionary.Instance["Error"]}");
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel ValidatePass ", ex);
            }
            return result;
        }

        /// <summary>
        /// Set Tuple version
        /// </summary>
        /// <param name="ver"></param>
        private void SetTupleVersion(string ver)
        {
            // An empty text or a text with no match falls back to a new V_1_16 tuple. That tuple
            // is a fresh instance, not an entry taken from OAPVersions.
            if (string.IsNullOrEmpty(ver))
            {
                OAPVersion = new Tuple<OAPProtocolVersion, string>(OAPProtocolVersion.V_1_16, OAPProtocolVersion.V_1_16.ToString());
            }
            else
            {
                // Matches on Item2, so the stored text must equal the entry's text exactly, case
                // included.
                var result = OAPVersions.Where(x => x.Item2 == ver).FirstOrDefault();
                if (result != null)
                    OAPVersion = result;
                else
                    OAPVersion = new Tuple<OAPProtocolVersion, string>(OAPProtocolVersion.V_1_16, OAPProtocolVersion.V_1_16.ToString());
            }
        }

        /// <summary>
        /// Set tuple algorithm 
        /// </summary>
        /// <param name="alg"></param>
        private void SetTupleAlgorithm(string alg)
        {
            // An empty text or a text with no match selects None, which turns off the Password and
            // Client rules.
            if (string.IsNullOrEmpty(alg))
            {
                OAPAlgorithm = new Tuple<OAPEncryptionType, string>(OAPEncryptionType.None, OAPEncryptionType.None.ToString());
            }
            else
            {
                // The stored Algorithm text is compared with the translated names built by
                // fillOAPAlgorithms.
                var result = OAPAlgorithms.Where(x => x.Item2 == alg).FirstOrDefault();
                if (result != null)
                    OAPAlgorithm = result;
                else
                    OAPAlgorithm = new Tuple<OAPEncryptionType, string>(OAPEncryptionType.None, OAPEncryptionType.None.ToString());
            }
        }

        /// <summary>
        /// Fill versions
        /// </summary>
        private void fillOAPVersions()
        {
            try
            {
                // Adds every enum value except NoOAPInterface, in the order Enum.GetValues returns
                // them. InitData uses the first entry as the default for a new server.
                var enums = Enum.GetValues(typeof(OAPProtocolVersion)).OfType<OAPProtocolVersion>().ToList();
                foreach (var e in enums)
                {
                    if (e != OAPProtocolVersion.NoOAPInterface)
                    {
                        OAPVersions.Add(new Tuple<OAPProtocolVersion, string>(e, e.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, the list is replaced through the property setter with a single
                // V_1_16 entry. In this entry Item2 is the translated text, not the plain enum
                // name.
                OAPVersions = new ObservableCollection<Tuple<OAPProtocolVersion, string>>();
                OAPVersions.Add(new Tuple<OAPProtocolVersion, string>(OAPProtocolVersion.V_1_16, Translation.dictionary.Instance[OAPProtocolVersion.V_1_16.ToString()]));
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel FillOAPVersions ", ex);
            }
        }

        /// <summary>
        /// fill algorithm
        /// </summary>
        private void fillOAPAlgorithms()
        {
            try
            {
                // Unlike the version list, every value is kept here, including None.
                var enums = Enum.GetValues(typeof(OAPEncryptionType)).OfType<OAPEncryptionType>().ToList();
                foreach (var e in enums)
                {
                    OAPAlgorithms.Add(new Tuple<OAPEncryptionType, string>(e, Translation.dictionary.Instance[e.ToString()]));
                }
            }
            catch (Exception ex)
            {
                // On failure, the list is replaced with a single None entry, so encryption stays
                // off.
                OAPAlgorithms = new ObservableCollection<Tuple<OAPEncryptionType, string>>();
                OAPAlgorithms.Add(new Tuple<OAPEncryptionType, string>(OAPEncryptionType.None, Translation.dictionary.Instance[OAPEncryptionType.None.ToString()]));
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel FillOAPAlgorithms ", ex);
            }
        }

        /// <summary>
        /// Validate field
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateClient()
        {
            // Client is required only when encryption is not None; with None, any value passes.
            RuleResult result = null;
            try
            {
                if (OAPAlgorithm.Item1 != OAPEncryptionType.None)
                {
                    if (string.IsNullOrEmpty(this.Client))
                        result = new RuleResult($"{Translation.dictionary.Instance["Field cannot be empty"]}");
                    else
                        result = RuleResult.Valid;
                }
                else
                    result = RuleResult.Valid;
            }
            catch (Exception ex)
            {
                result = new RuleResult($"{Translation.dictionary.Instance["Error"]}");
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel ValidateClient ", ex);
            }
            return result;
        }

        /// <summary>
        /// Validate field
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateSupervision()
        {
            // Supervision must parse as an int and lie between 10 and 900 inclusive. For example,
            // "9" and "901" fail, "10" and "900" pass, and "abc" fails the parse. The early
            // returns skip the final assignment.
            RuleResult result = null;
            try
            {
                int port = 0;
                bool conversion = Int32.TryParse(Supervision, out port);

                if (!conversion)
                    return new RuleResult($"{Translation.dictionary.Instance["Supervision number must be a number"]}");

                if (port < 10 || port > 900)
                {
                    return new RuleResult($"{Translation.dictionary.Instance["Supervision number must be between 10 and 900"]}");
                }
                result = RuleResult.Valid;
            }
            catch (Exception ex)
            {
                result = new RuleResult($"{Translation.dictionary.Instance["Error"]}");
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel ValidateSupervision ", ex);
            }
            return result;
        }

        /// <summary>
        /// Validate field
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidatePhoneNumber()
        {
            // The phone number must parse as an int and be greater than 0, so "0" is rejected. A
            // value above 2147483647, such as "3000000000", fails the parse and gets the "must be
            // a number" message.
            RuleResult result = null;
            try
            {
                int port = 0;
                bool conversion = Int32.TryParse(PhoneNumber, out port);

                if (!conversion)
                    return new RuleResult($"{Translation.dictionary.Instance["Phone number must be a number"]}");

                if (port <= 0)
                {
                    return new RuleResult($"{Translation.dictionary.Instance["Phone number must be greather than 0"]}");
                }
                result = RuleResult.Valid;
            }
            catch (Exception ex)
            {
                result = new RuleResult($"{Translation.dictionary.Instance["Error"]}");
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel ValidatePhoneNumber ", ex);
            }
            return result;
        }


        /// <summary>
        /// Validate field
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateDeviceIpPort()
        {
            // A parse failure and an out-of-range value give the same message. The bounds 0 and
            // 65535 are both accepted.
            RuleResult result = null;
            try
            {
                int port = 0;
                bool conversion = Int32.TryParse(Port, out port);

                if (!conversion)
                    return new RuleResult($"{Translation.dictionary.Instance["Port number must be between 0 and 65535"]}");

                if (port < 0 || port > 65535)
                {
                    return new RuleResult($"{Translation.dictionary.Instance["Port number must be between 0 and 65535"]}");
                }
                result = RuleResult.Valid;
            }
            catch (Exception ex)
            {
                result = new RuleResult($"{Translation.dictionary.Instance["Error"]}");
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel ValidateDeviceIpPort ", ex);
            }
            return result;
        }

        /// <summary>
        /// Validate field
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateDeviceClientPort()
        {
            // Applies the same 0–65535 check to the subscription port. It then rejects a value
            // equal to Port when Port parses, for example both set to "1322". An unparsable Port
            // skips the comparison.
            RuleResult result = null;
            try
            {
                int port = 0;
                bool conversion = Int32.TryParse(ClientPort, out port);

                if (!conversion)
                    return new RuleResult($"{Translation.dictionary.Instance["Port number must be between 0 and 65535"]}");

                if (port < 0 || port > 65535)
                {
                    return new RuleResult($"{Translation.dictionary.Instance["Port number must be between 0 and 65535"]}");
                }

                int communicationPort = 0;
                conversion = Int32.TryParse(Port, out communicationPort);
                if (conversion && communicationPort == port)
                    return new RuleResult($"{Translation.dictionary.Instance["Subscription port must be different than communication port"]}");

                result = RuleResult.Valid;
            }
            catch (Exception ex)
            {
                result = new RuleResult($"{Translation.dictionary.Instance["Error"]}");
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel ValidateDeviceIpPort ", ex);
            }
            return result;
        }

        /// <summary>
        /// Validate field
        /// </summary>
        /// <returns></returns>
        private RuleResult ValidateDeviceIp()
        {
            // Reads the backing field _ip directly. The check order is: blank, then dotted-quad
            // format, then duplicate address.
            RuleResult result = null;
            try
            {
                // Catches the field's initial value " " as well as null and the empty string.
                if (string.IsNullOrEmpty(_ip) || string.IsNullOrWhiteSpace(_ip))
                {
                    return new RuleResult(
                        $"{Translation.dictionary.Instance["IP Address must be not empty"]}");
                }

                System.Text.RegularExpressions.Regex ip = new System.Text.RegularExpressions.Regex("^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);

                if (!ip.Match(_ip).Success)
                {
                    return new RuleResult(
                                    $"{Translation.dictionary.Instance["Enter the correct IP address"]}");
                }

                // Any other AppObject that implements INetworkDeviceElement with the same IP makes
                // the address a duplicate. When editing, MainObject is excluded by Id so the
                // server does not clash with itself. The check is skipped when AppObjects is null.
                INetworkDeviceElement inventoryNDE;
                if (AppObjects != null)
                {
                    if (MainObject is null)
                        inventoryNDE = AppObjects.Where(x => (x is INetworkDeviceElement) && ((INetworkDeviceElement)x).IP == _ip)
                            .Select(a => a as INetworkDeviceElement).FirstOrDefault();
                    else
                        inventoryNDE = AppObjects.Where(x => (x is INetworkDeviceElement) && ((INetworkDeviceElement)x).IP == _ip && x.Id != MainObject.Id)
                            .Select(a => a as INetworkDeviceElement).FirstOrDefault();
                    if (inventoryNDE != null)
                    {
                        return new RuleResult(
                                    $"{Translation.dictionary.Instance["Device with this credentials alredy exists"]}");
                    }
                }
                result = RuleResult.Valid;
            }
            catch (Exception ex)
            {
                result = new RuleResult($"{Translation.dictionary.Instance["Error"]}");
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions($"AscomUniteViewModel ValidateDeviceIp ", ex);
            }
            return result;
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Builds the view model for a new server. It registers the same rules as the editing
        /// constructor and attaches the handler before InitData, so the defaults set there are
        /// validated.
        /// </summary>
        public AscomUnitePropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs) : base(navigator, torlaren, objs)
        {
            fillOAPVersions();
            fillOAPAlgorithms();
            this.AddRule(nameof(IpAddress), () =>
            {
                return ValidateDeviceIp();
            });

            this.AddRule(nameof(Password), () =>
            {
                return ValidatePass();
            });

            this.AddRule(nameof(Port), () =>
            {
                return ValidateDeviceIpPort();
            });

            this.AddRule(nameof(PhoneNumber), () =>
            {
                return ValidatePhoneNumber();
            });

            this.AddRule(nameof(ClientPort), () =>
            {
                return ValidateDeviceClientPort();
            });

            this.AddRule(nameof(Supervision), () =>
            {
                return ValidateSupervision();
            });

            this.AddRule(nameof(this.Client), () =>
            {
                return ValidateClient();
            });

            this.PropertyChanged += AscomUnitePropViewModel_PropertyChanged; ;

            InitData();
        }

        /// <summary>
        /// Each edited field re-runs its own rule. A change to Port also re-runs the
        /// ClientPort rule.
        /// </summary>
        private void AscomUnitePropViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base handling runs first for every property. Then only the rules for the changed
            // field are re-run.
            OnPropertyNameChanged(sender, e);
            if (e.PropertyName == nameof(IpAddress))
            {
                this.Validate(nameof(IpAddress));
            }
            if (e.PropertyName == nameof(Port))
            {
                // ClientPort is re-validated together with Port because its rule compares the two
                // values.
                this.Validate(nameof(Port));
                this.Validate(nameof(ClientPort));
            }
            if (e.PropertyName == nameof(Client))
            {
                this.Validate(nameof(Client));
            }
            if (e.PropertyName == nameof(ClientPort))
            {
                this.Validate(nameof(ClientPort));
            }
            if (e.PropertyName == nameof(PhoneNumber))
            {
                this.Validate(nameof(PhoneNumber));
            }
            if (e.PropertyName == nameof(Password))
            {
                this.Validate(nameof(Password));
            }
            if (e.PropertyName == nameof(Supervision))
            {
                this.Validate(nameof(Supervision));
            }
            // Choosing None clears Password. Raising Password and Client then brings them back
            // through this handler, so their rules re-run against the new encryption choice.
            if (e.PropertyName == nameof(OAPAlgorithm))
            {
                if (this.OAPAlgorithm.Item1 == OAPEncryptionType.None)
                    Password = "";
                OnPropertyChanged(nameof(Password));
                OnPropertyChanged(nameof(Client));
            }
        }

        /// <summary>
        /// Init data for creating or editing control
        /// </summary>
        public override void InitData()
        {
            // Defaults are applied only when there is no MainObject, which means a new server.
            // Port and ClientPort are validated in both modes.
            base.InitData();
            if (MainObject is null)
            {
                // OAPVersions is never empty after fillOAPVersions, except when the enum has no
                // values other than NoOAPInterface.
                if (OAPVersions.Any())
                    OAPVersion = OAPVersions.First();
                else
                    OAPVersion = new Tuple<OAPProtocolVersion, string>(OAPProtocolVersion.V_1_16, OAPProtocolVersion.V_1_16.ToString());

                if (OAPAlgorithms.Any())
                    OAPAlgorithm = OAPAlgorithms.First();
                else
                    OAPAlgorithm = new Tuple<OAPEncryptionType, string>(OAPEncryptionType.None, OAPEncryptionType.None.ToString());
                this.Client = "";
                // Port defaults to 1322 only when the first version is V_1_16; otherwise it is 0.
                IpAddress = "127.0.0.1";
                if (OAPVersion.Item1 == OAPProtocolVersion.V_1_16)
                    Port = "1322";
                else
                    Port = "0";
                // Copying Port makes the two ports equal. The ClientPort validation at the end of
                // this method therefore fails until one of them is changed.
                ClientPort = Port;
                PhoneNumber = "0";
                Password = "";
                // This default of 10 overrides the field initializer of 15 for new servers.
                Supervision = "10";
            }
            this.Validate(nameof(Port));
            this.Validate(nameof(ClientPort));
        }

        /// <summary>
        /// Create new central
        /// </summary>
        public void CreateCentral()
        {
            // Creates a UniteServer with only the name, IP and port, and only while no rule
            // reports an error. The other fields reach it through GetNewAppObject. If errors
            // exist, MainObject stays as it was.
            if (!HasErrors)
            {
                MainObject = new UniteServer(Name, IpAddress, Convert.ToInt32(Port));
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Requires MainObject to be a UniteServer, set either by the editing constructor or by
        /// CreateCentral. The Convert.ToInt32 calls throw on non-numeric text, so this should run
        /// only once validation passes. The version and algorithm are stored as their Item2 text.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            var server = (UniteServer)MainObject;
            server.Name = Name;
            server.IP = IpAddress;
            server.Port = Convert.ToInt32(Port);
            server.ClientPort = Convert.ToInt32(ClientPort);
            server.Client = this.Client;
            server.DecryptedPassword = Password;
            server.OAPVersion = OAPVersion.Item2;
            server.Algorithm = OAPAlgorithm.Item2;
            server.PhoneNumber = PhoneNumber;
            server.Supervision = Convert.ToInt32(Supervision);

            return MainObject as T;
        }
        #endregion Methods
        #region Fields

        /// <summary>
        /// Besides its own change, the setter raises IsPasswordVisible because that property is
        /// computed from this one.
        /// </summary>
        public Tuple<OAPEncryptionType, string> OAPAlgorithm
        {
            get => oapAlgorithm;
            set
            {
                SetProperty(ref oapAlgorithm, value);
                OnPropertyChanged(nameof(IsPasswordVisible));
            }
        }
        /// <summary>
        /// The initial " " is reported as blank by ValidateDeviceIp.
        /// </summary>
        private string _ip = " ";

        public string IpAddress
        {
            get => _ip;
            set => SetProperty(ref _ip, value);
        }

        private string _clientport = "0";

        public string ClientPort
        {
            get => _clientport;
            set => SetProperty(ref _clientport, value);
        }


        private string _port = "0";

        public string Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        /// <summary>
        /// Initial value for Password; the editing constructor and InitData both overwrite it.
        /// </summary>
        private string _password = " ";

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private string _phoneNumber = "0";

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }

        /// <summary>
        /// Initial supervision time; InitData replaces it with 10 for a new server.
        /// </summary>
        private string _supervision = "15";

        public string Supervision
        {
            get => _supervision;
            set => SetProperty(ref _supervision, value);
        }

        public Tuple<OAPProtocolVersion, string> OAPVersion
        {
            get => oapVersion;
            set => SetProperty(ref oapVersion, value);
        }

        /// <summary>
        /// Initial Client value; InitData sets it to the empty string for a new server.
        /// </summary>
        private string client = " ";

        public string Client
        {
            get => client;
            set => SetProperty(ref client, value);
        }

        /// <summary>
        /// Each label is looked up in the translation dictionary every time it is read.
        /// </summary>
        public string LabelIP => Translation.dictionary.Instance["IP"];
        public string LabelPort => Translation.dictionary.Instance["Port"];
        public string LabelSubscriptionPort => Translation.dictionary.Instance["Subscription port"];
        public string LabelOAPVersion => Translation.dictionary.Instance["OAP version"];
        public string LabelSupervision => Translation.dictionary.Instance["Supervision time"];
        public string LabelPhoneNumber => Translation.dictionary.Instance["Phone number"];
        public string LabelClient => Translation.dictionary.Instance["Client"];
        public string LabelEncryption => Translation.dictionary.Instance["Encryption"];
        public string LabelPassword => Translation.dictionary.Instance["Password"];
        public string LabelReceivingDevices => Translation.dictionary.Instance["Receiving devices"];
        #endregion
    }
}
