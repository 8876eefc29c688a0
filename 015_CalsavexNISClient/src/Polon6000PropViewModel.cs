/*
 * Edits the connection and configuration settings of a Polon6000 central in a property panel. The
 * constructor chain registers the IP and Port rules, fills in defaults and then copies in an
 * existing object's values. Each later change of IP or Port re-runs its rule through
 * OnPropChanged. For a new central, CreateCentral builds the object from Name, IP and Port once
 * validation passes and pulls its generated configuration back into the properties.
 * GetNewAppObject then writes every property onto MainObject and returns it.
 */
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.P6000.ConfigurationXml;
using System.Text.RegularExpressions;


namespace Calsavex.NIS.Client
{
    class Polon6000PropViewModel : BasePropControlViewModel
    {
        /// <summary>
        /// Gives a typed view of the base MainObject; the cast throws if the base holds another
        /// AppObject type.
        /// </summary>
        private new Polon6000 MainObject { get => (Polon6000)base.MainObject; set => base.MainObject = value; }

        /// <summary>
        /// IP and Port go through SetProperty and have validation rules. The configuration
        /// properties in the region below are plain auto-properties with no change notification.
        /// </summary>
        public string IP
        {
            get => _ip;
            set => SetProperty(ref _ip, value);
        }
        /// <summary>
        /// Type is only ever set to a fixed display name here and is not written to the object.
        /// </summary>
        public string Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }
        public int Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        public string LabelIP => Translation.dictionary.Instance["IP"];
        public string LabelPort => Translation.dictionary.Instance["Port"];
        public string LabelType => Translation.dictionary.Instance["Central type"];

        private string _ip = "";
        private string _type = "";
        private int _port = 0;

        #region Properties

        public string ConfigurationDescription
        {
            get;
            set;
        }

        public string DeviceType
        {
            get;
            set;
        }

        public byte SlaveUnitId
        {
            get;
            set;
        }

        public ushort RegisterAddress
        {
            get;
            set;
        }

        public ushort DamageRegisterAddress
        {
            get;
            set;
        }

        public string CRC
        {
            get;
            set;
        }

        public Polon6000Timers PolonTimers
        {
            get;
            set;
        }

        public Polon6000Bus PolonBus
        {
            get;
            set;
        }
        #endregion
        
        /// <summary>
        /// Runs the three-argument constructor first, so the defaults (an empty IP and port 502)
        /// are replaced by the object's own values.
        /// </summary>
        public Polon6000PropViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs, Polon6000 ob) : this(navigator, torlaren, objs)
        {
            MainObject = ob;
            Name = MainObject.Name;
            IP = ob.IP;
            Port = ob.Port;
            ConfigurationDescription = ob.ConfigurationDescription;
            DeviceType = ob.DeviceType;
            SlaveUnitId = ob.SlaveUnitId;
            RegisterAddress = ob.RegisterAddress;
            DamageRegisterAddress = ob.DamageRegisterAddress;
            CRC = ob.CRC;
            // PolonTimers and PolonBus are assigned by reference, so the panel and the object
            // share the same instances.
            PolonTimers = ob.PolonTimers;
            PolonBus = ob.PolonBus;
        }


        #region Validation

      
        /// <summary>
        /// Calls the base handler for every change and validates only the property that changed, IP
        /// or Port.
        /// </summary>
        private void OnPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyNameChanged(sender, e);
            if (e.PropertyName == nameof(IP))
            {
                Validate(nameof(IP));
            }
            if (e.PropertyName == nameof(Port))
            {
                Validate(nameof(Port));
            }
        }

        /// <summary>
        /// Accepts the full unsigned 16-bit range: 502 and 0 pass, while -1 or 70000 fail with the
        /// translated range message.
        /// </summary>
        private RuleResult ValidateDeviceIpPort()
        {
            var retVal = RuleResult.Valid;
            if (Port < 0 || Port > 65535)
                return new RuleResult(Translation.dictionary.Instance["Port number must be between 0 and 65535"]);
            return RuleResult.Valid;
        }
        private RuleResult ValidateDeviceIp()
        {
            var retVal = RuleResult.Valid;
            // IsNullOrWhiteSpace also covers null and empty, so any blank entry fails here before
            // the pattern check.
            if (string.IsNullOrEmpty(_ip) || string.IsNullOrWhiteSpace(_ip))
            {
                return new RuleResult(Translation.dictionary.Instance["IP Address must be not empty"]);
            }
            var r = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            if (!r.Match(_ip).Success)
            {
                return new RuleResult(Translation.dictionary.Instance["Enter the correct IP address"]);
            }
            // Checks uniqueness by IP alone. When editing, the device with the same Id is excluded
            // so it does not clash with itself; for a new device, every Polon6000 counts.
            if (AppObjects != null)
            {
                Polon6000 dev;
                if (MainObject == null)
                    dev = AppObjects.Where(x => x is Polon6000 && ((Polon6000)x).IP == _ip).Select(a => a as Polon6000).FirstOrDefault();
                else
                    dev = AppObjects.Where(x => x is Polon6000 && ((Polon6000)x).IP == _ip && !(x.Id == MainObject.Id)).Select(a => a as Polon6000).FirstOrDefault();
                if (dev != null)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }
            
            return RuleResult.Valid;
        }

        /// <summary>
        /// Does nothing while any rule reports an error. Otherwise it replaces MainObject with a
        /// newly built central and copies that central's configuration values back. The next
        /// GetNewAppObject then writes those values rather than the empty defaults.
        /// </summary>
        public void CreateCentral()
        {
            if (!HasErrors)
            {
                MainObject = new Polon6000(Name, IP, Port);
                SlaveUnitId = MainObject.SlaveUnitId;
                DamageRegisterAddress = MainObject.DamageRegisterAddress;
                RegisterAddress = MainObject.RegisterAddress;
                ConfigurationDescription = MainObject.ConfigurationDescription;
                DeviceType = MainObject.DeviceType;
                CRC = MainObject.CRC;
                PolonTimers = MainObject.PolonTimers;
                PolonBus = MainObject.PolonBus;
            }
        }
        #endregion






        #region IPropControlViewModel implementation

        /// <summary>
        /// Attaches the handler and rules before assigning defaults. Port starts at 502 and IP
        /// starts empty, which fails the IP rule until an address is entered.
        /// </summary>
        public Polon6000PropViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs) : base(navigator, torlaren, objs)
        {
            PropertyChanged += OnPropChanged;
            AddRule(nameof(Port), () => ValidateDeviceIpPort());
            AddRule(nameof(IP), () => ValidateDeviceIp());

            IP = "";
            Port = 502;
            Type = "Polon 6000";
        }

        /// <summary>
        /// Runs both rules explicitly after base initialisation, so an empty or duplicate IP is
        /// flagged before any edit.
        /// </summary>
        public override void InitData()
        {
            base.InitData();

            Validate(nameof(IP));
            Validate(nameof(Port));
        }

        /// <summary>
        /// Needs MainObject to be set first, either by the four-argument constructor or by
        /// CreateCentral. It updates that same object in place and returns it.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            MainObject.Name = Name;
            MainObject.IP = IP;
            MainObject.Port = Port;
            MainObject.ConfigurationDescription = ConfigurationDescription;
            MainObject.DeviceType = DeviceType;
            MainObject.SlaveUnitId = SlaveUnitId;
            MainObject.RegisterAddress = RegisterAddress;
            MainObject.DamageRegisterAddress = DamageRegisterAddress;
            MainObject.CRC = CRC;
            MainObject.PolonTimers = PolonTimers;
            MainObject.PolonBus = PolonBus;
            return MainObject as T;
        }
        #endregion
    }
}
