/*
 * Holds editable copies of an existing monitoring unit's fields for binding and validates four of
 * them. The constructor registers one rule per validated property and copies the unit's values
 * into the properties. Only after that does it subscribe OnMonitoringUnitPropertyChanged, which
 * re-runs the rule whose property name changed. The rules read the shared AppObjects list and
 * exclude MainObject by Id, so a unit never conflicts with itself. GetNewAppObject copies the
 * edited values back onto MainObject.
 */
using Obvaria.Interfaces;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Edits an ObvariaMonitoringUnit in place. Number, IP, port and serial each have a rule that
    /// checks them against AppObjects, skipping the edited object by Id.
    /// </summary>
    internal class ObvariaMonitoringUnitViewModel : BasePropControlViewModel
    {
        /// <summary>
        /// Backing fields for the bound properties; each property writes them through SetProperty.
        /// </summary>
        private int _rs485_address;
        private int _prefered_com;
        private int _recv_flm;
        private int _mode;
        private int _port;
        private int _bypass;
        private string bypassText = "";
        private int _number;
        private string _serialnumber = "0";
        private string _ip = "";


        public ObvariaMonitoringUnitViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ObvariaMonitoringUnit monit) : base(navigator, torlaren, objs)
        {
            // Rules are keyed by nameof the property, so the strings passed to Validate in
            // OnMonitoringUnitPropertyChanged match these keys.
            AddRule(nameof(CentralNumber), () =>
            {
                return ValidateCentralNumber();
            });

            AddRule(nameof(IP), () =>
            {
                return ValidateDeviceIp();
            });

            AddRule(nameof(Port), () =>
            {
                return ValidateDeviceIpPort();
            });

            AddRule(nameof(SerialNumber), () =>
            {
                return ValidateSerialNumber();
            });

            // MainObject is assigned before the values are copied, so from here on any rule that
            // runs has an Id to exclude. monit must be non-null, or the Name read below throws.
            MainObject = monit;
            Name = monit.Name;
            SerialNumber = monit.SerialNumber;
            IP = monit.IP;
            Port = monit.Port;
            Bypass = monit.MonitoringUnitBypass;
            CentralNumber = monit.MonitoringUnitId;
            RS485Address = monit.MonitoringUnitRS485Address;
            PreferedCom = monit.MonitoringUnitPreferedCom;
            RecvFlm = monit.MonitoringUnitReceive;
            Mode = monit.MonitoringUnitMode;

            // Subscribed after the copies, so the initial values do not pass through
            // OnMonitoringUnitPropertyChanged.
            this.PropertyChanged += OnMonitoringUnitPropertyChanged;
        }

        /// <summary>
        /// Writes the edited values back into MainObject itself and returns that same instance. The
        /// as-cast gives null when T is not compatible with ObvariaMonitoringUnit.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            // The explicit cast throws InvalidCastException if MainObject is another type. The
            // caller gets back the very object passed to the constructor, now edited, not a copy.
            var mon = (ObvariaMonitoringUnit)MainObject;
            mon.Name = Name;
            mon.SerialNumber = this.SerialNumber;
            mon.IP = this.IP;
            mon.Port = this.Port;
            mon.MonitoringUnitBypass = this.Bypass;
            mon.MonitoringUnitId = this.CentralNumber;
            mon.MonitoringUnitRS485Address = this.RS485Address;
            mon.MonitoringUnitPreferedCom = this.PreferedCom;
            mon.MonitoringUnitReceive = this.RecvFlm;
            mon.MonitoringUnitMode = this.Mode;

            return mon as T;
        }

        private RuleResult ValidateCentralNumber()
        {
            // With no MainObject or no AppObjects, the number is accepted without a duplicate
            // search.
            if (MainObject is object && AppObjects is object)
            {
                // Example: AppObjects holds a unit with Id 5 and MonitoringUnitId 3. Editing the
                // unit with Id 7 and setting CentralNumber to 3 finds Id 5 and fails. Editing unit
                // Id 5 itself skips it and passes.
                if (AppObjects.Where(x => x is ObvariaMonitoringUnit && ((ObvariaMonitoringUnit)x).MonitoringUnitId == CentralNumber && x.Id != MainObject.Id).FirstOrDefault() is object)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this number already exists"]);
                }
            }
            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceIpPort()
        {
            int result = Port;

            // The range is checked first, so Port 70000 returns here without any duplicate search.
            // Values from 0 to 65535 go on to ValidateDeviceCredentials.
            if (result < 0 || result > 65535)
            {
                return new RuleResult(Translation.dictionary.Instance["Port number must be between 0 and 65535"]);
            }

            return ValidateDeviceCredentials();
        }

        private RuleResult ValidateSerialNumber()
        {
            // Null, empty and whitespace-only serials fail before the duplicate search.
            if (string.IsNullOrEmpty(_serialnumber) || string.IsNullOrWhiteSpace(_serialnumber))
            {
                return new RuleResult(Translation.dictionary.Instance["Serial number must be not empty"]);
            }

            if (MainObject is object && AppObjects is object)
            {
                // Serial numbers must be unique across every IObvariaDevice, not only monitoring
                // units.
                if (AppObjects.Where(x => x is IObvariaDevice && ((IObvariaDevice)x).SerialNumber == _serialnumber && x.Id != MainObject.Id).FirstOrDefault() is object)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this serial number already exists"]);
                }
            }

            return RuleResult.Valid;
        }

        /// <summary>
        /// The IP and port pair must not match any SystemIP or IObvariaNetworkDevice. With no
        /// MainObject, no object is excluded from the search.
        /// </summary>
        private RuleResult ValidateDeviceCredentials()
        {
            if (AppObjects is object)
            {
                SystemIP existingIpDevice;
                if (MainObject == null)
                {
                    existingIpDevice = (SystemIP)AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port)).FirstOrDefault();
                }
                else
                {
                    existingIpDevice = (SystemIP)AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id).FirstOrDefault();
                }
                IObvariaNetworkDevice existingObvariaDevice;
                if (MainObject == null)
                {
                    existingObvariaDevice = (IObvariaNetworkDevice)AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == IP && ((IObvariaNetworkDevice)x).Port == Convert.ToInt32(Port)).FirstOrDefault();
                }
                else
                {
                    existingObvariaDevice = (IObvariaNetworkDevice)AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == IP && ((IObvariaNetworkDevice)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id).FirstOrDefault();
                }
                if (existingIpDevice != null || existingObvariaDevice != null)
                {
                    return new RuleResult(dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }

            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceIp()
        {
            if (string.IsNullOrEmpty(_ip) || string.IsNullOrWhiteSpace(_ip))
            {
                return new RuleResult(Translation.dictionary.Instance["IP Address must be not empty"]);
            }
            var regex = new Regex("^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var match = regex.Match(_ip);
            if (!match.Success)
            {
                return new RuleResult(Translation.dictionary.Instance["Enter the correct IP address"]);
            }
            // Unlike ValidateDeviceCredentials, this search compares the IP alone. Any other
            // SystemIP or IObvariaNetworkDevice with the same address fails the IP rule, whatever
            // its port.
            IObvariaNetworkDevice existingDevice = null;
            SystemIP existingSystemDevice = null;
            if (AppObjects is object)
            {
                if (MainObject == null)
                {
                    existingDevice = AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == _ip).Select(a => a as IObvariaNetworkDevice).FirstOrDefault();
                }
                else
                {
                    existingDevice = AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == _ip && x.Id != MainObject.Id).Select(a => a as IObvariaNetworkDevice).FirstOrDefault();
                }

                if (MainObject == null)
                {
                    existingSystemDevice = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip).Select(a => a as SystemIP).FirstOrDefault();
                }
                else
                {
                    existingSystemDevice = AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip && x.Id != MainObject.Id).Select(a => a as SystemIP).FirstOrDefault();
                }

                if (existingDevice != null || existingSystemDevice != null)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }

            return RuleResult.Valid;
        }

        public string LabelSerialNumber { get => dictionary.Instance["Serial number"]; }
        public string LabelIP { get => dictionary.Instance["IP"]; }
        public string LabelPort { get => dictionary.Instance["Port"]; }
        public string BypassText
        {
            get
            {
                // Only a Bypass of exactly 1 reads as Yes; 0 and every other value read as No.
                if (this.Bypass == 1)
                {
                    return dictionary.Instance["Yes"];
                }
                else
                {
                    return dictionary.Instance["No"];
                }
            }
        }
        public string LabelBypass { get => dictionary.Instance["Bypass"]; }
        public string LabelCentralNumber { get => dictionary.Instance["Number"]; }
        public string LabelRS485Address { get => dictionary.Instance["RS485Address"]; }
        public string LabelPreferedCom { get => dictionary.Instance["Communication type"]; }
        public string LabelRecvFlm { get => dictionary.Instance["Receiving FLM"]; }
        public string LabelMode { get => dictionary.Instance["Mode"]; }




        private void OnMonitoringUnitPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Base handling runs first. After it, only the four ruled properties are re-validated,
            // so changes to Mode, Bypass and the like trigger no rule.
            base.OnPropertyNameChanged(sender, e);
            if (e.PropertyName == nameof(CentralNumber))
            {
                Validate(nameof(CentralNumber));
            }
            if (e.PropertyName == nameof(IP))
            {
                Validate(nameof(IP));
            }
            if(e.PropertyName == nameof(Port))
            {
                Validate(nameof(Port));
            }
            if(e.PropertyName==nameof(SerialNumber))
            {
                Validate(nameof(SerialNumber));
            }
        }
        public string PreferedComText
        {
            get => ObvariaHelper.GetPreferedComText(this._prefered_com);
        }
        public int PreferedCom
        {
            get => this._prefered_com;
            set => SetProperty(ref this._prefered_com, value);
        }
        public int RecvFlm
        {
            get => this._recv_flm;
            set => SetProperty(ref this._recv_flm, value);
        }
        public string ModeText
        {
            get => ObvariaHelper.GetFLMModeText(this._mode);
        }
        public int MaxNumber { get => Int32.MaxValue; }
        public int Mode
        {
            get => this._mode;
            set => SetProperty(ref this._mode, value);
        }

        public string SerialNumber
        {
            get => this._serialnumber;
            set => SetProperty(ref this._serialnumber, value);
        }
        public int RS485Address
        {
            get => this._rs485_address;
            set => SetProperty(ref this._rs485_address, value);
        }
        public string IP
        {
            get => this._ip;
            set => SetProperty(ref this._ip, value);
        }
        public int Port
        {
            get => this._port;
            set => SetProperty(ref this._port, value);
        }
        public int CentralNumber
        {
            get => this._number;
            set => SetProperty(ref this._number, value);
        }
        public int Bypass
        {
            get => this._bypass;
            set => SetProperty(ref this._bypass, value);
        }
    }
}
