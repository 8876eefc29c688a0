/*
 * Models a detector reached over SNMP through a central unit further up the element tree, plus a
 * family of group element types. RaiseStateChanged decodes the detector's FLAxx_state integer into
 * an ObvariaFLAState and passes each flag through SetElemState, which logs only when the Kernel
 * accepts a real change. DoCommand runs GetTemperature or GetVoltage on demand; each climbs the
 * parent chain to an ObvariaCentralUnit, sends one SNMP query and writes the reading as a device
 * log. GetLogicalParents resolves sector, then area, then the physical parent. Both the Kernel and
 * the AppObjects registry are shared singletons, and ObvariaSNMPData must be filled before any OID
 * lookup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using Obvaria.States;
using IntegrationsCommunication.SNMP;
using Lextm.SharpSnmpLib;
using Logs;
using Logs.Enum;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A detector whose state comes from SNMP answers, and which also reads temperature and voltage
    /// on command. Besides its own flags it copies the synchronized and wrong-serial-number states
    /// from its monitoring unit.
    /// </summary>
    [Serializable]
    public class ObvariaDetector : Detector, Obvaria.Interfaces.IObvariaElement, INotifyStateAndElement, Obvaria.Interfaces.IObvariaDevice, IUndeletableElement
    {

        /// <summary>
        /// Compared against ObvariaDetectorType values in IsObvariaFLADetector, which decides
        /// whether the magnet open/closed state is tracked. It is filled from the JSON description.
        /// </summary>
        public int DetectorType
        {
            get;
            set;
        }

        public long ObvariaDeviceId
        {
            get; set;
        }

        public ObvariaElementType ObvariaElement
        {
            get;
            set;
        }

        public string ParentDeviceType
        {
            get;
            set;
        }

        /// <summary>
        /// When true, an alarm bit in the state word does not raise State.alarm. The non-alarm
        /// branch runs instead, so alarm is cleared and sabotage, tamper, damage and violation are
        /// still evaluated.
        /// </summary>
        public bool IsIgnoreAlarm
        {
            get;
            set;
        }

        public string SerialNumber
        {
            get;
            set;
        }

        public int ParentDeviceNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Filled from FlmId by the JSON constructor. The state lookups use MonitoringUnitId
        /// instead.
        /// </summary>
        public int MonitoringUnitNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Id of the app object whose synchronized and wrongSerialNumber states this detector
        /// copies. The value 0 means none, and both lookups then report false.
        /// </summary>
        public long MonitoringUnitId
        {
            get;
            set;
        }

        /// <summary>
        /// 0 means no sector, so GetLogicalParents falls back to PartitionNb and then to the
        /// physical parent.
        /// </summary>
        public int SectorId
        {
            get;
            set;
        }

        /// <summary>
        /// Copied from JSON. State.bypass is removed from PossibleStates, so this value is not
        /// shown as a state.
        /// </summary>
        public int Bypass
        {
            get;
            set;
        }

        public int levelAlarm
        {
            get;
            set;
        }

        /// <summary>
        /// True only when MonitoringUnitId is non-zero, the registry knows that id, and that object
        /// has State.synchronized active.
        /// </summary>
        bool IsSynchronized()
        {
            bool result = false;
            if (MonitoringUnitId == 0)
            {
                return false;
            }
            var flm = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(MonitoringUnitId);
            if (flm == null)
            {
                result = false;
            }
            else
            {
                result = flm.HasActive(State.synchronized);
            }
            return result;
        }

        /// <summary>
        /// Same lookup as IsSynchronized, but it reads State.wrongSerialNumber from the monitoring
        /// unit.
        /// </summary>
        bool HasFlmWrongSerialNumberState()
        {
            bool result = false;
            if(MonitoringUnitId == 0)
            {
                return false;
            }
            var flm = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(MonitoringUnitId);
            if (flm == null)
            {
                result = false;
            }
            else
            {
                result = flm.HasActive(State.wrongSerialNumber);
            }
            return result;
        }

        /// <summary>
        /// Changes a state and logs the transition. HasActive is checked on this object, and every
        /// caller in this file passes this as ao. A log is written only when the value differs, the
        /// Kernel's SetState returns true and showLog is set. When the value is unchanged, SetState
        /// is still called but nothing is logged, so repeated polls of an armed detector give no
        /// repeated "armed" entries.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, Logs.Enum.LogType begin, string beginText, Logs.Enum.LogType end, string endText, bool showLog = true)
        {
            if (HasActive(s) != val)
            {
                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val))
                {
                    if (showLog)
                    {
                        AddLog(ao, val, begin, beginText, end, endText);
                    }
                    // Raising alarm also raises alarmProgram on this object. Clearing alarm does
                    // not clear alarmProgram here.
                    if (s == State.alarm)
                    {
                        if (val)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, val);
                        }
                    }
                }
            }
            else
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val);
            }
        }

        /// <summary>
        /// val picks the begin or the end log type and text. Only a begin of type LogType.alarm
        /// creates an Alarm record; every other case creates a DeviceLog.
        /// </summary>
        void AddLog(AppObject ao, bool val, Logs.Enum.LogType begin, string beginText, Logs.Enum.LogType end, string endText)
        {
            DeviceLog log;
            if (val)
            {
                if (begin == LogType.alarm)
                {
                    log = new Alarm(begin, ao, ao.Name, beginText, DateTime.Now, null);
                }
                else
                {
                    log = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now, true);
                }
            }
            else
            {
                log = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now, true);
            }
            if (log != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
            }
        }

        /// <summary>
        /// Returns the OIDs whose Description is the state name for this detector, with DetectorNb
        /// padded to two digits (DetectorNb 7 gives "FLA07_state"). ObvariaSNMPData must be set
        /// first.
        /// </summary>
        public List<ObvariaOID> ObvariaOIDStates()
        {
            List<ObvariaOID> response = new List<ObvariaOID>();
            foreach (ObvariaOID oid in ObvariaSNMPData)
            {
                // the object is FLAXX_state
                if (oid.Description == string.Format("FLA{0}_state", DetectorNb.ToString("D2")))
                {
                    response.Add(oid);
                }
            }
            return response;
        }

        /// <summary>
        /// Handles the SNMP answer for this detector; responses for other objects are ignored. Any
        /// exception, including a missing value or one other than Integer32 or SNMP Null, marks the
        /// detector disconnected and is written to the error file.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            // Starts as the bare name and gains the OID description once the request matches, so
            // the error log can name the object that failed.
            string aoName = this.Name;
            try
            {
                // A null response is turned into an exception so that the catch marks the detector
                // disconnected.
                if (e.Response == null)
                {
                    throw new Exception(dictionary.Instance["NoData"]);
                }
                
                // the object is FLAXX_state
                if (e.Request.Description == string.Format("FLA{0}_state", DetectorNb.ToString("D2")))
                {
                    aoName = this.Name + e.Request.Description;
                    // Incomplete answers are ignored, and the connected state is left as it was.
                    if (e.IsComplete)
                    {
                        // Connected is set before the value is checked. A later exception in this
                        // block sets it back to false in the catch.
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                        // Only the first variable is read. An empty response leaves val null, so
                        // no other state changes, yet the detector stays marked connected.
                        var val = e.Response.FirstOrDefault();
                        if (val != null)
                        {
                            if (val.Data == null)
                            {
                                throw new Exception(dictionary.Instance["NoData"]);
                            }
                            if (!(val.Data is Integer32) && !(val.Data is Null))
                            {
                                string dataType = dictionary.Instance["UnknownDataType"];
                                Type valueType = val.Data.GetType();
                                if (valueType != null)
                                {
                                    dataType = valueType.Name;
                                }
                                throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " + dictionary.Instance["Received data type"] + ": " + dataType);
                            }
                            // An SNMP Null is mapped to state 0.
                            ObvariaFLAState container = new ObvariaFLAState(val.Data is Null ? 0 : ((Integer32)val.Data).ToInt32());
                            if (container != null)
                            {
                                
                                // Armed is updated silently, because showLog is false.
                                SetElemState(this, State.armed, container.Armed, LogType.armed, dictionary.Instance["armed"], LogType.disarmed,
                                    dictionary.Instance["uarmed"], false);
                                // The magnet open/closed state is tracked only for types outside
                                // the IsObvariaFLADetector list.
                                if (!IsObvariaFLADetector())
                                {
                                    SetElemState(this, State.open, container.MagnetOpened, LogType.open, dictionary.Instance["Gate opened"],
                                  LogType.close, dictionary.Instance["Gate closed"], true);
                                }
                                // While an alarm is active, tamper, sabotage and violation are
                                // forced false, so only the alarm itself is reported. Tamper is
                                // cleared before alarm is raised.
                                if (container.Alarm && !IsIgnoreAlarm)
                                {
                                    SetElemState(this, State.tamper, false, LogType.tamper,
                                        dictionary.Instance["Sabotage"], LogType.endTamper, dictionary.Instance["End of sabotage"],
                                        true);

                                    SetElemState(this, State.alarm, true, LogType.alarm,
                                        dictionary.Instance["Alarm"], LogType.endOfAlarm, dictionary.Instance["End of alarm"],
                                        true);
                                    
                                    SetElemState(this, State.sabotage, false, Logs.Enum.LogType.sabotage,
                                        dictionary.Instance["Sabotage"], Logs.Enum.LogType.endSabotage, dictionary.Instance["End of sabotage"],
                                        true);

                                    SetElemState(this, State.violation, false, LogType.violation,
                                        dictionary.Instance["Violation"], LogType.endOfViolationAlarm, dictionary.Instance["EndOfViolationInAlarm"],
                                        true);
                                }
                                else
                                {
                                    // Without an alarm, alarm is cleared and each fault flag is
                                    // mapped on its own. For example, a word with only Tamper set
                                    // raises both sabotage and tamper, and clears damage and
                                    // violation.
                                    SetElemState(this, State.alarm, false, LogType.alarm,
                                        dictionary.Instance["Alarm"], LogType.endOfAlarm, dictionary.Instance["End of alarm"],
                                        true);

                                    // Sabotage covers three bits: Sabotage, MagnetSabotage and
                                    // Tamper.
                                    if (container.Sabotage || container.MagnetSabotage || container.Tamper)
                                    {
                                        SetElemState(this, State.sabotage, true, Logs.Enum.LogType.sabotage,
                                            dictionary.Instance["Sabotage"], Logs.Enum.LogType.endSabotage, dictionary.Instance["End of sabotage"],
                                            true);
                                    }
                                    else
                                    {
                                        SetElemState(this, State.sabotage, false, Logs.Enum.LogType.sabotage,
                                            dictionary.Instance["Sabotage"], Logs.Enum.LogType.endSabotage, dictionary.Instance["End of sabotage"],
                                            true);
                                    }
                                    if (container.Tamper)
                                    {
                                        SetElemState(this, State.tamper, true, Logs.Enum.LogType.tamper,
                                            dictionary.Instance["Sabotage"], Logs.Enum.LogType.endTamper, dictionary.Instance["End of sabotage"],
                                            true);
                                    }
                                    else
                                    {
                                        SetElemState(this, State.tamper, false, Logs.Enum.LogType.tamper,
                                            dictionary.Instance["Sabotage"], Logs.Enum.LogType.endTamper, dictionary.Instance["End of sabotage"],
                                            true);
                                    }
                                    // Damage is raised when the detector is Lost or OutOfRange.
                                    if (container.Lost || container.OutOfRange)
                                    {
                                        SetElemState(this, State.damage, true, Logs.Enum.LogType.damage,
                                            dictionary.Instance["Damage"], Logs.Enum.LogType.endDamage, dictionary.Instance["End of damage"],
                                            true);
                                    }
                                    else
                                    {
                                        SetElemState(this, State.damage, false, Logs.Enum.LogType.damage,
                                            dictionary.Instance["Damage"], Logs.Enum.LogType.endDamage, dictionary.Instance["End of damage"],
                                            true);
                                    }
                                    // Violation follows the Movement bit directly.
                                    SetElemState(this, State.violation, container.Movement, Logs.Enum.LogType.violation,
                                       dictionary.Instance["Violation"], Logs.Enum.LogType.endOfViolationAlarm, dictionary.Instance["End of violation"],
                                       true);
                                }

                                // These two states are copied from the monitoring unit in both
                                // branches, so they refresh on every complete answer.
                                if (IsSynchronized())
                                {
                                    SetElemState(this, State.synchronized, true, Logs.Enum.LogType.synchronized,
                                        dictionary.Instance["synchronized"], Logs.Enum.LogType.unSynchronized, dictionary.Instance["unsynchronized"],
                                        true);
                                }
                                else
                                {
                                    SetElemState(this, State.synchronized, false, Logs.Enum.LogType.synchronized,
                                        dictionary.Instance["synchronized"], Logs.Enum.LogType.unSynchronized, dictionary.Instance["unsynchronized"],
                                        true);
                                }
                                if (HasFlmWrongSerialNumberState())
                                {
                                    SetElemState(this, State.wrongSerialNumber, true, Logs.Enum.LogType.wrongSerialNumberFLM,
                                        dictionary.Instance["WrongSerialNumberFLM"], Logs.Enum.LogType.WrongSerialNumberFLMRestored, dictionary.Instance["WrongSerialNumberFLMRestored"],
                                        true);
                                }
                                else
                                {
                                    SetElemState(this, State.wrongSerialNumber, false, Logs.Enum.LogType.wrongSerialNumberFLM,
                                        dictionary.Instance["WrongSerialNumberFLM"], Logs.Enum.LogType.WrongSerialNumberFLMRestored, dictionary.Instance["WrongSerialNumberFLMRestored"],
                                        true);
                                }
                                
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure above, including bad data, marks the detector disconnected. It is
                // then written to the error file under aoName.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + aoName + " ", ex);
            }
        }

        /// <summary>
        /// Converts the flag with Tools.BoolToInt before passing it to the Kernel's SetState, the
        /// same way RaiseStateChanged sets connected.
        /// </summary>
        public void SetConnectedState(bool val)
        {
            SingletonBase<Kernel, KernelFactory>.Instance.SetState(this,State.connected, Tools.BoolToInt(val));
        }
        /// <summary>
        /// Lets the type be built without arguments, which deserialization needs.
        /// </summary>
        public ObvariaDetector()
        {
            
        }

        public ObvariaDetector(string name, long parent, int nb) : base(name, parent, nb)
        {

        }

        /// <summary>
        /// DetectorId becomes the detector number, FlmId goes to MonitoringUnitNumber and AreaId
        /// goes to PartitionNb. MonitoringUnitId is not set here.
        /// </summary>
        public ObvariaDetector(string name, long parent, ObvariaJSONDetector jsonDetector):base(name, parent, jsonDetector.DetectorId)
        {
            this.DetectorType = jsonDetector.DetectorType;
            this.MonitoringUnitNumber = jsonDetector.FlmId;
            this.PartitionNb = jsonDetector.AreaId;
            this.SectorId = jsonDetector.SectorId;
            this.Bypass = jsonDetector.Bypass;
        }

        /// <summary>
        /// The three OID names this detector answers to, built on each read. For DetectorNb 12 they
        /// are FLA12_state, FLA12_temperature and FLA12_voltage. It is excluded from XML because it
        /// is derived.
        /// </summary>
        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                return new List<string>() {
                    string.Format("FLA{0}_state", DetectorNb.ToString("D2")),
                    string.Format("FLA{0}_temperature", DetectorNb.ToString("D2")),
                    string.Format("FLA{0}_voltage", DetectorNb.ToString("D2")),
                };
            }
        }

        /// <summary>
        /// OID list searched by Description in ObvariaOIDStates, GetTemperature and GetVoltage.
        /// </summary>
        public List<ObvariaOID> ObvariaSNMPData
        {
            get; set;
        }

        /// <summary>
        /// The base states without bypass, plus the states this detector can report or copy from
        /// its monitoring unit.
        /// </summary>
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> s = new List<State>();
                s.AddRange(base.PossibleStates);
                s.Remove(State.bypass);
                s.Add(State.open); // magnetic sensor
                s.Add(State.overvoltage);
                s.Add(State.undervoltage);
                s.Add(State.tamper);
                s.Add(State.damage);
                s.Add(State.synchronized);
                s.Add(State.transmitionError);
                s.Add(State.wrongSerialNumber);
                s.Add(State.flmError);
                return s;
            }
        }

        /// <summary>
        /// Temperature and voltage come first, then the base orders. DoCommand handles only these
        /// two kinds itself.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Calsavex.NIS.Common.Order> PossibleOrders
        {
            get
            {
                List<Order> o = new List<Order>
                {
                    new Order(OrderKind.Temperature),
                    new Order(OrderKind.voltage)
                };
                o.AddRange(base.PossibleOrders);
                return o;
            }
        }

        /// <summary>
        /// Reads the temperature once and logs it. If no temperature OID is configured, a NISErrors
        /// log "No event assigned" is written. Every exception becomes a NISErrors device log with
        /// the short message, plus an error file entry with the full message.
        /// </summary>
        public void GetTemperature()
        {
            try
            {
                ObvariaOID temCode = ObvariaSNMPData.Where(x => x.Description == string.Format("FLA{0}_temperature", DetectorNb.ToString("D2"))).FirstOrDefault();
                if (temCode != null)
                {
                    AppObject ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
                    // Walks up through ParentId until it reaches an ObvariaCentralUnit. If the
                    // chain ends first, the null parent is dereferenced and the resulting
                    // exception is handled by the catch.
                    while (!(ao is ObvariaCentralUnit))
                    {
                        ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)ao).ParentId);
                    }
                    if (ao != null)
                    {
                        string name = Name + temCode.Description;
                        // The request is built by the central unit from the OID description and
                        // this detector. The name identifies the query as detector name plus
                        // description.
                        SNMPResponse response = ((ObvariaCentralUnit)ao).SendMessage(((ObvariaCentralUnit)ao).GetVariableDeviceStateByPattern(temCode.Description, this), name);
                        // SNMP errors are rethrown so that the catch records them like any other
                        // failure.
                        if (response.HasError)
                        {
                            throw response.ErrorException;
                        }

                        // An answer with no variables logs nothing and raises no error.
                        if (response.Data != null && response.Data.Any())
                        {
                            Variable value = response.Data.FirstOrDefault();
                            if (value != null)
                            {
                                if (value.Data == null)
                                {
                                    throw new Exception(dictionary.Instance["NoData"]);
                                }
                                // Unlike the state answer, an SNMP Null is rejected here, because
                                // only Integer32 is accepted.
                                if (!(value.Data is Integer32))
                                {
                                    string dataType = dictionary.Instance["UnknownDataType"];
                                    Type valueType = value.Data.GetType();
                                    if (valueType != null)
                                    {
                                        dataType = valueType.Name;
                                    }
                                    throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " + dictionary.Instance["Received data type"] + ": " + dataType);
                                }
                                int temp = ((Integer32)value.Data).ToInt32();
                                // The integer is shown as degrees Celsius, so 23 gives
                                // "Temperature: 23°C" with a translated label.
                                string msg = dictionary.Instance["Temperature"] + ": " + temp.ToString() + "°C";
                                DeviceLog log = new DeviceLog(LogType.temperature, this, this.Name, msg, DateTime.Now, true);
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                            }

                        }
                    }
                }
                else
                {
                    DeviceLog log = new DeviceLog(LogType.NISErrors, this, this.Name, dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("ObvariaDetector Temperature error " + Name + " " + dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                DeviceLog log = new DeviceLog(LogType.NISErrors, this, this.Name, dictionary.Instance["Error"] + " " + ObvariaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error on get temperature " + Name + " " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// Runs the detector's two own orders. Any other kind does nothing here.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            switch (order.Kind)
            {
                case OrderKind.Temperature:
                    this.GetTemperature();
                    break;
                case OrderKind.voltage:
                    this.GetVoltage();
                    break;
            }
        }

        
        /// <summary>
        /// Same flow as GetTemperature, but it uses the FLAxx_voltage OID, writes a LogType.voltage
        /// entry and gives the value in millivolts, so 12000 gives "Voltage: 12000 mV".
        /// </summary>
        void GetVoltage()
        {
            try
            {
                ObvariaOID temCode = ObvariaSNMPData.Where(x => x.Description == string.Format("FLA{0}_voltage", DetectorNb.ToString("D2"))).FirstOrDefault();
                if (temCode != null)
                {
                    AppObject ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
                    while (!(ao is ObvariaCentralUnit))
                    {
                        ao = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)ao).ParentId);
                    }
                    if (ao != null)
                    {
                        string name = Name + temCode.Description;
                        SNMPResponse response = ((ObvariaCentralUnit)ao).SendMessage(((ObvariaCentralUnit)ao).GetVariableDeviceStateByPattern(temCode.Description, this), name);
                        if (response.HasError)
                        {
                            throw response.ErrorException;
                        }
                        if (response.Data != null && response.Data.Any())
                        {
                            Variable value = response.Data.FirstOrDefault();
                            if (value != null)
                            {
                                if (value.Data == null)
                                {
                                    throw new Exception(dictionary.Instance["NoData"]);
                                }
                                if (!(value.Data is Integer32))
                                {
                                    string dataType = dictionary.Instance["UnknownDataType"];
                                    Type valueType = value.Data.GetType();
                                    if (valueType != null)
                                    {
                                        dataType = valueType.Name;
                                    }
                                    throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " + dictionary.Instance["Received data type"] + ": " + dataType);
                                }
                                int temp = ((Integer32)value.Data).ToInt32();
                                string msg = dictionary.Instance["Voltage"] + ": " + temp.ToString() + " mV";
                                DeviceLog log = new DeviceLog(LogType.voltage, this, this.Name, msg, DateTime.Now, true);
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                            }

                        }
                    }
                }
                else
                {
                    DeviceLog log = new DeviceLog(LogType.NISErrors, this, this.Name, dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("ObvariaDetector Voltage error " + Name + " " + dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                DeviceLog log = new DeviceLog(LogType.NISErrors, this, this.Name, dictionary.Instance["Error"] + " " + ObvariaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error on get voltage " + Name + " " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        public event EventHandler<ObvariaStateEvent> OnStateChanged;

        public event EventHandler OnEventChanged;

        /// <summary>
        /// The physical parent is the element whose Id equals ParentId. If there is none, the
        /// shared empty array is returned.
        /// </summary>
        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            AppObject parent = elements.Where(e => e.Id == ParentId).FirstOrDefault();
            if (parent == null)
            {
                return AppObject.s_emptyParents;
            }
            else
            {
                return new AppObject[] { parent };
            }
        }

        /// <summary>
        /// Prefers sector over area over physical parent. For example, SectorId 3 matching a sector
        /// with AreaNb 2 returns that sector and area 2, and also sets PartitionNb to 2. If the
        /// sector is found but the area is not, only the sector is returned. A sector or partition
        /// that cannot be found falls back to GetParents.
        /// </summary>
        public override IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements)
        {
            List<AppObject> logicalParents = new List<AppObject>();

            if (this.SectorId != 0)
            {
                ObvariaSector sector = elements.Where(x => x is ObvariaSector && (x as ObvariaSector).Nb == SectorId).Select(a => a as ObvariaSector).FirstOrDefault();
                if (sector != null)
                {
                    logicalParents.Add(sector);
                    ObvariaArea area = elements.Where(x => x is ObvariaArea && (x as ObvariaArea).PartitionNb == sector.AreaNb).Select(x => x as ObvariaArea).FirstOrDefault();
                    if (area != null)
                    {
                        // Side effect: the partition number follows the sector's area, so
                        // LogicalParentID changes with it.
                        this.PartitionNb = area.PartitionNb;
                        logicalParents.Add(area);
                    }
                }
                else
                {
                    logicalParents.AddRange(GetParents(elements));
                }
            }
            else if (this.PartitionNb != 0)
            {
                AppObject parent = elements.Where(x => x is ObvariaArea && (x as ObvariaArea).PartitionNb == this.PartitionNb).FirstOrDefault();
                if (parent != null)
                {
                    if (parent is ObvariaArea)
                    {
                        logicalParents.Add(parent);
                    }
                }
                else
                {
                    logicalParents.AddRange(GetParents(elements));
                }
            }
            else
            {
                logicalParents.AddRange(GetParents(elements));
            }
            return logicalParents;
        }

        /// <summary>
        /// Lists the detector types whose magnet open/closed state RaiseStateChanged skips.
        /// </summary>
        public bool IsObvariaFLADetector()
        {
            bool result = false;
            if (DetectorType == (int)ObvariaDetectorType.Control || DetectorType == (int)ObvariaDetectorType.InControl
                    || DetectorType == (int)ObvariaDetectorType.IRArray01 || DetectorType == (int)ObvariaDetectorType.IRArray02 ||
                    DetectorType == (int)ObvariaDetectorType.HF457m || DetectorType == (int)ObvariaDetectorType.HF340m || DetectorType == (int)ObvariaDetectorType.HF103m || DetectorType == (int)ObvariaDetectorType.HF905m || DetectorType == (int)ObvariaDetectorType.HF2411
                    || DetectorType == (int)ObvariaDetectorType.ObvariaFLA)
            {
                result = true;
            }

            return result;
        }
        public override Type TypeofParent
        {
            get
            {
                return typeof(ObvariaArea);
            }
        }

        /// <summary>
        /// Maps to PartitionNb, so the setter narrows the long to int.
        /// </summary>
        public override long LogicalParentID
        {
            get
            {
                return PartitionNb;
            }
            set
            {
                PartitionNb = (int)value;
            }
        }

        /// <summary>
        /// Detector-specific log types come first, then the base list. Concat keeps any duplicates.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                IEnumerable<LogType> enums = new List<LogType>() {
                    LogType.endOfAlarm ,
                    LogType.inputClose ,
                    LogType.wrongSerialNumberFLM ,
                    LogType.WrongSerialNumberFLMRestored ,
                    LogType.controlRestored ,
                    LogType.controlProblem ,
                    LogType.irArrayRestored ,
                    LogType.irArrayProblem ,
                    LogType.close ,
                    LogType.open ,
                    LogType.tamper,
                    LogType.endTamper,
                    LogType.violation ,
                    LogType.endOfViolationAlarm ,
                    LogType.damage ,
                    LogType.voltage ,
                    LogType.endDamage ,
                    LogType.unSynchronized,
                    LogType.synchronized,
                    LogType.temperature,
                    LogType.endSabotage,
                    LogType.createUser,
                    LogType.NISErrors
                };
                enums = enums.Concat(base.PossibleLogTypes);
                return enums;
            }
        }

        public string OID
        {
            get; set;
        }

        public string DeviceType
        {
            get;
            set;
        }
        
    }

    /// <summary>
    /// Base of the group element types. CompareTo returns 1 for any argument, including the same
    /// group, so comparison-based sorting gets no order from a group's contents.
    /// </summary>
    [Serializable]
    public class ObvariaElementGroup : ElementGroup, IUndeletableElement
    {
        public ObvariaElementGroup()
        {

        }
     
        public ObvariaElementGroup(string name, long parentId) : base (name, parentId)
        {
            
        }

        public override int CompareTo(object obj)
        {
            return 1;
        }
    }

    /// <summary>
    /// This and each group class below add only pass-through constructors. The distinct type is
    /// their only difference from ObvariaElementGroup.
    /// </summary>
    [Serializable]
    public class ObvariaCentralUnitFLUGroup : ObvariaElementGroup
    {
        public ObvariaCentralUnitFLUGroup()
        {

        }

        public ObvariaCentralUnitFLUGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaSectorGroup : ObvariaElementGroup
    {
        public ObvariaSectorGroup()
        {

        }

        public ObvariaSectorGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaAreaGroup : ObvariaElementGroup
    {
        public ObvariaAreaGroup()
        {

        }

        public ObvariaAreaGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaInputGroup : ObvariaElementGroup
    {
        public ObvariaInputGroup()
        {

        }

        public ObvariaInputGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaOutputGroup : ObvariaElementGroup
    {
        public ObvariaOutputGroup()
        {

        }

        public ObvariaOutputGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaRelayGroup : ObvariaElementGroup
    {
        public ObvariaRelayGroup()
        {

        }

        public ObvariaRelayGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaMonitoringUnitFLMGroup : ObvariaElementGroup
    {
        public ObvariaMonitoringUnitFLMGroup()
        {

        }

        public ObvariaMonitoringUnitFLMGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaDetectorGroup : ObvariaElementGroup
    {
        public ObvariaDetectorGroup()
        {

        }

        public ObvariaDetectorGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaExpanderGroup : ObvariaElementGroup
    {
        public ObvariaExpanderGroup()
        {

        }

        public ObvariaExpanderGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaIODeviceGroup : ObvariaElementGroup
    {
        public ObvariaIODeviceGroup()
        {

        }

        public ObvariaIODeviceGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }

    [Serializable]
    public class ObvariaCameraGroup : ObvariaElementGroup
    {
        public ObvariaCameraGroup()
        {

        }

        public ObvariaCameraGroup(string name, long parentId) : base(name, parentId)
        {

        }
    }
}
