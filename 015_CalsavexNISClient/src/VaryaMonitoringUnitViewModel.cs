/*
 * Backs the monitoring unit editor. The constructor registers four validation rules keyed by
 * property name, copies every field of the given unit into change-notifying properties, and only
 * then subscribes its change handler. After that, each change to CentralNumber, IP, Port or
 * SerialNumber re-runs that property's rule. Each rule compares the value against the other
 * objects in AppObjects, skipping the one whose Id equals MainObject's. GetNewAppObject writes all
 * edited values back onto the same unit instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Helpers;
using Varya.Interfaces;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Client
{
    class VaryaMonitoringUnitViewModel : BasePropControlViewModel
    {
        /// <summary>
        /// Backing fields. The int values pass straight through to the unit's MonitoringUnit
        /// properties, with no range checks in this class.
        /// </summary>
        private int _rs485_address;
        private int _prefered_com;
        private int _recv_flm;
        private int _mode;
        private int _port;
        private int _bypass;
        private int _number;

        public VaryaMonitoringUnitViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaMonitoringUnit monit) : base(navigator, torlaren, objs)
        {
            // Each rule name matches a property name, and OnMonitoringUnitPropertyChanged calls
            // Validate with the same strings, so renaming a property means changing both places.
            AddRule("CentralNumber", delegate
            {
                return ValidateCentralNumber();
            });
            AddRule("IP", delegate
            {
                return ValidateDeviceIp();
            });
            AddRule("Port", delegate
            {
                return ValidateDeviceIpPort();
            });
            AddRule("SerialNumber", delegate
            {
                return ValidateSerialNumber();
            });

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

            // Subscribed after the initial copy, so loading a unit does not reach the handler's
            // Validate calls.
            PropertyChanged += OnMonitoringUnitPropertyChanged;
        }

        /// <summary>
        /// Assumes MainObject is a VaryaMonitoringUnit, as the constructor sets it. The values go
        /// onto that same instance, which the control then holds as the edited unit.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            VaryaMonitoringUnit monitoringUnit = MainObject as VaryaMonitoringUnit;

            monitoringUnit.Name = Name;
            monitoringUnit.SerialNumber = SerialNumber;
            monitoringUnit.IP = IP;
            monitoringUnit.Port = Port;
            monitoringUnit.MonitoringUnitBypass = Bypass;
            monitoringUnit.MonitoringUnitId = CentralNumber;
            monitoringUnit.MonitoringUnitRS485Address = RS485Address;
            monitoringUnit.MonitoringUnitPreferedCom = PreferedCom;
            monitoringUnit.MonitoringUnitReceive = RecvFlm;
            monitoringUnit.MonitoringUnitMode = Mode;
            return monitoringUnit as T;
        }

        private RuleResult ValidateCentralNumber()
        {

            // Only monitoring units are compared, by MonitoringUnitId, with the unit being edited
            // excluded by Id. If MainObject or AppObjects is null, the number is accepted. For
            // example, with another unit already numbered 5, entering 5 fails and 6 passes.
            if (MainObject != null && AppObjects != null && AppObjects.Where((AppObject x) => x is VaryaMonitoringUnit && ((VaryaMonitoringUnit)x).MonitoringUnitId == CentralNumber && x.Id != MainObject.Id).FirstOrDefault() != null)
            {
                    return new RuleResult(Translation.dictionary.Instance["Device with this number already exists"]);
            }

            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceIpPort()
        {
            // Checks the IP and port together, so this fails only when another object has both the
            // same address and the same port.
            return ValidateDeviceCredentials();
        }

        private RuleResult ValidateSerialNumber()
        {
            // Null, empty and whitespace-only serial numbers are rejected before the uniqueness
            // check.
            if (string.IsNullOrEmpty(_serialnumber) || string.IsNullOrWhiteSpace(_serialnumber))
            {
                return new RuleResult(Translation.dictionary.Instance["Serial number must be not empty"]);
            }
            // Unlike the number, the serial number must be unique across every IObvariaDevice, not
            // only monitoring units. The comparison is exact, so "A1" and "a1" count as different.
            if (MainObject != null && AppObjects != null && AppObjects.Where((AppObject x) => x is IObvariaDevice && ((IObvariaDevice)x).SerialNumber == _serialnumber && x.Id != MainObject.Id).FirstOrDefault() != null)
            {
                return new RuleResult(Translation.dictionary.Instance["Device with this serial number already exists"]);
            }

            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceCredentials()
        {
            // With no AppObjects there is nothing to compare against, so the pair is accepted.
            if (AppObjects != null)
            {
                // When MainObject is null every matching SystemIP counts; otherwise the object
                // with MainObject's Id is skipped. Convert.ToInt32 leaves the int Port unchanged.
                SystemIP systemIP = MainObject == null ? (SystemIP)AppObjects.Where(x => (x is SystemIP) && (((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port))).FirstOrDefault()
                    : (SystemIP)AppObjects.Where(x => (x is SystemIP) && (((SystemIP)x).IP == IP && ((SystemIP)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id)).FirstOrDefault();
                IObvariaNetworkDevice varya = MainObject == null ? (IObvariaNetworkDevice)AppObjects.Where(x => (x is IObvariaNetworkDevice) && (((IObvariaNetworkDevice)x).IP == IP && ((IObvariaNetworkDevice)x).Port == Convert.ToInt32(Port))).FirstOrDefault()
                    : (IObvariaNetworkDevice)AppObjects.Where(x => (x is IObvariaNetworkDevice) && (((IObvariaNetworkDevice)x).IP == IP && ((IObvariaNetworkDevice)x).Port == Convert.ToInt32(Port) && x.Id != MainObject.Id)).FirstOrDefault();
                if (systemIP != null || varya != null)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }
            return RuleResult.Valid;
        }

        private RuleResult ValidateDeviceIp()
        {
            // Null, empty or whitespace-only addresses fail before the format check.
            if (string.IsNullOrEmpty(_ip) || string.IsNullOrWhiteSpace(_ip))
            {
                return new RuleResult(Translation.dictionary.Instance["IP Address must be not empty"]);
            }
            var regex = new System.Text.RegularExpressions.Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            if (!regex.Match(_ip).Success)
            {
                return new RuleResult(Translation.dictionary.Instance["Enter the correct IP address"]);
            }
            IObvariaNetworkDevice varya = null;
            SystemIP systemIP = null;

            if (AppObjects != null)
            {
                varya = MainObject == null ? AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == _ip).Select(a => a as IObvariaNetworkDevice).FirstOrDefault()
                    : AppObjects.Where(x => x is IObvariaNetworkDevice && ((IObvariaNetworkDevice)x).IP == _ip && x.Id != MainObject.Id).Select(a => a as IObvariaNetworkDevice).FirstOrDefault();
                systemIP = MainObject == null ? AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip).Select(a => a as SystemIP).FirstOrDefault()
                    : AppObjects.Where(x => x is SystemIP && ((SystemIP)x).IP == _ip && x.Id != MainObject.Id).Select(a => a as SystemIP).FirstOrDefault();
                if (varya != null || systemIP != null)
                {
                    return new RuleResult(Translation.dictionary.Instance["Device with this credentials alredy exists"]);
                }
            }

            return RuleResult.Valid;
        }

        public string LabelSerialNumber
        {
            get
            {
                return Translation.dictionary.Instance["Serial number"];
            }
        }

        public string LabelIP
        {
            get
            {
                return Translation.dictionary.Instance["IP"];
            }
        }

        public string LabelPort
        {
            get
            {
                return Translation.dictionary.Instance["Port"];
            }
        }

        public string BypassText
        {
            get
            {
                // Only 1 shows "Yes"; every other value shows "No".
                if (Bypass == 1)
                    return Translation.dictionary.Instance["Yes"];
                else
                    return Translation.dictionary.Instance["No"];
            }
        }


        public string LabelBypass
        {
            get
            {
                return Translation.dictionary.Instance["Bypass"];
            }
        }

        public string LabelCentralNumber
        {
            get
            {
                return Translation.dictionary.Instance["Number"];
            }
        }

        public string LabelRS485Address
        {
            get
            {
                return Translation.dictionary.Instance["RS485Address"];
            }
        }

        public string LabelPreferedCom
        {
            get
            {
                return Translation.dictionary.Instance["Communication type"];
            }
        }

        public string LabelRecvFlm
        {
            get
            {
                return Translation.dictionary.Instance["Receiving FLM"];
            }
        }

        public string LabelMode
        {
            get
            {
                return Translation.dictionary.Instance["Mode"];
            }
        }
        string bypassText = "";

        private void OnMonitoringUnitPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);

            // Only the four properties with rules are validated. Changing IP re-runs only the IP
            // rule, so the handler re-checks the IP and port pair only when Port itself changes.
            if (e.PropertyName == "CentralNumber")
                Validate("CentralNumber");
            if (e.PropertyName == "IP")
                Validate("IP");
            if (e.PropertyName == "Port")
                Validate("Port");
            if (e.PropertyName == "SerialNumber")
                Validate("SerialNumber");
        }

        /// <summary>
        /// Recomputed from VaryaHelper on each read for the current PreferedCom value.
        /// </summary>
        public string PreferedComText
        {
            get
            {
                return VaryaHelper.GetPreferedComText(PreferedCom);
            }
        }

        public int PreferedCom
        {
            get
            {
                return this._prefered_com;
            }
            set
            {
                this.SetProperty(ref this._prefered_com, value, "PreferedCom");
            }
        }

        public int RecvFlm
        {
            get
            {
                return this._recv_flm;
            }
            set
            {
                this.SetProperty(ref this._recv_flm, value, "RecvFlm");
            }
        }

        public string ModeText
        {
            get
            {
                return VaryaHelper.GetFLMModeText(Mode);
            }
        }

        public int MaxNumber
        {
            get
            {
                return int.MaxValue;
            }
        }

        public int Mode
        {
            get
            {
                return this._mode;
            }
            set
            {
                this.SetProperty(ref this._mode, value, "Mode");
            }
        }

        /// <summary>
        /// Holds "0" until the constructor copies the unit's serial number. ValidateSerialNumber
        /// reads this field directly.
        /// </summary>
        string _serialnumber = "0";
        public string SerialNumber
        {
            get
            {
                return this._serialnumber;
            }
            set
            {
                this.SetProperty(ref this._serialnumber, value, "SerialNumber");
            }
        }

        public int RS485Address
        {
            get
            {
                return this._rs485_address;
            }
            set
            {
                this.SetProperty(ref this._rs485_address, value, "RS485Address");
            }
        }

        /// <summary>
        /// ValidateDeviceIp reads this field directly, while ValidateDeviceCredentials reads it
        /// through IP.
        /// </summary>
        private string _ip = "";
        public string IP
        {
            get
            {
                return _ip;
            }
            set
            {
                SetProperty(ref _ip, value, "IP");
            }
        }

        public int Port
        {
            get
            {
                return this._port;
            }
            set
            {
                this.SetProperty(ref this._port, value, "Port");
            }
        }

        /// <summary>
        /// Stored in _number and written back as MonitoringUnitId. The CentralNumber rule reports a
        /// clash with another unit's id.
        /// </summary>
        public int CentralNumber
        {
            get
            {
                return this._number;
            }
            set
            {
                this.SetProperty(ref this._number, value, "CentralNumber");
            }
        }

        public int Bypass
        {
            get
            {
                return this._bypass;
            }
            set
            {
                this.SetProperty(ref this._bypass, value, "Bypass");
            }
        }
    }
}
