/*
 * Represents one SNMP central unit and runs its connection, polling, trap handling and commands.
 * ForceConnect finds the configured agent and opens an SNMP session. After one successful state
 * read it starts background workers that poll the unit, its descendants, detectors and areas. Each
 * result flows through the RaiseStateChanged methods and the Set...State helpers into the Kernel
 * singleton, which holds states and logs. Traps enter at TrapListener_MessageReceived, are matched
 * to an agent output and dispatched by event number in AddEvent. DoCommand runs arm, disarm,
 * voltage and resynchronization, and Disconnect cancels the workers and marks the unit and its
 * children disconnected.
 */
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using Obvaria.States;
using IntegrationsCommunication.SNMP;
using IntegrationsCommunication.SNMP.Obvaria;
using Logs.Enum;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Utilities;
using Utilities.Enums;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Properties with public setters form the saved configuration. Members marked NonSerialized or
    /// XmlIgnore hold runtime state: the SNMP session, the background workers, the chosen agent and
    /// the heartbeat data. ForceConnect and the heartbeat handler rebuild that state, so a freshly
    /// loaded unit does nothing until a connect succeeds.
    /// </summary>
    [Serializable]
    public class ObvariaCentralUnit : SystemIP, IObvariaElement, INotifyStateAndElement, IObvariaDevice, ISNMPTrapReceivingDevice, IObvariaNetworkDevice, IAlarmSystem
    {
        /// <summary>
        /// Formatted with two digits ("D2") to build every descriptor name this unit looks up, e.g.
        /// 7 gives "FLU07_state" and "FLU07_general_state". A value of 100 or more gives three
        /// digits and so a different name.
        /// </summary>
        public int CentralUnitId { get; set; }

        /// <summary>
        /// The name, IP and port constructor sets this to "0" when it is empty. The JSON
        /// constructor copies it from the configuration as it is.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Copied from the JSON configuration by the second constructor.
        /// </summary>
        public string CentralUnitAccessCode { get; set; }

        public int TrapPort { get; set; }

        /// <summary>
        /// ForceConnect passes IP together with this port, not the base Port, to the SNMP
        /// communication object. Both get and set requests therefore go to this port.
        /// </summary>
        public int AgentPort { get; set; }

        /// <summary>
        /// Copied from the JSON configuration as text, through ToString on the configured address.
        /// </summary>
        public string CentralUnitExternIp { get; set; }

        public int CentralUnitExternPort { get; set; }

        /// <summary>
        /// Copied from the JSON configuration by the second constructor.
        /// </summary>
        public int CentralUnitbypass { get; set; }

        /// <summary>
        /// Holds the community in encrypted form, and this is the form that is saved. Code that
        /// needs the plain value goes through DecryptedCommunity.
        /// </summary>
        public string Community { get; set; }

        /// <summary>
        /// Plain-text view of Community, kept out of XML so that only the encrypted form is
        /// written. Errors in either direction are swallowed and give an empty string, so an
        /// unreadable stored value behaves like no community at all.
        /// </summary>
        [XmlIgnore]
        public string DecryptedCommunity
        {
            get
            {
                // An empty stored value short-cuts to an empty plain value without calling the
                // encryptor.
                if (string.IsNullOrEmpty(Community)) { return ""; }
                try
                {
                    // ForceConnect passes this value to the SNMP session as its community.
                    return Seldelor.Utilities.SimpleEncryptor.DecryptFromString(Community);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                // Setting null or empty clears the stored value instead of encrypting an empty
                // string.
                if (string.IsNullOrEmpty(value)) { Community = ""; return; }
                try
                {
                    Community = Seldelor.Utilities.SimpleEncryptor.EncryptToString(value);
                }
                catch
                {
                    Community = "";
                }
            }
        }

        /// <summary>
        /// Parsed by GetSnmpVersion into a SharpSnmpLib VersionCode. The text must match a member
        /// name exactly, case included. Numeric text is taken as the underlying value, and anything
        /// else falls back to V1.
        /// </summary>
        public string SNMPVersion { get; set; }

        public long ObvariaDeviceId { get; set; }

        /// <summary>
        /// ForceConnect matches this against the DeviceId of each entry in SNMPDevices. The first
        /// match becomes currentAgent, which trap matching and all arm and disarm commands depend
        /// on.
        /// </summary>
        public int AgentId { get; set; }

        /// <summary>
        /// Passed unchanged to the SNMP communication object in ForceConnect. The unit of this
        /// value is set by that class.
        /// </summary>
        public int SNMPTimeout { get; set; }

        /// <summary>
        /// Given in seconds. AskStateTimeoutInSecounds turns it into milliseconds for the pauses
        /// between polled reads and after each area in the arm-all and disarm-all commands.
        /// </summary>
        public int AskStateTimeout { get; set; }

        private int _askStateZonesTimeout = 0;
        /// <summary>
        /// Seconds between rounds of area polling in the zones worker. The default 0 makes the
        /// rounds run back to back, since Thread.Sleep(0) only yields.
        /// </summary>
        public int AskStateZonesTimeout
        {
            get => _askStateZonesTimeout;
            set => _askStateZonesTimeout = value;
        }

        private int _askStateDetectorTimeout = 0;
        /// <summary>
        /// Seconds between rounds of detector polling in the detector worker. The default 0 makes
        /// the rounds run back to back.
        /// </summary>
        public int AskStateDetectorsTimeout
        {
            get => _askStateDetectorTimeout;
            set => _askStateDetectorTimeout = value;
        }

        private long _askStateHeartbeatTimeout = 0;
        /// <summary>
        /// Seconds. HeartBeatControll sets it to five times the gap between the first two heartbeat
        /// traps. The watchdog uses it both as the allowed age of the oldest heartbeat and as its
        /// own sleep between checks.
        /// </summary>
        public long AskStateHeartbeatTimeout
        {
            get => _askStateHeartbeatTimeout;
            set => _askStateHeartbeatTimeout = value;
        }

        public ObvariaElementType ObvariaElement { get; set; }

        /// <summary>
        /// Null until ForceConnect creates it and null again after Disconnect. While it is null,
        /// SendMessage sends nothing, AskForConnect reports an error and SendSetMessage throws.
        /// </summary>
        [NonSerialized]
        private ObvariaSNMPCommnication Communication;

        [NonSerialized]
        private TcpClient TCPCommunication;

        /// <summary>
        /// Text of the last trap variable, stored by AddEvent before it dispatches. CheckLevelAlarm
        /// reads it to decide whether a detector event falls below that detector's alarm level.
        /// </summary>
        [NonSerialized]
        private object currentValueOfVariable;

        /// <summary>
        /// Set to true only while Disconnect runs. ForceConnect returns false in that window, so a
        /// reconnect cannot start halfway through a teardown.
        /// </summary>
        [XmlIgnore]
        private bool isDiconnecting;

        /// <summary>
        /// The configured SNMP agents. ForceConnect and every arm and disarm command treat null
        /// here as missing configuration and log that instead of sending anything.
        /// </summary>
        public List<ObvariaIODevice> SNMPDevices { get; set; }

        public event EventHandler<ObvariaStateEvent> OnStateChanged;
        public event EventHandler OnEventChanged;

        /// <summary>
        /// Sets state s of ao to val through the Kernel. The begin or end log is written only when
        /// the current value differs and the Kernel reports a change. A rising alarm also sets
        /// alarmProgram on this unit, not on ao. When the value already matches, SetState is still
        /// called but nothing is logged, so repeated polls of a steady state stay silent in the
        /// log.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            var hasActive = HasActive(s);
            if (hasActive != val)
            {
                // The log and the alarmProgram step both depend on SetState returning true.
                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val))
                {
                    AddLog(ao, val, begin, beginText, end, endText);
                    if (s == State.alarm)
                    {
                        if (val == true)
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
        /// A rising value with begin type Alarm becomes an Alarm entry. Any other rising value
        /// becomes a DeviceLog with the begin type and text, and a falling value a DeviceLog with
        /// the end type and text. Every entry is stamped with the local time and passed to the
        /// Kernel.
        /// </summary>
        private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            DeviceLog log;
            if (val)
            {
                if (begin == LogType.Alarm)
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
        /// Returns only the FLUnn_general_state entries of ObvariaSNMPData, e.g. CentralUnitId 5
        /// matches "FLU05_general_state". The two general-state pollers read exactly these. An
        /// empty result makes them return false, which AskForStates and AskForStatesSingle handle
        /// by disconnecting. ObvariaSNMPData must be set, and the parameterless constructor does
        /// not set it.
        /// </summary>
        public List<ObvariaOID> ObvariaOIDStates()
        {
            var result = new List<ObvariaOID>();
            foreach (var item in ObvariaSNMPData)
            {
                if ((item).Description == string.Format("FLU{0}_general_state", CentralUnitId.ToString("D2")))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Applies a polled response to this unit. It handles the unit state and general state
        /// OIDs, FLUnn_state and FLUnn_general_state where nn is CentralUnitId with two digits,
        /// e.g. 3 gives "FLU03_state". Any failure, including missing data or a value other than
        /// Integer32 or SNMP Null, marks the unit disconnected and is logged, not rethrown.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            // Starts as the unit name and gets the request description added once a branch
            // matches, so the error log in the catch names the OID that was being handled.
            var desc = Name;
            try
            {
                // A null response goes to the catch like any other failure, so the unit is marked
                // disconnected and the error is logged.
                if (e.Response == null)
                {
                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                }

                if (e.Request.Description == string.Format("FLU{0}_state", CentralUnitId.ToString("D2")))
                {
                    desc = Name + e.Request.Description;
                    // An incomplete event returns at once and leaves every state as it is, the
                    // connected state included.
                    if (e.IsComplete)
                    {
                        // A complete answer shows the device replied, so connected is set before
                        // the value is checked. A bad value afterwards throws, and the catch sets
                        // the unit disconnected again.
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                        // Only the first variable of the response is used. An empty response skips
                        // all state updates but leaves connected set.
                        var data = e.Response.FirstOrDefault();
                        if (data != null)
                        {
                            if (data.Data == null)
                            {
                                throw new Exception(Translation.dictionary.Instance["NoData"]);
                            }

                            if (!(data.Data is Integer32) && !(data.Data is Null))
                            {
                                string dataTypeString = Translation.dictionary.Instance["UnknownDataType"];
                                Type dataType = data.Data.GetType();
                                if (dataType != null)
                                {
                                    dataTypeString = dataType.Name;
                                }

                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + dataTypeString);
                            }

                            // An SNMP Null counts as 0.
                            var fluState = new ObvariaFLUState((data.Data is Null ? 0 : ((Integer32)data.Data).ToInt32()));

                            // Expander and monitoring-unit errors are applied only when such
                            // children exist under this unit. A unit without them never shows
                            // fleError or flmError from this read.
                            if (HasExpanders())
                            {
                                // fleError goes on the unit, and each expander gets the same flag.
                                // Through SetExpanderState it also reaches that expander's inputs,
                                // outputs and relays, with a Damage or Damage_Restore log.
                                SetElemState(this, State.fleError, fluState.FLEsNotOk, LogType.ObvariaFLEError, Translation.dictionary.Instance["FLEError"], LogType.ObvariaFLERestored, Translation.dictionary.Instance["FLEErrorRestored"]);
                                foreach (var exp in Expanders)
                                {
                                    SetExpanderState(exp, State.fleError, Tools.BoolToInt(fluState.FLEsNotOk), fluState.FLEsNotOk ? LogType.Damage : LogType.Damage_Restore);
                                }
                            }

                            if (HasFLMs())
                            {
                                SetElemState(this, State.flmError, fluState.FLMsNotOk, LogType.ObvariaFLMError, Translation.dictionary.Instance["FLMError"], LogType.ObvariaFLMRestored, Translation.dictionary.Instance["FLMErrorRestored"]);
                                foreach (var monit in MonitoringUnits)
                                {
                                    // Each monitoring unit and each of its detectors gets flmError
                                    // from the same bit. The detectors are updated through
                                    // SetElementState, which skips disconnected ones.
                                    SetMonitoringUnitState(monit, State.flmError, Tools.BoolToInt(fluState.FLMsNotOk), fluState.FLMsNotOk ? LogType.Damage : LogType.Damage_Restore);
                                    SetMonitoringUnitDetectorsState(monit, State.flmError, Tools.BoolToInt(fluState.FLMsNotOk), fluState.FLMsNotOk ? LogType.Damage : LogType.Damage_Restore, true);
                                }
                            }

                            // Either tamper flag sets tamper, and both must be clear before the
                            // tamper ends.
                            SetElemState(this, State.tamper, fluState.IrTamper || fluState.AccTamper, LogType.Tamper, Translation.dictionary.Instance["Sabotage"], LogType.Tamper_Restored, Translation.dictionary.Instance["End of sabotage"]);
                            SetElemState(this, State.overvoltage, fluState.Overvoltage, LogType.ObvariaOvervoltage, Translation.dictionary.Instance["Overvoltage"], LogType.ObvariaOvervoltageEnd, Translation.dictionary.Instance["End of overvoltage"]);
                            SetElemState(this, State.undervoltage, fluState.Undervoltage, LogType.ObvariaUndervoltage, Translation.dictionary.Instance["Undervoltage"], LogType.ObvariaUndervoltageEnd, Translation.dictionary.Instance["End of Undervoltage"]);
                            // Once wrongSerialNumber is active, AskForStates and
                            // AskForStatesSingle return without polling anything until it clears.
                            SetElemState(this, State.wrongSerialNumber, fluState.SNNotOk, LogType.WrongRFModuleSerialNumber, Translation.dictionary.Instance["WrongSerialNumber"], LogType.WrongRFModuleSerialNumberRestored, Translation.dictionary.Instance["WrongSerialNumberRestored"]);
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                // Handled independently of the branch above, although a request matches at most
                // one of the two descriptions.
                if (e.Request.Description == string.Format("FLU{0}_general_state", CentralUnitId.ToString("D2")))
                {
                    desc = Name + e.Request.Description;
                    if (e.IsComplete)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                        var data = e.Response.FirstOrDefault();
                        if (data != null)
                        {
                            if (data.Data == null)
                            {
                                throw new Exception(Translation.dictionary.Instance["NoData"]);
                            }

                            if (!(data.Data is Integer32) && !(data.Data is Null))
                            {
                                string dataTypeString = Translation.dictionary.Instance["UnknownDataType"];
                                Type dataType = data.Data.GetType();
                                if (dataType != null)
                                {
                                    dataTypeString = dataType.Name;
                                }

                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + dataTypeString);
                            }

                            // An SNMP Null counts as 0 here too, which clears every flag of the
                            // general state.
                            var generalState = new ObvariaFLUGeneralState((data.Data is Null ? 0 : ((Integer32)data.Data).ToInt32()));

                            // A rising alarm also sets alarmProgram on the unit, inside
                            // SetElemState.
                            if (generalState.Alarm)
                            {
                                SetElemState(this, State.alarm, true, LogType.Alarm, Translation.dictionary.Instance["Alarm"], LogType.Alarm_Restore, Translation.dictionary.Instance["End of alarm"]);
                            }
                            else
                            {
                                SetElemState(this, State.alarm, false, LogType.Alarm, Translation.dictionary.Instance["Alarm"], LogType.Alarm_Restore, Translation.dictionary.Instance["End of alarm"]);
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarm, Tools.BoolToInt(false));
                            }
                            SetElemState(this, State.damage, generalState.Failure, LogType.Damage, Translation.dictionary.Instance["Damage"], LogType.Damage_Restore, Translation.dictionary.Instance["End of damage"]);
                            SetElemState(this, State.sabotage, generalState.Sabotage, LogType.Sabotage, Translation.dictionary.Instance["Sabotage"], LogType.Sabotage_Restored, Translation.dictionary.Instance["End of sabotage"]);
                            // synchronized is the inverse of Desynch. Its begin log is therefore
                            // the synchronized one and its end log the unsynchronized one.
                            SetElemState(this, State.synchronized, !generalState.Desynch, LogType.ObvariaTimeSynchronized, Translation.dictionary.Instance["synchronized"], LogType.ObvariaTimeUnsynchronized, Translation.dictionary.Instance["unsynchronized"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure lands here, so polling callers never see an exception from this
                // method, only the disconnected state and the file log.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + desc + " ", ex);
            }
        }

        /// <summary>
        /// Used when the unit is created empty. SNMPDevices and ObvariaSNMPData stay null until
        /// they are assigned. With SNMPDevices null, ForceConnect returns false without connecting.
        /// </summary>
        public ObvariaCentralUnit()
        {

        }

        /// <summary>
        /// The checks run after the base constructor and see the property defaults, so they fill in
        /// "0" and two empty lists.
        /// </summary>
        public ObvariaCentralUnit(string name, string ip, int port) : base(name, ip, port)
        {
            if (string.IsNullOrEmpty(SerialNumber))
            {
                SerialNumber = "0";
            }
            if (SNMPDevices == null)
            {
                SNMPDevices = new List<ObvariaIODevice>();
            }
            if (ObvariaSNMPData == null)
            {
                ObvariaSNMPData = new List<ObvariaOID>();
            }
        }

        /// <summary>
        /// Builds the unit from the JSON configuration. IP and Port are assigned again after the
        /// base constructor with the same values. SerialNumber is taken as given here, with no "0"
        /// default.
        /// </summary>
        public ObvariaCentralUnit(string name, ObvariaJSONCentral jsonFlu) : base(name, jsonFlu.FluIP.ToString(), jsonFlu.FluPort)
        {
            if (SNMPDevices == null)
            {
                SNMPDevices = new List<ObvariaIODevice>();
            }
            if (ObvariaSNMPData == null)
            {
                ObvariaSNMPData = new List<ObvariaOID>();
            }
            CentralUnitId = jsonFlu.FluId;
            SerialNumber = jsonFlu.FluSerialNumber;
            CentralUnitAccessCode = jsonFlu.FluAccessCode;
            IP = jsonFlu.FluIP.ToString();
            Port = jsonFlu.FluPort;
            CentralUnitExternIp = jsonFlu.FluExternIP.ToString();
            CentralUnitExternPort = jsonFlu.FluExternPort;
            CentralUnitbypass = jsonFlu.FluBypass;
        }

        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Obvaria;
        }

        /// <summary>
        /// Each of these child views walks the whole descendant tree again through
        /// AllCentralChildren and filters it by type. Reading one inside a loop repeats the
        /// recursive lookup on every pass.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<ObvariaMonitoringUnit> MonitoringUnits
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaMonitoringUnit>().ToList();
            }
        }

        [XmlIgnore]
        public IEnumerable<ObvariaExpander> Expanders
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaExpander>().ToList();
            }
        }

        [XmlIgnore]
        public IEnumerable<ObvariaArea> AllAreas
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaArea>().ToList();
            }
        }

        /// <summary>
        /// Returns ids, not objects. Callers resolve each id through the AppObjects singleton and
        /// skip ids that resolve to null.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> Areas
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaArea>().Select(x => x.Id).ToList();
            }
        }

        [XmlIgnore]
        public IEnumerable<long> Sectors
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaSector>().Select(x => x.Id).ToList();
            }
        }

        [XmlIgnore]
        public IEnumerable<ObvariaInput> AllInputs
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaInput>().ToList();
            }
        }

        [XmlIgnore]
        public IEnumerable<ObvariaOutput> AllOutputs
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaOutput>().ToList();
            }
        }

        [XmlIgnore]
        public IEnumerable<ObvariaRelay> AllRelays
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaRelay>().ToList();
            }
        }

        /// <summary>
        /// Takes only ObvariaCentralUnitInput children. AllInputs, by contrast, takes every
        /// ObvariaInput in the tree.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> Inputs
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaCentralUnitInput>().Select(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Takes only ObvariaCentralUnitOutput children. SetCentralUnitIOState uses these ids to
        /// reach the unit's own outputs.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> Outputs
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaCentralUnitOutput>().Select(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// Takes only ObvariaCentralUnitRelay children, as opposed to AllRelays.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> Relays
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaCentralUnitRelay>().Select(x => x.Id).ToList();
            }
        }

        [XmlIgnore]
        public IEnumerable<ObvariaDetector> AllDetectors
        {
            get
            {
                return AllCentralChildren.OfType<ObvariaDetector>().ToList();
            }
        }

        /// <summary>
        /// Walks the full tree on each call. RaiseStateChanged and the damage handlers use it to
        /// skip expander work on units without expanders.
        /// </summary>
        public bool HasExpanders()
        {
            return AllCentralChildren.OfType<ObvariaExpander>().ToList().Count > 0;
        }

        public bool HasFLMs()
        {
            return AllCentralChildren.OfType<ObvariaMonitoringUnit>().ToList().Count > 0;
        }

        /// <summary>
        /// All descendants, not only direct children, built afresh on every read so they reflect
        /// the current AppObjects registry.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<AppObject> AllCentralChildren
        {
            get
            {
                return GetAllObvariaCentralUnitChildren(Id);
            }
        }

        /// <summary>
        /// Depth-first: each child is followed at once by its own subtree. For example, children A
        /// and B, where A has child A1, give A, A1, B.
        /// </summary>
        private List<AppObject> GetAllObvariaCentralUnitChildren(long parentId)
        {
            var all = new List<AppObject>();
            foreach (var child in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(parentId))
            {
                all.Add(child);
                all.AddRange(GetAllObvariaCentralUnitChildren(child.Id));
            }
            return all;
        }

        /// <summary>
        /// TryParse overwrites version even when it fails, and the default VersionCode value is V1,
        /// so a failed parse still returns V1.
        /// </summary>
        private VersionCode GetSnmpVersion()
        {
            var version = VersionCode.V1;
            Enum.TryParse(SNMPVersion, out version);
            return version;
        }

        /// <summary>
        /// Connects only when the unit is not connected and not inside Disconnect. It finds
        /// currentAgent, creates the SNMP session and reads FLUnn_state once through AskForConnect.
        /// Success starts the three polling workers and one synchronous full read, then returns
        /// true. An SNMP error is logged and returns false. Any exception disconnects, is logged
        /// and is rethrown to the caller.
        /// </summary>
        protected override bool ForceConnect()
        {
            try
            {
                if (isDiconnecting)
                {
                    return false;
                }

                if (!IsConnected)
                {
                    if (SNMPDevices == null)
                    {
                        return false;
                    }

                    // The first agent with DeviceId equal to AgentId is used. Duplicate ids pick
                    // the earliest entry.
                    currentAgent = SNMPDevices.Where(x => x.DeviceId == AgentId).FirstOrDefault();
                    if (currentAgent == null)
                    {
                        var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                        // The failure is logged on the unit before the throw. The catch below then
                        // also disconnects and rethrows.
                        AddLogAndSetDeviceState(LogType.ObvariaDeviceConnectionFailed, msg);
                        throw new Exception(msg);
                    }

                    Communication = new ObvariaSNMPCommnication(IP, AgentPort, SNMPTimeout, DecryptedCommunity);
                    Communication.SNMPVersion = GetSnmpVersion();
                    IList<Variable> list = new List<Variable>();
                    // This read must succeed before any worker starts, so a wrong address or
                    // community fails the connect here.
                    var result = AskForConnect(ref list);
                    if (!result.HasError)
                    {
                        // The central worker also logs the connected state. All three workers run
                        // while IsConnected holds. The synchronous AskForStatesSingle follows at
                        // once, so its reads can overlap the first polls.
                        CreateBackgroundWorkerCentral();
                        CreateBackgroundWorkerDetectors();
                        CreateBackgroundWorkerZones();
                        AskForStatesSingle();

                        return true;
                    }
                    else
                    {
                        var innerMessage = "";
                        if (result.ErrorException != null)
                        {
                            // The SNMP error is written to the developer log with its inner
                            // messages, and the same text is added to the device log below.
                            innerMessage = ObvariaHelper.GetFullExceptionMessage(result.ErrorException);
                            LogsTools.AddLog("Obvaria ForceConnectError error: " + result.ErrorException.Message + innerMessage, LogSectionType.Dev, LogsType.Exception);
                        }

                        var msg = Translation.dictionary.Instance["Please check device configuration or cable connection"] + " " + innerMessage;
                        AddLogAndSetDeviceState(LogType.ObvariaDeviceConnectionFailed, msg);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Disconnect();

                var innerMessage = ObvariaHelper.GetFullExceptionMessage(ex);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria ForceConnectError error: " + innerMessage, ex);
                throw ex;
            }
            // Reached when the unit is already connected.
            return false;
        }

        /// <summary>
        /// Makes a new worker on every connect and stores it in the field. The worker polls the
        /// areas until IsConnected turns false. Disconnect reaches it through the field for
        /// CancelAsync.
        /// </summary>
        private void CreateBackgroundWorkerZones()
        {
            BackgroundWorkerZones = new BackgroundWorker();
            if (BackgroundWorkerZones.IsBusy)
            {
                BackgroundWorkerZones.CancelAsync();
            }
            BackgroundWorkerZones.DoWork += new DoWorkEventHandler(BackgroundWorkerStateZone_DoWork);
            BackgroundWorkerZones.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerStateZone_RunWorkerCompleted);
            BackgroundWorkerZones.WorkerReportsProgress = false;
            BackgroundWorkerZones.WorkerSupportsCancellation = true;
            BackgroundWorkerZones.RunWorkerAsync();
        }

        /// <summary>
        /// Makes a new detector worker on every connect. Its loop polls every detector and sleeps
        /// AskStateDetectorsTimeout seconds between rounds.
        /// </summary>
        private void CreateBackgroundWorkerDetectors()
        {
            BackgroundWorkerDetector = new BackgroundWorker();
            if (BackgroundWorkerDetector.IsBusy)
            {
                BackgroundWorkerDetector.CancelAsync();
            }
            BackgroundWorkerDetector.DoWork += new DoWorkEventHandler(BackgroundWorkerStateDetector_DoWork);
            BackgroundWorkerDetector.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerStateDetector_RunWorkerCompleted);
            BackgroundWorkerDetector.WorkerReportsProgress = false;
            BackgroundWorkerDetector.WorkerSupportsCancellation = true;
            BackgroundWorkerDetector.RunWorkerAsync();
        }
        
        /// <summary>
        /// Unlike the other two workers, this one first logs ObvariaDeviceConnected through
        /// AddLogAndSetDeviceState before it starts.
        /// </summary>
        private void CreateBackgroundWorkerCentral()
        {
            BackgroundWorkerState = new System.ComponentModel.BackgroundWorker();
            AddLogAndSetDeviceState(LogType.ObvariaDeviceConnected);
            if (BackgroundWorkerState.IsBusy)
            {
                BackgroundWorkerState.CancelAsync();
            }
            BackgroundWorkerState.DoWork += new DoWorkEventHandler(BackgroundWorkerState_DoWork);
            BackgroundWorkerState.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerState_RunWorkerCompleted);
            BackgroundWorkerState.WorkerReportsProgress = false;
            BackgroundWorkerState.WorkerSupportsCancellation = true;
            BackgroundWorkerState.RunWorkerAsync();
        }
        
        private void BackgroundWorkerStateDetector_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Loops while connected. When cancellation is pending it skips polling but still sleeps,
        /// and it leaves only when IsConnected turns false. Nothing here catches, so an exception
        /// from the poll ends DoWork and is passed to the empty completion handler, and detector
        /// polling stops until the next connect.
        /// </summary>
        private void BackgroundWorkerStateDetector_DoWork(object sender, DoWorkEventArgs e)
        {
            while (IsConnected)
            {
                if (!BackgroundWorkerDetector.CancellationPending)
                {
                    var detectorList = AllDetectors.ToList();
                    CheckAndChangeDetectorState(detectorList);
                }

                // AskStateDetectorsTimeout is in seconds, e.g. 5 gives a 5000 ms pause.
                Thread.Sleep(SleepThreadDetector());
            }
        }

        /// <summary>
        /// Polls the FLAnn_state OID of each detector, where nn is the detector's ObvariaDeviceId
        /// with two digits. The attempt counter is shared across the whole list, so network errors
        /// on different detectors add up. The network exception is rethrown when the count reaches
        /// MaxAttempts, and the exception aborts the ForEach.
        /// </summary>
        private void CheckAndChangeDetectorState(List<ObvariaDetector> detectorList)
        {
            bool ask = false;
            int attempts = 0;
            detectorList.ForEach(x =>
            {
                var desc = x.Name + " " + x.DeviceElementInformation;
                var numberDetector = x.ObvariaDeviceId.ToString("D2");
                // FirstOrDefault returns null when the detector has no FLAnn_state entry, and
                // such a detector is skipped.
                var ao = x.ObvariaSNMPData.Where(y => y.Description == string.Format("FLA{0}_state", numberDetector)).FirstOrDefault();
                if (ao == null)
                {
                    return;
                }
                // The request OID is the detector's OID followed by the descriptor's Value, built
                // by GetVariableDeviceStateByPattern.
                var result = SendMessage(GetVariableDeviceStateByPattern(ao.Description, x), desc);
                if (result.HasError)
                {
                    attempts++;
                    if (result.IsAnyNetworkException())
                    {
                        ask = false;
                        if (attempts == ObvariaHelper.MaxAttempts)
                        {
                            throw result.ErrorException;
                        }
                    }
                    else
                    {
                        // A non-network error skips this detector only. ForEach goes on with the
                        // next one.
                        ask = false;
                        return;
                    }
                }
                else
                {
                    ask = true;
                    // Each detector decodes the answer and sets its own states through its
                    // RaiseStateChanged.
                    x.RaiseStateChanged(new ObvariaStateEvent(x, ao, result.Data, ask));
                    attempts = ObvariaHelper.MaxAttempts;
                }
            });
        }

        private void BackgroundWorkerStateZone_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Polls areaNN_state for each area, with NN the area's ObvariaDeviceId in two digits, e.g.
        /// 3 gives "area03_state". It follows the same attempt rules as the detector poll. attempts
        /// is declared once outside the while loop, so network errors in different rounds add up
        /// toward MaxAttempts.
        /// </summary>
        private void BackgroundWorkerStateZone_DoWork(object sender, DoWorkEventArgs e)
        {
            bool ask = false;
            int attempts = 0;
            while (IsConnected)
            {
                if (!BackgroundWorkerDetector.CancellationPending)
                {
                    // The area list is taken again each round, so areas added or removed in the
                    // registry show up on the next pass.
                    var areaList = AllAreas.ToList();
                    areaList.ForEach(x =>
                    {
                        var desc = x.Name + " " + x.DeviceElementInformation;
                        var numberAreas = x.ObvariaDeviceId.ToString("D2");
                        var ao = x.ObvariaSNMPData.Where(y => y.Description == string.Format("area{0}_state", numberAreas)).FirstOrDefault();
                        if (ao == null)
                        {
                            return;
                        }
                        var result = SendMessage(GetVariableDeviceStateByPattern(ao.Description, x), desc);
                        if (result.HasError)
                        {
                            attempts++;
                            if (result.IsAnyNetworkException())
                            {
                                ask = false;
                                if (attempts == ObvariaHelper.MaxAttempts)
                                {
                                    // The rethrown error leaves DoWork, and area polling stops
                                    // until the next connect starts a new worker.
                                    throw result.ErrorException;
                                }
                            }
                            else
                            {
                                ask = false;
                                return;
                            }
                        }
                        else
                        {
                            ask = true;
                            x.RaiseStateChanged(new ObvariaStateEvent(x, ao, result.Data, ask));
                            attempts = ObvariaHelper.MaxAttempts;
                        }
                    });
                }
                // AskStateZonesTimeout is in seconds, e.g. 10 gives a 10000 ms pause.
                Thread.Sleep(SleepThreadZones());
            }
        }
        
        private int SleepThreadDetector()
        {
            return AskStateDetectorsTimeout * 1000;
        }

        private int SleepThreadZones()
        {
            return this.AskStateZonesTimeout * 1000;
        }

        /// <summary>
        /// Returns milliseconds, whatever the name says: AskStateTimeout 3 gives 3000.
        /// </summary>
        public int AskStateTimeoutInSecounds()
        {
            return AskStateTimeout * 1000;
        }

        /// <summary>
        /// With no session it returns the new SNMPResponse as created. An SNMP error is logged with
        /// des and returned, so callers can count retries. An answer without error but with null
        /// data throws, and callers' catches handle that as a failure.
        /// </summary>
        public SNMPResponse SendMessage(List<Variable> requestVariables, string des)
        {

            SNMPResponse response = new SNMPResponse();

            if (Communication != null)
            {
                response = Communication.Get(requestVariables);
                if (response.HasError)
                {
                    var innerMessage = ObvariaHelper.GetFullExceptionMessage(response.ErrorException);
                    LogsTools.AddLog("Obvaria SendMessage error: " + des + " " + innerMessage, LogSectionType.Dev, LogsType.Exception);
                    return response;
                }
                if (response.Data == null)
                {
                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                }
            }
            return response;
        }

        /// <summary>
        /// Variant of AskForGeneralCentralState with no pauses, used by the one-off
        /// AskForStatesSingle. Each OID is read up to MaxAttempts times. A network error on the
        /// last attempt is thrown, any other error returns false at once, and a success passes the
        /// answer to RaiseStateChanged. The result is that of the last OID, and an empty list gives
        /// false.
        /// </summary>
        private bool AskForGeneralCentralStateSingle(ref string desc, BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            bool ask = false;
            var ansList = ObvariaOIDStates();
            for (int i = 0; i < ansList.Count; i++)
            {
                // The callers pass no worker, so this check never stops the loop here.
                if (StopAskingStates(bw, e))
                {
                    return false;
                }

                var ao = ansList[i];
                desc = Name + " " + ao.Description;
                var attempts = 0;
                while (attempts < ObvariaHelper.MaxAttempts)
                {
                    var result = SendMessage(GetVariableDeviceStateByPattern(ao.Description, this), desc);
                    if (result.HasError)
                    {
                        attempts++;
                        if (result.IsAnyNetworkException())
                        {
                            ask = false;
                            if (attempts == ObvariaHelper.MaxAttempts)
                            {
                                throw result.ErrorException;
                            }
                        }
                        else
                        {
                            ask = false;
                            return ask;
                        }
                    }
                    else
                    {
                        ask = true;
                        RaiseStateChanged(new ObvariaStateEvent(this, ao, result.Data, ask));
                        attempts = ObvariaHelper.MaxAttempts;
                    }
                }
            }
            return ask;
        }

        /// <summary>
        /// Polling variant that sleeps AskStateTimeout seconds after each failed attempt and after
        /// each OID read with success. With AskStateTimeout 2 and one OID that answers on the
        /// second try, the read costs 2 s after the failure plus 2 s after the success, 4 s in all.
        /// </summary>
        private bool AskForGeneralCentralState(ref string desc, BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            bool ask = false;
            var ansList = ObvariaOIDStates();
            for (int i = 0; i < ansList.Count; i++)
            {
                // A pending cancellation returns false, and AskForStates treats that like a failed
                // read and disconnects.
                if (StopAskingStates(bw, e))
                {
                    return false;
                }

                var ao = ansList[i];
                desc = Name + " " + ao.Description;
                var attempts = 0;
                while (attempts < ObvariaHelper.MaxAttempts)
                {
                    var result = SendMessage(GetVariableDeviceStateByPattern(ao.Description, this), desc);
                    if (result.HasError)
                    {
                        attempts++;
                        if (result.IsAnyNetworkException())
                        {
                            ask = false;
                            if (attempts == ObvariaHelper.MaxAttempts)
                            {
                                // The thrown error reaches AskForStates, which disconnects for
                                // socket and SharpSnmpLib timeout errors and only logs other
                                // types.
                                throw result.ErrorException;
                            }
                            Thread.Sleep(AskStateTimeoutInSecounds());
                        }
                        else
                        {
                            // A non-network error still pauses once before returning, so a device
                            // that keeps rejecting the read is not queried in a tight loop.
                            ask = false;
                            Thread.Sleep(AskStateTimeoutInSecounds());
                            return ask;
                        }
                    }
                    else
                    {
                        ask = true;
                        RaiseStateChanged(new ObvariaStateEvent(this, ao, result.Data, ask));
                        attempts = ObvariaHelper.MaxAttempts;
                    }
                }
                if(ask)
                {
                    Thread.Sleep(AskStateTimeoutInSecounds());
                }
            }
            return ask;
        }

        /// <summary>
        /// Reads FLUnn_state once per round of the central worker, with the same retry and pause
        /// rules as the general-state read. A missing FLUnn_state entry in ObvariaSNMPData returns
        /// false, which makes the worker disconnect the unit.
        /// </summary>
        private bool AskForCentralState(ref string desc, BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            bool ask = false;
            var ao = ObvariaSNMPData.Where(x => x.Description == string.Format("FLU{0}_state", CentralUnitId.ToString("D2"))).FirstOrDefault();
            if (ao != null)
            {
                if (StopAskingStates(bw, e))
                {
                    return false;
                }

                desc = Name + " " + ao.Description;
                var attempts = 0;
                while (attempts < ObvariaHelper.MaxAttempts)
                {
                    var result = SendMessage(GetVariableDeviceStateByPattern(ao.Description, this), desc);
                    if (result.HasError)
                    {
                        attempts++;
                        if (result.IsAnyNetworkException())
                        {
                            ask = false;
                            if (attempts == ObvariaHelper.MaxAttempts)
                            {
                                throw result.ErrorException;
                            }
                            Thread.Sleep(AskStateTimeoutInSecounds());
                        }
                        else
                        {
                            ask = false;
                            Thread.Sleep(AskStateTimeoutInSecounds());
                            return ask;
                        }
                    }
                    else
                    {
                        ask = true;
                        RaiseStateChanged(new ObvariaStateEvent(this, ao, result.Data, ask));
                        attempts = ObvariaHelper.MaxAttempts;
                    }
                }
                if (ask)
                {
                    Thread.Sleep(AskStateTimeoutInSecounds());
                }
            }
            return ask;
        }

        /// <summary>
        /// Same retry and pause rules as AskForGeneralCentralState, applied to one child's own
        /// state descriptors. The request OID comes from the child's OID and descriptors, and each
        /// answer goes to the child's RaiseStateChanged, so the child decodes its own bits.
        /// </summary>
        private bool AskForObvariaElementState(IObvariaElement el, ref string desc, BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            bool ask = false;
            var ansList = el.ObvariaOIDStates();
            for (int i = 0; i < ansList.Count; i++)
            {
                if (StopAskingStates(bw, e))
                {
                    return false;
                }

                var ao = ansList[i];
                desc = el.Name + " " + ao.Description;
                var attempts = 0;
                while (attempts < ObvariaHelper.MaxAttempts)
                {
                    var result = SendMessage(GetVariableDeviceStateByPattern(ao.Description, el), desc);
                    if (result.HasError)
                    {
                        attempts++;
                        if (result.IsAnyNetworkException())
                        {
                            ask = false;
                            if (attempts == ObvariaHelper.MaxAttempts)
                            {
                                throw result.ErrorException;
                            }
                            Thread.Sleep(AskStateTimeoutInSecounds());
                        }
                        else
                        {
                            ask = false;
                            Thread.Sleep(AskStateTimeoutInSecounds());
                            return ask;
                        }
                    }
                    else
                    {
                        ask = true;
                        el.RaiseStateChanged(new ObvariaStateEvent(el, ao, result.Data, ask));
                        attempts = ObvariaHelper.MaxAttempts;
                    }
                }
                if (ask)
                {
                    Thread.Sleep(AskStateTimeoutInSecounds());
                }
            }
            return ask;
        }

        /// <summary>
        /// Only logs the change and sets the device state through AddLogAndSetDeviceState with no
        /// message. It does not open or close the session; Disconnect does that.
        /// </summary>
        public void SetConnectedState(bool val)
        {
            string msg = null;
            if (val)
            {
                AddLogAndSetDeviceState(LogType.ObvariaDeviceConnected, msg);
            }
            else
            {
                AddLogAndSetDeviceState(LogType.ObvariaDeviceDisconnected, msg);
            }
        }

        /// <summary>
        /// True only when both a worker and its event args are given and that worker has a pending
        /// cancellation. It then also sets e.Cancel, so the worker finishes as cancelled. Called
        /// without arguments it is always false.
        /// </summary>
        private bool StopAskingStates(BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            bool result = false;
            if (bw != null && e != null)
            {
                if (bw.CancellationPending)
                {
                    e.Cancel = true;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// One full polling pass: the general state of the unit first, then each IObvariaElement in
        /// the child tree. A failed general read disconnects the unit, while a failed child read
        /// marks only that child disconnected. Socket and SharpSnmpLib timeout errors disconnect
        /// the unit, and other errors are only logged. des carries the last OID tried into the log.
        /// </summary>
        public void AskForStates(BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            var des = "";
            try
            {
                // While the unit reports a wrong serial number, nothing is polled at all.
                if (HasActive(State.wrongSerialNumber))
                {
                    return;
                }
                if (!AskForGeneralCentralState(ref des, bw, e))
                {
                    Disconnect();
                }
                else
                {
                    foreach (var ao in AllCentralChildren)
                    {
                        // With cancellation pending, every remaining child is skipped one by one
                        // instead of leaving the loop.
                        if (StopAskingStates(bw, e))
                        {
                            continue;
                        }

                        var el = ao as IObvariaElement;
                        if (el != null)
                        {
                            // RaiseStateChanged can set wrongSerialNumber during this pass. From
                            // then on, every remaining element resets the connected state of all
                            // children through SetAllCentralChildrenState and is not polled.
                            if (HasActive(State.wrongSerialNumber))
                            {
                                SetAllCentralChildrenState(State.connected, 0, LogType.ConnectionSuccessfull);
                                continue;
                            }
                            if (!AskForObvariaElementState(el, ref des, bw, e))
                            {
                                ao.SetConnectedState(false);
                            }

                        }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException sex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: AskForStates error " + des + " ", sex);
                Disconnect();
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException tex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: AskForStates error " + des + " ", tex);
                Disconnect();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: AskForStates error " + des + " ", ex);
            }
        }

        private void BackgroundWorkerState_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Cancellation is checked only once, before the loop. Afterwards the loop runs while
        /// IsConnected holds, and the StopAskingStates checks inside the read methods handle
        /// cancellation. Each round reads FLUnn_state first and then runs a full AskForStates pass.
        /// </summary>
        private void BackgroundWorkerState_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!BackgroundWorkerState.CancellationPending)
            {
                while (IsConnected)
                {
                    var des = "";
                    // A failed or missing FLUnn_state read disconnects and ends this worker. The
                    // other workers then end once IsConnected turns false.
                    if (!AskForCentralState(ref des, BackgroundWorkerState, e))
                    {
                        Disconnect();
                        return;
                    }
                    AskForStates(BackgroundWorkerState, e);
                }
            }
        }

        /// <summary>
        /// Always returns true. CancelAsync only requests a stop, so workers still running finish
        /// their current step. Their loops also end when IsConnected turns false after
        /// SetConnectedState(false).
        /// </summary>
        public override bool Disconnect()
        {
            bool result = true;
            // While this is true, ForceConnect refuses to start a new session.
            isDiconnecting = true;
            if (BackgroundWorkerState != null)
            {
                if (BackgroundWorkerState.IsBusy)
                {
                    BackgroundWorkerState.CancelAsync();
                }
            }
            ClearBackgroundWorkers();
            SetConnectedState(false);
            // Every descendant is marked disconnected, so child states left from the last poll are
            // not taken as current.
            foreach (var ao in AllCentralChildren)
            {
                ao.SetConnectedState(false);
            }
            // From here on SendMessage sends nothing and SendSetMessage throws until ForceConnect
            // creates a new session.
            Communication = null;
            isDiconnecting = false;
            return result;
        }

        /// <summary>
        /// Replaced by new workers on each connect. ClearBackgroundWorkers and Disconnect check
        /// these fields for null before cancelling.
        /// </summary>
        [NonSerialized]
        private BackgroundWorker BackgroundWorkerState = new BackgroundWorker();

        [NonSerialized]
        private BackgroundWorker BackgroundWorkerDetector = new BackgroundWorker();
        [NonSerialized]
        private BackgroundWorker BackgroundWorkerZones = new BackgroundWorker();
        /// <summary>
        /// Started by HeartBeatControll when the second heartbeat trap arrives, not by
        /// ForceConnect.
        /// </summary>
        [NonSerialized]
        private BackgroundWorker BackgroundWorkerHeartBeats = new BackgroundWorker();

        /// <summary>
        /// The agent chosen by AgentId in ForceConnect. Its inputs give the OIDs set by arm and
        /// disarm, and its outputs are the patterns traps are matched against. It stays null until
        /// a connect attempt finds it.
        /// </summary>
        [NonSerialized]
        private ObvariaIODevice currentAgent;

        /// <summary>
        /// Only requests cancellation. None of these calls waits for a worker to finish.
        /// </summary>
        private void ClearBackgroundWorkers()
        {
            if (BackgroundWorkerState != null)
            {
                if (BackgroundWorkerState.IsBusy)
                {
                    BackgroundWorkerState.CancelAsync();
                }
            }
            if (BackgroundWorkerDetector != null)
            {
                if (BackgroundWorkerDetector.IsBusy)
                {
                    BackgroundWorkerDetector.CancelAsync();
                }
            }
            if (BackgroundWorkerZones != null)
            {
                if (BackgroundWorkerZones.IsBusy)
                {
                    BackgroundWorkerZones.CancelAsync();
                }
            }
            if (BackgroundWorkerHeartBeats != null)
            {
                if (BackgroundWorkerHeartBeats.IsBusy)
                {
                    BackgroundWorkerHeartBeats.CancelAsync();
                }
            }
        }

        /// <summary>
        /// The descriptor names a unit with this CentralUnitId can carry, e.g. 12 gives
        /// "FLU12_state" through "FLU12_general_state", in a fixed order.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                return new List<string>()
                {
                    string.Format ("FLU{0}_state", CentralUnitId.ToString ("D2")),
                    string.Format ("FLU{0}_fle_error", CentralUnitId.ToString ("D2")),
                    string.Format ("FLU{0}_flm_error", CentralUnitId.ToString ("D2")),
                    string.Format ("FLU{0}_flq_error", CentralUnitId.ToString ("D2")),
                    string.Format ("FLU{0}_voltage", CentralUnitId.ToString ("D2")),
                    string.Format ("FLU{0}_current", CentralUnitId.ToString ("D2")),
                    string.Format ("FLU{0}_general_state", CentralUnitId.ToString ("D2"))
                };
            }
        }

        /// <summary>
        /// The unit name followed by " FLU".
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return this.Name + " FLU";
            }
        }

        /// <summary>
        /// Any order kind other than these four is ignored without a log.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            switch (order.Kind)
            {
                case OrderKind.armAll:
                    ArmAllPartition();
                    break;
                case OrderKind.disarmAll:
                    DisarmAllPartition();
                    break;
                case OrderKind.voltage:
                    GetVoltage();
                    break;
                case OrderKind.Synchronization:
                    Synchronize();
                    break;
            }
        }
        /// <summary>
        /// Resynchronization is a one-off full read of the unit and its children without pauses.
        /// </summary>
        private void Synchronize()
        {
            AskForStatesSingle();
        }

        /// <summary>
        /// One pass without pauses or cancellation. It runs right after a connect, for the
        /// Synchronization command and from the heartbeat watchdog. Its error handling matches
        /// AskForStates.
        /// </summary>
        public void AskForStatesSingle()
        {
            var des = "";
            try
            {
                if (HasActive(State.wrongSerialNumber))
                {
                    return;
                }
                if (!AskForGeneralCentralStateSingle(ref des, null, null))
                {
                    Disconnect();
                }
                else
                {
                    foreach (var ao in AllCentralChildren)
                    {
                        // Called without a worker, so this never skips a child.
                        if (StopAskingStates())
                        {
                            continue;
                        }

                        var el = ao as IObvariaElement;
                        if (el != null)
                        {
                            if (HasActive(State.wrongSerialNumber))
                            {
                                SetAllCentralChildrenState(State.connected, 0, LogType.ConnectionSuccessfull);
                                continue;
                            }
                            if (!AskForObvariaElementSingleState(el, ref des))
                            {
                                ao.SetConnectedState(false);
                            }

                        }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException sex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: AskForStates error " + des + " ", sex);
                Disconnect();
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException tex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: AskForStates error " + des + " ", tex);
                Disconnect();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: AskForStates error " + des + " ", ex);
            }
        }

        /// <summary>
        /// Unlike the polling variant, a non-network error does not return. The attempt is counted
        /// and the read repeated at once, so an OID that keeps failing is tried MaxAttempts times
        /// and then left with ask false. A network error on the last attempt is thrown.
        /// </summary>
        private bool AskForObvariaElementSingleState(IObvariaElement el, ref string desc, BackgroundWorker bw = null, DoWorkEventArgs e = null)
        {
            bool ask = false;
            var ansList = el.ObvariaOIDStates();
            for (int i = 0; i < ansList.Count; i++)
            {
                if (StopAskingStates(bw, e))
                {
                    return false;
                }

                var ao = ansList[i];
                desc = el.Name + " " + ao.Description;
                var attempts = 0;
                while (attempts < ObvariaHelper.MaxAttempts)
                {
                    var result = SendMessage(GetVariableDeviceStateByPattern(ao.Description, el), desc);
                    if (result.HasError)
                    {
                        attempts++;
                        if (result.IsAnyNetworkException())
                        {
                            ask = false;
                            if (attempts == ObvariaHelper.MaxAttempts)
                            {
                                throw result.ErrorException;
                            }
                        }
                        else
                        {
                            ask = false;
                        }
                    }
                    else
                    {
                        ask = true;
                        el.RaiseStateChanged(new ObvariaStateEvent(el, ao, result.Data, ask));
                        attempts = ObvariaHelper.MaxAttempts;
                    }
                }
            }
            return ask;
        }

        /// <summary>
        /// Reads FLUnn_voltage once, without retries, and logs the Integer32 value as millivolts,
        /// e.g. 13800 is logged as "...: 13800 mV". Unlike the state reads, an SNMP Null is
        /// rejected here. A missing descriptor logs ObvariaCommandFailed. Every error is logged on
        /// the unit and in the file and is not rethrown.
        /// </summary>
        private void GetVoltage()
        {
            try
            {
                var ao = ObvariaSNMPData.Where(x => x.Description == string.Format("FLU{0}_voltage", CentralUnitId.ToString("D2"))).FirstOrDefault();

                if (ao != null)
                {
                    var desc = Name + ao.Description;
                    var result = SendMessage(GetVariableDeviceStateByPattern(ao.Description, this), desc);
                    if (result.HasError)
                    {
                        throw result.ErrorException;
                    }

                    // An empty or missing answer writes no log at all.
                    if (result.Data != null && result.Data.Any())
                    {
                        var data = result.Data.FirstOrDefault();
                        if (data != null)
                        {
                            int voltage;
                            if (data.Data == null)
                            {
                                throw new Exception(Translation.dictionary.Instance["NoData"]);
                            }

                            if (!(data.Data is Integer32))
                            {
                                var dataTypeString = Translation.dictionary.Instance["UnknownDataType"];
                                var dataType = data.Data.GetType();
                                if (dataType != null)
                                {
                                    dataTypeString = dataType.Name;
                                }

                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + dataTypeString);
                            }

                            voltage = ((Integer32)data.Data).ToInt32();

                            var val = Translation.dictionary.Instance["Voltage"] + ": " + voltage.ToString() + " mV";
                            var log = new DeviceLog(LogType.ObvariaGetVoltage, this, Name, val, DateTime.Now, true);
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                        }
                    }
                }
                else
                {
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("ObvariaCntralUnit GetVoltage error " + Name + " " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, Translation.dictionary.Instance["Error"] + " " + ObvariaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error on get voltage " + Name + " " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// Sends 0 to the agent input that has event AreaEventNumber and area number 0. Then each
        /// connected, armed area and its detectors are marked disarmed locally, without reading the
        /// device back. Each area the Kernel reports as changed gets a log, followed by an
        /// AskStateTimeout pause. A missing agent or input is logged as ObvariaCommandFailed, and
        /// exceptions as ObvariaPartitionFailedToDisarm.
        /// </summary>
        private void DisarmAllPartition()
        {
            try
            {
                if (SNMPDevices == null)
                {
                    var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, msg, DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + msg);
                    return;
                }

                if (currentAgent == null)
                {
                    var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, msg, DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + msg);
                    return;
                }

                // Area number 0 picks one input for the whole unit. ArmPartition and
                // DisarmPartition instead look up the input with the given area index.
                var inputAllPartition = currentAgent.Inputs.Where(x => x.EventNumber == AreaEventNumber && x.AreaNumber == 0).FirstOrDefault();
                if (inputAllPartition != null)
                {
                    IList<Variable> responseVariables = new List<Variable>();
                    // SendSetMessage throws on any SNMP error or a missing session, so no local
                    // state changes when the set fails.
                    SendSetMessage(inputAllPartition.OID, false, ref responseVariables);

                    foreach (var id in Areas)
                    {
                        DeviceLog log = null;
                        var area = (ObvariaArea)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                        if (area != null)
                        {
                            if (area.IsConnected)
                            {
                                if (area.HasActive(State.armed))
                                {
                                    // Detectors follow the area even when the Kernel reports no
                                    // change for the area itself.
                                    var changedArea = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.armed, false);
                                    foreach (var detId in area.AllAreaDetectors)
                                    {
                                        var detector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(detId);
                                        if (detector != null)
                                        {
                                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.armed, false);
                                        }
                                    }
                                    if (changedArea)
                                    {
                                        log = new DeviceLog(LogType.ObvariaAreaUnarmed, area, area.Name, Translation.dictionary.Instance["unarmed"], DateTime.Now, true);
                                    }

                                    if (log != null)
                                    {
                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                                    }
                                    // The pause runs only for areas that were armed, so disarming
                                    // units with many idle areas stays quick.
                                    Thread.Sleep(AskStateTimeoutInSecounds());
                                }
                            }
                        }
                    }
                }
                else
                {
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + AgentId.ToString() + " disarm error " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                var log = new DeviceLog(LogType.ObvariaPartitionFailedToDisarm, this, Name, Translation.dictionary.Instance["PartitionFailedToDisarm"] + " " + ObvariaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error in disarming partitions " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// Sets a single Integer32 at oid to 1 for true and 0 for false. Any SNMP error is thrown,
        /// and a missing session throws too, so callers must catch. On success responseVariables is
        /// replaced by the response data.
        /// </summary>
        public void SendSetMessage(string oid, bool val, ref IList<Variable> responseVariables)
        {
            var list = new List<Variable>();
            list.Add(new Variable(new ObjectIdentifier(oid), new Integer32(Tools.BoolToInt(val))));
            if (Communication != null)
            {
                var response = Communication.Set(list);
                if (response.HasError)
                {
                    throw response.ErrorException;
                }
                responseVariables = response.Data;
            }
            else
            {
                throw new Exception(Translation.dictionary.Instance["Please check device configuration or cable connection"]);
            }
        }

        /// <summary>
        /// Counterpart of DisarmAllPartition. It sends 1 to the area-0 input, then arms locally
        /// each connected area that is not armed yet, together with its detectors. Changed areas
        /// get an ObvariaAreaArmed log and an AskStateTimeout pause each. Failures log
        /// ObvariaCommandFailed or ObvariaPartitionFailedToArm.
        /// </summary>
        private void ArmAllPartition()
        {

            try
            {
                if (SNMPDevices == null)
                {
                    var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, msg, DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + msg);
                    return;
                }

                if (currentAgent == null)
                {
                    var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, msg, DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + msg);
                    return;
                }

                var inputAllPartition = currentAgent.Inputs.Where(x => x.EventNumber == AreaEventNumber && x.AreaNumber == 0).FirstOrDefault();
                if (inputAllPartition != null)
                {
                    IList<Variable> responseVariables = new List<Variable>();
                    SendSetMessage(inputAllPartition.OID, true, ref responseVariables);

                    foreach (var id in Areas)
                    {
                        DeviceLog log = null;
                        var area = (ObvariaArea)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                        if (area != null)
                        {
                            if (area.IsConnected)
                            {
                                // Areas already armed are skipped, so neither a log nor a pause
                                // comes for them.
                                if (!area.HasActive(State.armed))
                                {
                                    var changedArea = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.armed, true);
                                    foreach (var detId in area.AllAreaDetectors)
                                    {
                                        var detector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(detId);
                                        if (detector != null)
                                        {
                                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.armed, true);
                                        }
                                    }
                                    if (changedArea)
                                    {
                                        log = new DeviceLog(LogType.ObvariaAreaArmed, area, area.Name, Translation.dictionary.Instance["armed"], DateTime.Now, true);
                                    }

                                    if (log != null)
                                    {
                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                                    }
                                    Thread.Sleep(AskStateTimeoutInSecounds());
                                }
                            }
                        }
                    }
                }
                else
                {
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + AgentId.ToString() + " arm error " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                var log = new DeviceLog(LogType.ObvariaPartitionFailedToArm, this, Name, Translation.dictionary.Instance["PartitionFailedToArm"] + " " + ObvariaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error in arming partitions " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// Lists the same four kinds that DoCommand handles. A new kind needs a case there to have
        /// any effect.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>()
                {
                    new Order (OrderKind.armAll),
                    new Order (OrderKind.disarmAll),
                    new Order (OrderKind.voltage),
                    new Order (OrderKind.Synchronization),
                };
            }
        }

        /// <summary>
        /// Descriptors that map names such as "FLU03_state" to OID suffixes.
        /// GetVariableDeviceStateByPattern appends the matching Value to OID to form the request
        /// OID. Lookups by description take the first match, so duplicate names shadow later
        /// entries.
        /// </summary>
        public List<ObvariaOID> ObvariaSNMPData { get; set; }

        /// <summary>
        /// Unit-specific types first, then those of the base class. AddDevEvent and AddAreaEvent
        /// write a log only for types the target object lists, so a type must be present here
        /// before the unit logs it.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> result = new List<LogType>() {
                    LogType.UnknownEvent,
                    LogType.Damage,
                    LogType.Damage_Restore,
                    LogType.Alarm,
                    LogType.Alarm_Restore,
                    LogType.Sabotage,
                    LogType.Sabotage_Restored,
                    LogType.ObvariaFLEError,
                    LogType.ObvariaFLERestored,
                    LogType.ObvariaFLMError,
                    LogType.ObvariaFLMRestored,
                    LogType.WrongRFModuleSerialNumber,
                    LogType.WrongRFModuleSerialNumberRestored,
                    LogType.ObvariaTimeSynchronized,
                    LogType.ObvariaTimeUnsynchronized,
                    LogType.ObvariaOvervoltage,
                    LogType.ObvariaOvervoltageEnd,
                    LogType.ObvariaGetVoltage,
                    LogType.ObvariaUndervoltage,
                    LogType.ObvariaUndervoltageEnd,
                    LogType.DeviceNotAvailable,
                    LogType.ObvariaSNMPUnknownData,
                    LogType.ObvariaPartitionFailedToArm,
                    LogType.ObvariaPartitionFailedToDisarm,
                    LogType.Tamper,
                    LogType.Tamper_Restored,
                    LogType.ObvariaCommandFailed
                };
                foreach (var item in base.PossibleLogTypes)
                {
                    result.Add(item);
                }
                return result;
            }
        }

        /// <summary>
        /// AddDevState sets any state listed here on the unit itself, so adding a state here starts
        /// mirroring it from device events onto the unit.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> result = new List<State>();
                foreach (var item in base.PossibleStates)
                {
                    result.Add(item);
                }
                result.Add(State.alarm);
                result.Add(State.damage);
                result.Add(State.sabotage);
                result.Add(State.tamper);
                result.Add(State.fleError);
                result.Add(State.flmError);
                result.Add(State.undervoltage);
                result.Add(State.overvoltage);
                result.Add(State.synchronized);
                result.Add(State.wrongSerialNumber);

                return result;
            }
        }

        /// <summary>
        /// Base OID of the unit. Request OIDs are this text with the descriptor's Value appended
        /// directly, with no separator added.
        /// </summary>
        public string OID { get; set; }

        public string DeviceType { get; set; }

        /// <summary>
        /// Event number looked up among the agent inputs to find the arm and disarm input. The
        /// all-area commands pair it with area number 0, the per-partition commands with the
        /// partition index.
        /// </summary>
        [XmlIgnore]
        private int AreaEventNumber = 1;

        public bool IsDeviceLicenseExpired
        {
            get
            {
                return this.IsLicenseExpired;
            }
        }

        /// <summary>
        /// Exceptions reported by the trap listener are accepted here without any handling.
        /// </summary>
        public void TrapExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {

        }

        /// <summary>
        /// Guards heartbeatTimestamp and the heartbeat worker field, which the trap handling thread
        /// and the heartbeat worker both touch.
        /// </summary>
        private readonly object balanceLock = new object();

        /// <summary>
        /// First area in the descendant tree whose PartitionNb equals nb. Returns null when none
        /// matches or when the lookup throws.
        /// </summary>
        private ObvariaArea GetAreaByNb(uint nb)
        {
            ObvariaArea area = null;
            try
            {
                area = (ObvariaArea)AllCentralChildren.Where(x => x is ObvariaArea && ((ObvariaArea)x).PartitionNb == nb).FirstOrDefault();
            }
            catch (Exception)
            {
                area = null;
            }
            return area;
        }

        /// <summary>
        /// Callers pass 0 when the trap OID has no detector position, so a detector whose
        /// DetectorNb is 0 is the one matched in that case.
        /// </summary>
        private ObvariaDetector GetDetectorByNb(uint nb)
        {
            ObvariaDetector detector = null;
            try
            {
                detector = (ObvariaDetector)(AllCentralChildren.Where(x => x is ObvariaDetector && ((ObvariaDetector)x).DetectorNb == nb).FirstOrDefault());
            }
            catch (Exception)
            {
                detector = null;
            }
            return detector;
        }

        /// <summary>
        /// Looks the detector up by its registry Id within this unit's tree only. It returns null
        /// for ids outside the tree, and the AddDevState callers add that null to their list.
        /// </summary>
        private ObvariaDetector GetDetectorByID(long nb)
        {
            ObvariaDetector detector = null;
            try
            {
                detector = (ObvariaDetector)(AllCentralChildren.Where(x => x is ObvariaDetector && ((ObvariaDetector)x).Id == nb).FirstOrDefault());
            }
            catch (Exception)
            {
                detector = null;
            }
            return detector;
        }

        private List<long> GetDetectorIds(int areaNb)
        {
            List<long> detectorIds = new List<long>();
            try
            {
                detectorIds = AllCentralChildren.Where(x => x is ObvariaDetector && ((ObvariaDetector)x).PartitionNb == areaNb).Select(x => x.Id).ToList();
            }
            catch (Exception)
            {
                detectorIds = new List<long>();
            }
            return detectorIds;
        }



        /// <summary>
        /// Reduces one trap to 1 or 0: a raw value of 1 or 31 gives 1, anything else 0. For hash
        /// outputs with a ValuePosition the raw value is the OID component at that index. Otherwise
        /// the variable must be Integer32, or the cast throws.
        /// </summary>
        private int GetEventValue(ObvariaIODeviceOutput oidIoDevice, ObjectIdentifier oid, Variable v)
        {
            int result = 0;
            uint eventNb = 0;
            if (oidIoDevice is ObvariaIODeviceHashOutput)
            {
                if (((ObvariaIODeviceHashOutput)oidIoDevice).ValuePosition != -1)
                {
                    // Indexes count OID components from zero, e.g. with ValuePosition 3 the OID
                    // 1.3.6.7.2 gives 7, and so a result of 0.
                    eventNb = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).ValuePosition];
                }
                else
                {
                    eventNb = (uint)((Integer32)(v.Data)).ToInt32();
                }

                // A raw 31 gives 1 and a raw 2 gives 0.
                if (eventNb == 1 || eventNb == 31)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
                Console.WriteLine("Event Id: " + oidIoDevice.EventNumber.ToString() + " IO_OID: " + oidIoDevice.OID.ToString() + " Data: " + result.ToString());
                return result;
            }

            var val = ((Integer32)(v.Data)).ToInt32();
            if (val == 1 || val == 31)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            Console.WriteLine("Event Id: " + oidIoDevice.EventNumber.ToString() + " IO_OID: " + oidIoDevice.OID.ToString() + " Data: " + result.ToString());
            return result;
        }

        /// <summary>
        /// Writes a log only when the area exists and its PossibleLogTypes contains logType. Alarm
        /// and Violation become Alarm entries, and every other type a DeviceLog. The text comes
        /// from ObvariaHelper.GetEventDescription, and UnknownEvent also appends the OID in
        /// brackets.
        /// </summary>
        private void AddAreaEvent(ObvariaArea area, LogType logType, ObvariaIODeviceOutput oidIoDevice, ObjectIdentifier oid, int eventValue)
        {
            string areaName = "";
            if (area != null)
            {
                areaName = area.Name;

                if (area.PossibleLogTypes.Contains(logType))
                {
                    Log log;
                    if (logType == LogType.Alarm || logType == LogType.Violation)
                    {
                        log = new Alarm(logType, area != null ? area : null, areaName, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, eventValue, oid.ToString()) + (logType == LogType.UnknownEvent ? " (" + oid.ToString() + ")" : string.Empty), DateTime.Now);
                    }
                    else
                    {
                        log = new DeviceLog(logType, area != null ? area : null, areaName, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, eventValue, oid.ToString()) + (logType == LogType.UnknownEvent ? " (" + oid.ToString() + ")" : string.Empty), DateTime.Now, true);
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                }
            }
        }

        /// <summary>
        /// For hash outputs, positions in the trap OID supply the detector number and, when
        /// nonzero, the area number that replaces the configured AreaNumber. Up to three logs
        /// follow, for the detector, the area and this unit, each only if that object's
        /// PossibleLogTypes contains logType. An ignored detector, or one held back by
        /// CheckLevelAlarm, returns before any log, the area and unit logs included.
        /// </summary>
        private void AddDevEvent(LogType logType, ObvariaIODeviceOutput oidIoDevice, ObjectIdentifier oid, int val)
        {
            string areaName = "";
            string detectorName = "";
            uint detectorNb = 0;
            uint areaNb = (uint)oidIoDevice.AreaNumber;
            if (oidIoDevice is ObvariaIODeviceHashOutput)
            {
                if (((ObvariaIODeviceHashOutput)oidIoDevice).DetectorPosition != -1)
                {
                    detectorNb = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).DetectorPosition];
                }
                if (((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition != -1)
                {
                    if (oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0)
                    {
                        areaNb = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition];
                    }
                }
            }

            ObvariaDetector detector = GetDetectorByNb(detectorNb);
            if (detector != null)
            {
                // Example: levelAlarm 50 and a trap value of 30 make CheckLevelAlarm true, so this
                // event writes no log at all.
                if (detector.IsIgnoreAlarm || CheckLevelAlarm(detector.levelAlarm, currentValueOfVariable))
                {
                    return;
                }

                detectorName = detector.Name;
                if (detector.PossibleLogTypes.Contains(logType))
                {
                    // Output detector events are not logged for FLA detectors. Every other listed
                    // type is logged for them.
                    if (logType == LogType.OutputDetectorEvent || logType == LogType.OutputRemoveEvent)
                    {
                        if (!detector.IsObvariaFLADetector())
                        {
                            // The unknown-event suffix here uses the event number, while the area
                            // and unit logs below use the OID.
                            DeviceLog log = new DeviceLog(logType, detector != null ? detector : this, detectorName, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, val, oid.ToString()) + (logType == LogType.UnknownEvent ? " (" + oidIoDevice.EventNumber.ToString() + ")" : string.Empty), DateTime.Now, true);
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                        }
                    }
                    else
                    {
                        DeviceLog log = new DeviceLog(logType, detector != null ? detector : this, detectorName, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, val, oid.ToString()) + (logType == LogType.UnknownEvent ? " (" + oidIoDevice.EventNumber.ToString() + ")" : string.Empty), DateTime.Now, true);
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    }
                }
            }

            ObvariaArea area = GetAreaByNb(areaNb);
            if (area != null)
            {
                areaName = area.Name;

                if (area.PossibleLogTypes.Contains(logType))
                {
                    DeviceLog log = new DeviceLog(logType, area != null ? area : null, areaName, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, val, oid.ToString()) + (logType == LogType.UnknownEvent ? " (" + oid.ToString() + ")" : string.Empty), DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                }
            }

            if (PossibleLogTypes.Contains(logType))
            {
                DeviceLog log = new DeviceLog(logType, this, Name, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, val, oid.ToString()) + (logType == LogType.UnknownEvent ? " (" + oid.ToString() + ")" : string.Empty), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
            }
        }

        /// <summary>
        /// Sets alarmProgram to val on the detector, on the area and always on this unit, with an
        /// Alarm entry for each. The unit's entry carries the area label when an area was found,
        /// otherwise the detector name, otherwise an empty name.
        /// </summary>
        private void AddAlarmEvent(LogType logType, ObvariaIODeviceOutput oidIoDevice, ObjectIdentifier oid, bool val, object variableData = null)
        {
            string detectorName = "";
            uint detectorNb = 0;
            string areaName = "";
            uint areaNb = (uint)oidIoDevice.AreaNumber;
            if (oidIoDevice is ObvariaIODeviceHashOutput)
            {
                if (((ObvariaIODeviceHashOutput)oidIoDevice).DetectorPosition != -1)
                {
                    detectorNb = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).DetectorPosition];
                }
                if (((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition != -1)
                {
                    if (oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0)
                    {
                        areaNb = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition];
                    }
                }
            }

            ObvariaDetector detector = GetDetectorByNb(detectorNb);

            // The same suppression rule as in AddDevEvent: nothing is set or logged, the unit's
            // alarmProgram included.
            if (detector != null && (detector.IsIgnoreAlarm || CheckLevelAlarm(detector.levelAlarm, currentValueOfVariable)))
            {
                return;
            }

            if (detector != null)
            {
                detectorName = detector.Name;
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarmProgram, val);
                Alarm log = new Alarm(logType, detector != null ? detector : this, detectorName, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, Tools.BoolToInt(val), ""), DateTime.Now);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
            }

            ObvariaArea area = GetAreaByNb(areaNb);
            if (area != null)
            {
                areaName = area.Name;
                detectorName = Translation.dictionary.Instance["Area"] + " " + areaName;
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.alarmProgram, val);
                Alarm log = new Alarm(logType, area != null ? area : null, detectorName, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, Tools.BoolToInt(val), ""), DateTime.Now);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
            }
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, val);
            Alarm logCentral = new Alarm(logType, this, detectorName, ObvariaHelper.GetEventDescription(oidIoDevice.EventNumber, Tools.BoolToInt(val), ""), DateTime.Now);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(logCentral);
        }

        /// <summary>
        /// True means the value is below the level and the event is held back. Values 0 and 1, and
        /// a level of 0, never hold back. Example: level 40 and value 25 give true, and value 60
        /// gives false. Convert.ToInt32 throws on text that is not a number.
        /// </summary>
        private bool CheckLevelAlarm(int levelAlarm, object currentValueOfVariable)
        {
            var value = Convert.ToInt32(currentValueOfVariable);
            Console.WriteLine("Wartość która odczytana z servera {0}", value);
            if (value == 0 || value == 1 || levelAlarm == 0)
            {
                return false;
            }
            else
            {
                if (levelAlarm > Convert.ToInt32(currentValueOfVariable))
                {
                    return true;
                }
                return false;
            }

        }

        /// <summary>
        /// Event numbers whose state AddDevState also applies to areas. With a trap area of 0, they
        /// make it recompute every area.
        /// </summary>
        private bool CanEventHasAssignedArea(int eventNb)
        {
            bool result = false;
            if (eventNb == 81 || eventNb == 10 || eventNb == 13 ||
                eventNb == 73 || eventNb == 74 || eventNb == 85 ||
                eventNb == 24 || eventNb == 23 || eventNb == 20 || eventNb == 12 || eventNb == 44 || eventNb == 18 || eventNb == 107 || eventNb == 101 || eventNb == 103)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Applies state s from one trap to the detector, the area and the unit. The detector and
        /// area are found from the OID positions as in AddDevEvent. A matched area gets its
        /// detectors polled again and, for area events, takes the state. With area number 0 and an
        /// area event, every area is read back from the device and its tamper, violation or alarm
        /// state recomputed. Finally the unit takes the state.
        /// </summary>
        private void AddDevState(State s, ObvariaIODeviceOutput oidIoDevice, ObjectIdentifier oid, int val)
        {
            uint detectorNb = 0;
            uint areaNb = (uint)oidIoDevice.AreaNumber;
            if (oidIoDevice is ObvariaIODeviceHashOutput)
            {
                if (((ObvariaIODeviceHashOutput)oidIoDevice).DetectorPosition != -1)
                {
                    detectorNb = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).DetectorPosition];
                }
                if (((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition != -1)
                {
                    if (oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0)
                    {
                        areaNb = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition];
                    }
                }
            }

            ObvariaDetector detector = GetDetectorByNb(detectorNb);

            if (detector != null)
            {
                // An ignored or level-suppressed detector skips only its own update. The area and
                // unit steps below still run.
                if (detector.IsIgnoreAlarm || CheckLevelAlarm(detector.levelAlarm, currentValueOfVariable))
                {
                    return;
                }

                // The open state is never applied to detectors for which IsObvariaFLADetector is
                // true. Other states are applied as is.
                if (s == State.open)
                {
                    if (!detector.IsObvariaFLADetector())
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, s, Tools.IntToBool(val));
                    }
                }
                else
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, s, Tools.IntToBool(val));
                    // An alarm that is active after the update also sets alarmProgram on the
                    // detector. A cleared alarm leaves alarmProgram as it is.
                    if (s == State.alarm)
                    {
                        if (detector.HasActive(State.alarm))
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.alarmProgram, true);
                        }
                    }
                }
            }

            ObvariaArea area = GetAreaByNb(areaNb);
            if (area != null)
            {
                var areaDetList = new List<ObvariaDetector>();

                // Every detector of the area is polled again through CheckAndChangeDetectorState,
                // so their own states follow the event.
                foreach (var detectorId in area.AllAreaDetectors)
                {
                    var det = GetDetectorByID(detectorId);
                    areaDetList.Add(det);
                }
                CheckAndChangeDetectorState(areaDetList);

                // Only area events change the area state. Other events still poll the area's
                // detectors above.
                if (CanEventHasAssignedArea(oidIoDevice.EventNumber))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, s, Tools.IntToBool(val));
                }
                if (s == State.alarm)
                {
                    if (area.HasActive(State.alarm))
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.alarmProgram, true);
                    }
                }
            }
            else if (areaNb == 0 && CanEventHasAssignedArea(oidIoDevice.EventNumber))
            {
                // For all areas
                foreach (var id in Areas)
                {
                    var area1 = (ObvariaArea)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                    if (area1 != null)
                    {
                        // The area state is read from the device, so the stored flags come from
                        // the device rather than from the trap value.
                        var areaState = area1.AskForAreaState();
                        var areaDetList = new List<ObvariaDetector>();

                        foreach (var detectorId in area1.AllAreaDetectors)
                        {
                            var det = GetDetectorByID(detectorId);
                            areaDetList.Add(det);
                        }

                        CheckAndChangeDetectorState(areaDetList);
                        if (areaState != null)
                        {
                            if (s == State.sabotage || s == State.tamper)
                            {
                                // Recomputed when the current state differs from any one of the
                                // five flags, and the new value is their OR. Example: state
                                // inactive, Sabotage false, MagnetSabotage true: the state
                                // differs, so the new value is true.
                                if (area1.HasActive(s) != areaState.Sabotage || area1.HasActive(s) != areaState.MagnetSabotage || area1.HasActive(s) != areaState.InputSabotage || area1.HasActive(s) != areaState.FLFIrTamper || area1.HasActive(s) != areaState.FLFTamper)
                                {
                                    int sab = (areaState.Sabotage || areaState.MagnetSabotage || areaState.InputSabotage || areaState.FLFIrTamper || areaState.FLFTamper) ? 1 : 0;
                                    bool value = (sab == 1);

                                    var changedArea = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area1, s, value);
                                    if (changedArea)
                                    {
                                        // The log direction follows the trap value, not the
                                        // recomputed state.
                                        if (val == 1)
                                        {
                                            AddAreaEvent(area1, LogType.Sabotage, oidIoDevice, oid, val);
                                        }
                                        else
                                        {
                                            AddAreaEvent(area1, LogType.Sabotage_Restored, oidIoDevice, oid, val);
                                        }
                                    }
                                }
                            }
                            else if (s == State.alarm)
                            {
                                // A disarmed area reports movement as violation rather than as
                                // alarm.
                                if (!areaState.Armed)
                                {
                                    if (area1.HasActive(State.violation) != areaState.Movement)
                                    {
                                        var changedArea = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area1, State.violation, areaState.Movement);
                                        if (changedArea)
                                        {
                                            if (val == 1)
                                            {
                                                AddAreaEvent(area1, LogType.Violation, oidIoDevice, oid, val);
                                            }
                                            else
                                            {
                                                AddAreaEvent(area1, LogType.Violation_Restore, oidIoDevice, oid, val);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    bool movment = areaState.Armed && areaState.Movement; //armed & movment, alarm state only when partition is armed

                                    // Example: armed, Movement true, other flags false and alarm
                                    // inactive give value true. Alarm and alarmProgram are set,
                                    // and Alarm is logged when val is 1.
                                    if (area1.HasActive(s) != areaState.FLFAlarm || area1.HasActive(s) != areaState.InputAlarm || area1.HasActive(s) != movment)
                                    {
                                        bool value = (areaState.InputAlarm || areaState.FLFAlarm || movment);

                                        var changedArea = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area1, s, value);
                                        if (changedArea)
                                        {
                                            if (val == 1)
                                            {
                                                AddAreaEvent(area1, LogType.Alarm, oidIoDevice, oid, val);
                                            }
                                            else
                                            {
                                                AddAreaEvent(area1, LogType.Alarm_Restore, oidIoDevice, oid, val);
                                            }
                                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area1, State.alarmProgram, value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The four states below are also in PossibleStates, so the last check sets the same
            // value on the unit a second time.
            if (s == State.alarm)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarm, Tools.IntToBool(val));
            }
            if (s == State.damage)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, Tools.IntToBool(val));
            }
            if (s == State.sabotage)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.sabotage, Tools.IntToBool(val));
            }
            if (s == State.tamper)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.tamper, Tools.IntToBool(val));
            }

            if (PossibleStates.Contains(s))
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, s, Tools.IntToBool(val));
            }
        }

        /// <summary>
        /// Handles only State.armed. Each area's armed flag is read back from the device with
        /// AskForAreaState, and the trap value only picks the log type. A nonzero area number
        /// updates that area alone, and 0 updates every area whose stored state differs from the
        /// device.
        /// </summary>
        private void AddAreaState(State s, ObvariaIODeviceOutput oidIoDevice, ObjectIdentifier oid, int val)
        {
            uint areaNb = (uint)oidIoDevice.AreaNumber;
            if (oidIoDevice is ObvariaIODeviceHashOutput)
            {
                if (((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition != -1)
                {
                    if (oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0)
                    {
                        areaNb = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition];
                    }
                }
            }
            if (areaNb != 0)
            {
                ObvariaArea area = GetAreaByNb(areaNb);
                if (area != null)
                {
                    var areaState = area.AskForAreaState();
                    if (areaState != null)
                    {
                        if (s == State.armed)
                        {
                            // Detectors follow the area only when the Kernel reports a change, so
                            // an area that was already right leaves its detectors as they are.
                            var changedArea = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, s, areaState.Armed);
                            if (changedArea)
                            {
                                foreach (var detectorId in area.AllAreaDetectors)
                                {
                                    var detector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(detectorId);
                                    if (detector != null)
                                    {
                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, s, areaState.Armed);
                                    }
                                }
                                if (val == 1)
                                {
                                    AddAreaEvent(area, LogType.ObvariaAreaArmed, oidIoDevice, oid, val);
                                }
                                else
                                {
                                    AddAreaEvent(area, LogType.ObvariaAreaUnarmed, oidIoDevice, oid, val);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var id in Areas)
                {
                    var area = (ObvariaArea)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                    if (area != null)
                    {
                        var areaState = area.AskForAreaState();
                        if (areaState != null)
                        {
                            if (s == State.armed)
                            {
                                if (area.HasActive(s) != areaState.Armed)
                                {
                                    var changedArea = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, s, areaState.Armed);
                                    if (changedArea)
                                    {
                                        if (val == 1)
                                        {
                                            AddAreaEvent(area, LogType.ObvariaAreaArmed, oidIoDevice, oid, val);
                                        }
                                        else
                                        {
                                            AddAreaEvent(area, LogType.ObvariaAreaUnarmed, oidIoDevice, oid, val);
                                        }
                                        foreach (var detectorId in area.AllAreaDetectors)
                                        {
                                            var detector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(detectorId);
                                            if (detector != null)
                                            {
                                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, s, areaState.Armed);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads FLUnn_general_state with the retry and pause rules of the polling readers. It
        /// returns the decoded state, a default state when the answer holds no variable, or null
        /// after a non-network error, bad data or another failure, which also mark the unit
        /// disconnected. Socket and SharpSnmpLib timeout errors are rethrown to the caller. Each
        /// successful read logs the connected state again.
        /// </summary>
        public ObvariaFLUGeneralState AskForFLUGeneralState()
        {
            ObvariaFLUGeneralState fluGeneralState = new ObvariaFLUGeneralState();
            try
            {
                var des = "";
                var requestVariables = GetVariableDeviceStateByPattern(string.Format("FLU{0}_general_state", CentralUnitId.ToString("D2")), this);
                int attempts = 0;
                while (attempts < ObvariaHelper.MaxAttempts)
                {
                    var response = SendMessage(requestVariables, des);
                    if (response.HasError)
                    {
                        attempts++;
                        if (response.IsAnyNetworkException())
                        {
                            // Set to null before the retry, so a failed last attempt that throws
                            // leaves no stale state.
                            fluGeneralState = null;
                            if (attempts == ObvariaHelper.MaxAttempts)
                            {
                                throw response.ErrorException;
                            }
                            Thread.Sleep(AskStateTimeoutInSecounds());
                        }
                        else
                        {
                            fluGeneralState = null;
                            SetConnectedState(false);
                            Thread.Sleep(AskStateTimeoutInSecounds());
                            return fluGeneralState;
                        }
                    }
                    else
                    {
                        attempts = ObvariaHelper.MaxAttempts;
                        SetConnectedState(true);
                        if (response.Data != null)
                        {
                            var decResult = response.Data.FirstOrDefault();
                            if (decResult != null)
                            {
                                if (decResult.Data == null)
                                {
                                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                                }

                                if (!(decResult.Data is Integer32) && !(decResult.Data is Null))
                                {
                                    string dataTypeString = Translation.dictionary.Instance["UnknownDataType"];
                                    Type dataType = decResult.Data.GetType();
                                    if (dataType != null)
                                    {
                                        dataTypeString = dataType.Name;
                                    }

                                    throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + dataTypeString);
                                }


                                fluGeneralState = new ObvariaFLUGeneralState((decResult.Data is Null ? 0 : ((Integer32)decResult.Data).ToInt32()));
                            }
                        }
                    }
                }
            }
            catch (SocketException sex)
            {
                throw sex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException tex)
            {
                throw tex;
            }

            catch (Exception ex)
            {
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria AskForFLUGeneralState " + Name + " ", ex);
                fluGeneralState = null;
            }
            return fluGeneralState;
        }

        /// <summary>
        /// Same as AskForFLUGeneralState but reads FLUnn_state and decodes it as ObvariaFLUState.
        /// The handlers that confirm an event against the unit's flags call it, and a null result
        /// makes them skip the unit.
        /// </summary>
        public ObvariaFLUState AskForFLUState()
        {
            ObvariaFLUState eleState = new ObvariaFLUState();
            try
            {
                var des = "";
                var requestVariables = GetVariableDeviceStateByPattern(string.Format("FLU{0}_state", CentralUnitId.ToString("D2")), this);
                int attempts = 0;
                while (attempts < ObvariaHelper.MaxAttempts)
                {
                    var response = SendMessage(requestVariables, des);
                    if (response.HasError)
                    {
                        attempts++;
                        if (response.IsAnyNetworkException())
                        {
                            eleState = null;
                            if (attempts == ObvariaHelper.MaxAttempts)
                            {
                                throw response.ErrorException;
                            }
                            Thread.Sleep(AskStateTimeoutInSecounds());
                        }
                        else
                        {
                            eleState = null;
                            SetConnectedState(false);
                            Thread.Sleep(AskStateTimeoutInSecounds());
                            return eleState;
                        }
                    }
                    else
                    {
                        attempts = ObvariaHelper.MaxAttempts;
                        SetConnectedState(true);
                        if (response.Data != null)
                        {
                            var decResult = response.Data.FirstOrDefault();
                            if (decResult != null)
                            {
                                if (decResult.Data == null)
                                {
                                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                                }

                                if (!(decResult.Data is Integer32) && !(decResult.Data is Null))
                                {
                                    string dataTypeString = Translation.dictionary.Instance["UnknownDataType"];
                                    Type dataType = decResult.Data.GetType();
                                    if (dataType != null)
                                    {
                                        dataTypeString = dataType.Name;
                                    }

                                    throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + dataTypeString);
                                }


                                eleState = new ObvariaFLUState((decResult.Data is Null ? 0 : ((Integer32)decResult.Data).ToInt32()));
                            }
                        }
                    }
                }
            }
            catch (SocketException sex)
            {
                throw sex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException tex)
            {
                throw tex;
            }

            catch (Exception ex)
            {
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria AskForFLUState " + Name + " ", ex);
                eleState = null;
            }
            return eleState;
        }

        /// <summary>
        /// Skips disconnected objects and objects already in the requested state. A log is written
        /// only when addLog is set and the Kernel reports a change. The log text is the translation
        /// looked up by the log type's name.
        /// </summary>
        public void SetElementState(AppObject o, State state, int val, LogType log, bool addLog = true)
        {
            if (!o.IsConnected)
            {
                return;
            }
            if (o.HasActive(state) == Tools.IntToBool(val))
            {
                return;
            }
            var changedElement = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(o, state, Tools.IntToBool(val));
            if (changedElement)
            {
                if (addLog)
                {
                    DeviceLog logElement = new DeviceLog(log, o, o.Name, Translation.dictionary.Instance[log.ToString()], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(logElement);
                }
            }
        }

        /// <summary>
        /// Applies the state to the unit's own inputs, outputs and relays, found by id. Ids that no
        /// longer resolve are skipped.
        /// </summary>
        public void SetCentralUnitIOState(State state, int val, LogType log)
        {
            foreach (var id in Inputs)
            {
                var input = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                if (input != null)
                {
                    SetElementState(input, state, val, log, true);
                }
            }

            foreach (var id in Outputs)
            {
                var output = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                if (output != null)
                {
                    SetElementState(output, state, val, log, true);
                }
            }

            foreach (var id in Relays)
            {
                var relay = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                if (relay != null)
                {
                    SetElementState(relay, state, val, log, true);
                }
            }
        }

        /// <summary>
        /// Changes the unit's own state only when it differs, and logs with the translated log type
        /// name when the Kernel reports a change.
        /// </summary>
        public void SetCentralUnitState(State state, int val, LogType log)
        {
            var hasActive = HasActive(state);
            if (hasActive != Tools.IntToBool(val))
            {
                var cunit = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, state, Tools.IntToBool(val));
                if (cunit)
                {
                    DeviceLog logDevice = new DeviceLog(log, this, Name, Translation.dictionary.Instance[log.ToString()], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(logDevice);
                }
            }
        }
        
        /// <summary>
        /// When the expander changes, the same state and log type are pushed to its inputs, outputs
        /// and relays through SetElementState, which skips disconnected and unchanged ones. An
        /// expander already in the state leaves its I/O untouched.
        /// </summary>
        public void SetExpanderState(ObvariaExpander exp, State state, int val, LogType log)
        {
            var hasActive = exp.HasActive(state);
            if (hasActive != Tools.IntToBool(val))
            {
                var expDev = SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(exp, state, Tools.IntToBool(val));
                if (expDev)
                {
                    DeviceLog logDevice = new DeviceLog(log, exp, exp.Name, Translation.dictionary.Instance[log.ToString()], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(logDevice);

                    foreach (var id in exp.Inputs)
                    {
                        var input = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                        if (input != null)
                        {
                            SetElementState(input, state, val, log, true);
                        }
                    }

                    foreach (var id in exp.Outputs)
                    {
                        var output = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                        if (output != null)
                        {
                            SetElementState(output, state, val, log, true);
                        }
                    }

                    foreach (var id in exp.Relays)
                    {
                        var relay = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                        if (relay != null)
                        {
                            SetElementState(relay, state, val, log, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order: expanders with their I/O, monitoring units with their detectors, all detectors,
        /// areas, sectors, then the unit's own I/O. The same val and log type are used everywhere.
        /// </summary>
        public void SetAllCentralChildrenState(State state, int val, LogType log)
        {
            foreach (var exp in Expanders)
            {
                SetExpanderState(exp, state, val, log);
            }
            foreach (var monit in MonitoringUnits)
            {
                SetMonitoringUnitState(monit, state, val, log);
                SetMonitoringUnitDetectorsState(monit, state, val, log);
            }
            foreach (var det in AllDetectors)
            {
                SetElementState(det, state, val, log, true);
            }

            foreach (var id in Areas)
            {
                var area = (ObvariaArea)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                if (area != null)
                {
                    SetElementState(area, state, val, log, true);
                }
            }

            foreach (var id in Sectors)
            {
                var sector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                if (sector != null)
                {
                    SetElementState(sector, state, val, log, true);
                }
            }

            SetCentralUnitIOState(state, val, log);
        }

        /// <summary>
        /// For sabotage, tamper, overvoltage and undervoltage the trap value only triggers the
        /// update. The unit, each expander and each monitoring unit is read back, and its own flags
        /// decide between 1 and 0. Other states take val as given. A child whose read returns null
        /// is skipped, and so is the unit when AskForFLUState returns null. Socket and timeout
        /// errors from these reads propagate to the caller.
        /// </summary>
        public void SetstateForAllModules(State state, int val, LogType log)
        {
            if (state == State.sabotage || state == State.tamper)
            {
                var fluState = AskForFLUState();
                if (fluState != null)
                {
                    if (fluState.IrTamper || fluState.AccTamper)
                    {
                        SetCentralUnitState(state, 1, log);
                    }
                    else
                    {
                        SetCentralUnitState(state, 0, log);
                    }
                }
            }
            else if (state == State.overvoltage)
            {
                var fluState = AskForFLUState();
                if (fluState != null)
                {
                    if (fluState.Overvoltage)
                    {
                        SetCentralUnitState(state, 1, log);
                    }
                    else
                    {
                        SetCentralUnitState(state, 0, log);
                    }
                }
            }
            else if (state == State.undervoltage)
            {
                var fluState = AskForFLUState();
                if (fluState != null)
                {
                    if (fluState.Undervoltage)
                    {
                        SetCentralUnitState(state, 1, log);
                    }
                    else
                    {
                        SetCentralUnitState(state, 0, log);
                    }
                }
            }
            else
            {
                SetCentralUnitState(state, val, log);
            }

            foreach (var exp in Expanders)
            {
                var eleState = exp.AskForFLEState();
                if (eleState != null)
                {
                    if (state == State.sabotage || state == State.tamper)
                    {
                        if (eleState.AccTamper || eleState.IrTamper)
                        {
                            SetExpanderState(exp, state, 1, log);
                        }
                        else
                        {
                            SetExpanderState(exp, state, 0, log);
                        }
                    }
                    else if (state == State.undervoltage)
                    {
                        if (eleState.Undervoltage)
                        {
                            SetExpanderState(exp, state, 1, log);
                        }
                        else
                        {
                            SetExpanderState(exp, state, 0, log);
                        }
                    }
                    else if (state == State.overvoltage)
                    {
                        if (eleState.Overvoltage)
                        {
                            SetExpanderState(exp, state, 1, log);
                        }
                        else
                        {
                            SetExpanderState(exp, state, 0, log);
                        }
                    }
                    else
                    {
                        SetExpanderState(exp, state, val, log);
                    }
                }
            }

            foreach (var monit in MonitoringUnits)
            {
                var monitState = monit.AskForFLMState();
                if (monitState != null)
                {
                    if (state == State.sabotage || state == State.tamper)
                    {
                        // For monitoring units, radio jamming also counts as tamper, besides the
                        // two tamper flags.
                        if (monitState.IrTamper || monitState.AccTamper || monitState.RfJamm)
                        {
                            SetMonitoringUnitState(monit, state, 1, log);
                        }
                        else
                        {
                            SetMonitoringUnitState(monit, state, 0, log);
                        }
                    }
                    else if (state == State.undervoltage)
                    {
                        if (monitState.Undervoltage)
                        {
                            SetMonitoringUnitState(monit, state, 1, log);
                        }
                        else
                        {
                            SetMonitoringUnitState(monit, state, 0, log);
                        }
                    }
                    else if (state == State.overvoltage)
                    {
                        if (monitState.Overvoltage)
                        {
                            SetMonitoringUnitState(monit, state, 1, log);
                        }
                        else
                        {
                            SetMonitoringUnitState(monit, state, 0, log);
                        }
                    }
                    else
                    {
                        // Only this default branch passes the state on to the monitoring unit's
                        // detectors.
                        SetMonitoringUnitState(monit, state, val, log);
                        SetMonitoringUnitDetectorsState(monit, state, val, log);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each FLM detector id through the registry and applies the state with
        /// SetElementState. addLog false suppresses the per-detector logs.
        /// </summary>
        public void SetMonitoringUnitDetectorsState(ObvariaMonitoringUnit monit, State state, int val, LogType log, bool addLog = true)
        {
            foreach (var id in monit.AllFLMDetectors)
            {
                var det = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(id);
                if (det != null)
                {
                    SetElementState(det, state, val, log, addLog);
                }
            }
        }

        /// <summary>
        /// Unlike SetElementState, this neither checks IsConnected nor waits for the Kernel's
        /// change result, so a differing value is always logged.
        /// </summary>
        public void SetMonitoringUnitState(ObvariaMonitoringUnit monit, State state, int val, LogType log)
        {
            var hasActive = monit.HasActive(state);
            if (hasActive != Tools.IntToBool(val))
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(monit, state, Tools.IntToBool(val));
                DeviceLog logDevice = new DeviceLog(log, monit, monit.Name, Translation.dictionary.Instance[log.ToString()], DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(logDevice);
            }
        }

        /// <summary>
        /// The state comes from each child's read-back, not from value. A monitoring unit's
        /// SnMismatch sets wrongSerialNumber on it and its detectors, and an expander's SNNotOk
        /// sets damage on it.
        /// </summary>
        private void SabotageModuleReplacement(int value)
        {
            foreach (var monit in MonitoringUnits)
            {
                var monitState = monit.AskForFLMState();
                if (monitState != null)
                {
                    if (monitState.SnMismatch)
                    {
                        SetMonitoringUnitState(monit, State.wrongSerialNumber, 1, LogType.WrongRFModuleSerialNumber);
                        SetMonitoringUnitDetectorsState(monit, State.wrongSerialNumber, 1, LogType.WrongRFModuleSerialNumber);
                    }
                    else
                    {
                        SetMonitoringUnitState(monit, State.wrongSerialNumber, 0, LogType.WrongRFModuleSerialNumberRestored);
                        SetMonitoringUnitDetectorsState(monit, State.wrongSerialNumber, 0, LogType.WrongRFModuleSerialNumberRestored);
                    }
                }
            }
            foreach (var exp in Expanders)
            {
                var eleState = exp.AskForFLEState();
                if (eleState != null)
                {
                    if (eleState.SNNotOk)
                    {
                        SetExpanderState(exp, State.damage, 1, LogType.Damage);
                    }
                    else
                    {
                        SetExpanderState(exp, State.damage, 0, LogType.Damage_Restore);
                    }
                }
            }
        }

        private void GeneralSabotage(int value)
        {
            SabotageModuleReplacement(value);
        }

        /// <summary>
        /// A value of 1 marks the unit unsynchronized, and only those monitoring units that report
        /// Unsynchronized. Any other value marks the unit and all monitoring units synchronized.
        /// Detectors follow without logs in both cases.
        /// </summary>
        private void DamagePerimeterSynchronizationLost(int eventValue)
        {
            if (eventValue == 1)
            {
                SetCentralUnitState(State.synchronized, 0, LogType.ObvariaTimeUnsynchronized);
                foreach (var monit in MonitoringUnits)
                {
                    var monitState = monit.AskForFLMState();
                    if (monitState != null)
                    {
                        if (monitState.Unsynchronized)
                        {
                            SetMonitoringUnitState(monit, State.synchronized, 0, LogType.ObvariaTimeUnsynchronized);
                            //detectors desynch will be done:
                            //- with another desynch event for specific detector
                            //- if central is desynch, no sense to ask all detectors
                            SetMonitoringUnitDetectorsState(monit, State.synchronized, 0, LogType.ObvariaTimeUnsynchronized, false);
                        }
                    }
                }
            }
            else
            {
                SetCentralUnitState(State.synchronized, 1, LogType.ObvariaTimeSynchronized);
                foreach (var monit in MonitoringUnits)
                {
                    SetMonitoringUnitState(monit, State.synchronized, 1, LogType.ObvariaTimeSynchronized);
                    SetMonitoringUnitDetectorsState(monit, State.synchronized, 1, LogType.ObvariaTimeSynchronized, false);
                }
            }
        }

        /// <summary>
        /// A value of 1 is confirmed by reading the unit state. Only when FLEsNotOk holds is the
        /// event logged, fleError set and each expander damaged. Any other value restores without a
        /// read and passes eventValue, which is 0 when it comes from GetEventValue, as the new
        /// state.
        /// </summary>
        private void DamageFLECommunication(int eventValue, ObvariaIODeviceOutput IODeviceOid, ObjectIdentifier oid)
        {
            if (HasExpanders())
            {
                if (eventValue == 1)
                {
                    var fluState = AskForFLUState();
                    if (fluState != null)
                    {
                        if (fluState.FLEsNotOk)
                        {
                            AddDevEvent(LogType.ObvariaFLEError, IODeviceOid, oid, eventValue);
                            SetCentralUnitState(State.fleError, Tools.BoolToInt(fluState.FLEsNotOk), LogType.ObvariaFLEError);
                            foreach (var exp in Expanders)
                            {
                                SetExpanderState(exp, State.damage, Tools.BoolToInt(fluState.FLEsNotOk), LogType.Damage);
                            }
                        }
                    }
                }
                else
                {
                    AddDevEvent(LogType.ObvariaFLERestored, IODeviceOid, oid, eventValue);
                    SetCentralUnitState(State.fleError, eventValue, LogType.ObvariaFLERestored);
                    foreach (var exp in Expanders)
                    {
                        SetExpanderState(exp, State.damage, eventValue, LogType.Damage_Restore);
                    }
                }
            }
        }

        /// <summary>
        /// The same pattern as DamageFLECommunication for monitoring units. A confirmed error sets
        /// flmError on the unit and on every monitoring unit and its detectors, and a restore
        /// clears them without reading the device.
        /// </summary>
        private void DamageFLMCommunication(int eventValue, ObvariaIODeviceOutput IODeviceOid, ObjectIdentifier oid)
        {
            if (HasFLMs())
            {
                if (eventValue == 1)
                {
                    var fluState = AskForFLUState();
                    if (fluState != null)
                    {
                        if (fluState.FLMsNotOk)
                        {
                            AddDevEvent(LogType.ObvariaFLMError, IODeviceOid, oid, eventValue);
                            SetCentralUnitState(State.flmError, 1, LogType.ObvariaFLMError);
                            foreach (var monit in MonitoringUnits)
                            {
                                SetMonitoringUnitState(monit, State.flmError, 1, LogType.Damage);
                                SetMonitoringUnitDetectorsState(monit, State.flmError, 1, LogType.Damage);
                            }
                        }
                    }
                }
                else
                {
                    AddDevEvent(LogType.ObvariaFLMRestored, IODeviceOid, oid, eventValue);
                    SetCentralUnitState(State.flmError, eventValue, LogType.ObvariaFLMRestored);
                    foreach (var monit in MonitoringUnits)
                    {
                        SetMonitoringUnitState(monit, State.flmError, eventValue, LogType.Damage_Restore);
                        SetMonitoringUnitDetectorsState(monit, State.flmError, eventValue, LogType.Damage_Restore);
                    }
                }
            }
        }

        /// <summary>
        /// On a rising event, only monitoring units whose read-back reports RadioError get
        /// transmitionError. A falling event clears transmitionError on all of them without a read.
        /// </summary>
        private void DamageFLMRadioError(int eventValue, ObvariaIODeviceOutput IODeviceOid, ObjectIdentifier oid)
        {
            if (HasFLMs())
            {
                if (eventValue == 1)
                {
                    AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    foreach (var monit in MonitoringUnits)
                    {
                        var monitState = monit.AskForFLMState();
                        if (monitState != null)
                        {
                            if (monitState.RadioError)
                            {
                                SetMonitoringUnitState(monit, State.transmitionError, eventValue, LogType.ObvariaFLMError);
                                SetMonitoringUnitDetectorsState(monit, State.transmitionError, eventValue, LogType.ObvariaFLMError);
                            }
                        }
                    }
                }
                else
                {
                    AddDevEvent(LogType.Damage_Restore, IODeviceOid, oid, eventValue);
                    foreach (var monit in MonitoringUnits)
                    {
                        SetMonitoringUnitState(monit, State.transmitionError, eventValue, LogType.ObvariaFLMRestored);
                        SetMonitoringUnitDetectorsState(monit, State.transmitionError, eventValue, LogType.ObvariaFLMRestored);
                    }
                }
            }
        }

        /// <summary>
        /// Reads back the unit, its general state and each monitoring unit, and brings flmError,
        /// fleError, synchronized and transmitionError into line with them, logging through
        /// AddDevEvent. The read-back flags decide, not value. A restore is logged only while the
        /// error is active, so repeated calls do not log twice.
        /// </summary>
        private void GeneralDamageother(int value, ObvariaIODeviceOutput IODeviceOid, ObjectIdentifier oid)
        {
            var fluState = AskForFLUState();
            if (fluState != null)
            {
                if (fluState.FLMsNotOk)
                {
                    if(HasFLMs())
                    {
                        AddDevEvent(LogType.ObvariaFLMError, IODeviceOid, oid, 1);
                        SetCentralUnitState(State.flmError, 1, LogType.ObvariaFLMError);
                        foreach (var monit in MonitoringUnits)
                        {
                            SetMonitoringUnitState(monit, State.flmError, 1, LogType.Damage);
                            SetMonitoringUnitDetectorsState(monit, State.flmError, 1, LogType.Damage);
                        }
                    }
                }
                else
                {
                    if (HasFLMs() && HasActive(State.flmError))
                    {
                        AddDevEvent(LogType.ObvariaFLMRestored, IODeviceOid, oid, 0);
                        SetCentralUnitState(State.flmError, 0, LogType.ObvariaFLMRestored);
                        foreach (var monit in MonitoringUnits)
                        {
                            SetMonitoringUnitState(monit, State.flmError, 0, LogType.Damage_Restore);
                            SetMonitoringUnitDetectorsState(monit, State.flmError, 0, LogType.Damage_Restore);
                        }
                    }
                }
                if (fluState.FLEsNotOk)
                {
                    if(HasExpanders())
                    {
                        AddDevEvent(LogType.ObvariaFLEError, IODeviceOid, oid, 1);
                        SetCentralUnitState(State.fleError, Tools.BoolToInt(fluState.FLEsNotOk), LogType.ObvariaFLEError);
                        foreach (var exp in Expanders)
                        {
                            SetExpanderState(exp, State.damage, Tools.BoolToInt(fluState.FLEsNotOk), LogType.Damage);
                        }
                    }
                }
                else
                {
                    if (HasExpanders() && HasActive(State.fleError))
                    {
                        AddDevEvent(LogType.ObvariaFLERestored, IODeviceOid, oid, 0);
                        SetCentralUnitState(State.fleError, 0, LogType.ObvariaFLERestored);
                        foreach (var exp in Expanders)
                        {
                            SetExpanderState(exp, State.damage, 0, LogType.Damage_Restore);
                        }
                    }
                }
            }

            // A general-state read that returns null leaves the unit's synchronized state as it
            // is.
            var fluGeneralState = AskForFLUGeneralState();
            if (fluGeneralState != null)
            {
                if (fluGeneralState.Desynch)
                {
                    SetCentralUnitState(State.synchronized, 0, LogType.ObvariaTimeUnsynchronized);
                }
                else
                {
                    SetCentralUnitState(State.synchronized, 1, LogType.ObvariaTimeSynchronized);
                }
            }

            foreach (var monit in MonitoringUnits)
            {
                var monitState = monit.AskForFLMState();
                if (monitState != null)
                {
                    if (monitState.Unsynchronized)
                    {
                        AddDevEvent(LogType.ObvariaTimeUnsynchronized, IODeviceOid, oid, 0);
                        SetMonitoringUnitState(monit, State.synchronized, 0, LogType.ObvariaTimeUnsynchronized);
                        SetMonitoringUnitDetectorsState(monit, State.synchronized, 0, LogType.ObvariaTimeUnsynchronized, false);
                    }
                    else
                    {
                        if (!monit.HasActive(State.synchronized))
                        {
                            AddDevEvent(LogType.ObvariaTimeSynchronized, IODeviceOid, oid, 1);
                            SetMonitoringUnitState(monit, State.synchronized, 1, LogType.ObvariaTimeSynchronized);
                            SetMonitoringUnitDetectorsState(monit, State.synchronized, 1, LogType.ObvariaTimeSynchronized, false);
                        }
                    }
                    if (monitState.RadioError)
                    {
                        AddDevEvent(LogType.ObvariaFLMError, IODeviceOid, oid, 1);
                        SetMonitoringUnitState(monit, State.transmitionError, 1, LogType.ObvariaFLMError);
                        SetMonitoringUnitDetectorsState(monit, State.transmitionError, 1, LogType.ObvariaFLMError);
                    }
                    else
                    {
                        if (monit.HasActive(State.transmitionError))
                        {
                            AddDevEvent(LogType.ObvariaFLMRestored, IODeviceOid, oid, 0);
                            SetMonitoringUnitState(monit, State.transmitionError, 0, LogType.ObvariaFLMRestored);
                            SetMonitoringUnitDetectorsState(monit, State.transmitionError, 0, LogType.ObvariaFLMRestored);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the synchronization, expander, monitoring-unit and radio handlers in that order
        /// with the same value.
        /// </summary>
        private void GeneralDamage(int value, ObvariaIODeviceOutput IODeviceOid, ObjectIdentifier oid)
        {
            DamagePerimeterSynchronizationLost(value);
            DamageFLECommunication(value, IODeviceOid, oid);
            DamageFLMCommunication(value, IODeviceOid, oid);
            DamageFLMRadioError(value, IODeviceOid, oid);
        }

        /// <summary>
        /// Handles one trap variable. It computes the 0 or 1 event value, stores the raw text for
        /// the level checks, dispatches on the output's EventNumber to the log and state handlers,
        /// and then refreshes the inputs, outputs and relays tied to that event. An unmatched trap
        /// arrives with EventNumber 0 and takes the default branch.
        /// </summary>
        public void AddEvent(ObvariaIODeviceOutput IODeviceOid, ObjectIdentifier oid, Variable v)
        {
            var eventValue = GetEventValue(IODeviceOid, oid, v);
            // Stored before the switch because AddDevEvent, AddAlarmEvent and AddDevState read it
            // through CheckLevelAlarm.
            currentValueOfVariable = v.Data.ToString();
            switch (IODeviceOid.EventNumber)
            {
                // The children's own read-back flags decide the state, not eventValue.
                case 62:
                    SabotageModuleReplacement(eventValue);
                    break;
                // Logs tamper or its end, then applies the tamper state to the detector, the area
                // and the unit.
                case 73:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.Tamper, IODeviceOid, oid, eventValue);
                    }
                    else
                    {
                        AddDevEvent(LogType.Tamper_Restored, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.tamper, IODeviceOid, oid, eventValue);
                    break;
                // Logged as sabotage but applied as the tamper state.
                case 25:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.Sabotage, IODeviceOid, oid, eventValue);
                    }
                    else
                    {
                        AddDevEvent(LogType.Sabotage_Restored, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.tamper, IODeviceOid, oid, eventValue);
                    break;
                // These numbers log sabotage and apply the sabotage state through AddDevState.
                case 74:
                case 85:
                case 24:
                case 23:
                case 20:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.Sabotage, IODeviceOid, oid, eventValue);
                    }
                    else
                    {
                        AddDevEvent(LogType.Sabotage_Restored, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.sabotage, IODeviceOid, oid, eventValue);
                    break;
                // Sabotage for the unit and all modules, decided by their read-back tamper flags.
                case 149:
                    if (eventValue == 1)
                    {
                        SetstateForAllModules(State.sabotage, eventValue, LogType.Sabotage);
                    }
                    else
                    {
                        SetstateForAllModules(State.sabotage, eventValue, LogType.Sabotage_Restored);
                    }
                    break;
                // Like the case above, then also checks module serial numbers through
                // GeneralSabotage.
                case 39:
                    if (eventValue == 1)
                    {
                        SetstateForAllModules(State.sabotage, eventValue, LogType.Sabotage);
                    }
                    else
                    {
                        SetstateForAllModules(State.sabotage, eventValue, LogType.Sabotage_Restored);
                    }
                    GeneralSabotage(eventValue);
                    break;
                // Tamper for the unit and all modules, decided by their read-back flags.
                case 22:
                case 21:
                    if (eventValue == 1)
                    {
                        SetstateForAllModules(State.tamper, eventValue, LogType.Tamper);
                    }
                    else
                    {
                        SetstateForAllModules(State.tamper, eventValue, LogType.Tamper_Restored);
                    }
                    break;
                // Sets damage on the unit, then reconciles every module error and synchronization
                // state through GeneralDamageother.
                case 79:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.damage, eventValue, LogType.Damage);
                    }
                    else
                    {
                        AddDevEvent(LogType.Damage_Restore, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.damage, eventValue, LogType.Damage_Restore);
                    }
                    GeneralDamageother(eventValue, IODeviceOid, oid);
                    break;
                // Damage on the unit only, with no module read-back.
                case 143:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.damage, eventValue, LogType.Damage);
                    }
                    else
                    {
                        AddDevEvent(LogType.Damage_Restore, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.damage, eventValue, LogType.Damage_Restore);
                    }
                    break;
                // Damage log, then damage state on the detector, the area and the unit through
                // AddDevState.
                case 53:
                case 119:
                case 142:
                case 12:
                case 43:
                case 151:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    }
                    else
                    {
                        AddDevEvent(LogType.Damage_Restore, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                case 47:
                    DamageFLMRadioError(eventValue, IODeviceOid, oid);
                    break;
                // The log uses the trap value, while each module's own flag decides its
                // overvoltage state.
                case 46:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.ObvariaOvervoltage, IODeviceOid, oid, eventValue);
                        SetstateForAllModules(State.overvoltage, eventValue, LogType.ObvariaOvervoltage);
                    }
                    else
                    {
                        AddDevEvent(LogType.ObvariaOvervoltageEnd, IODeviceOid, oid, eventValue);
                        SetstateForAllModules(State.overvoltage, eventValue, LogType.ObvariaOvervoltageEnd);
                    }
                    break;
                case 54:
                    DamagePerimeterSynchronizationLost(eventValue);
                    break;
                // The log uses the trap value, while each module's own flag decides its
                // undervoltage state.
                case 45:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.ObvariaUndervoltage, IODeviceOid, oid, eventValue);
                        SetstateForAllModules(State.undervoltage, eventValue, LogType.ObvariaUndervoltage);
                    }
                    else
                    {
                        AddDevEvent(LogType.ObvariaUndervoltageEnd, IODeviceOid, oid, eventValue);
                        SetstateForAllModules(State.undervoltage, eventValue, LogType.ObvariaUndervoltageEnd);
                    }
                    break;
                // Only the rising edge is logged, but the damage state is applied for both values.
                case 44:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.MR50ObvariaDeviceUnauthorized, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                case 42:
                    DamageFLECommunication(eventValue, IODeviceOid, oid);
                    break;
                case 41:
                    DamageFLMCommunication(eventValue, IODeviceOid, oid);
                    break;
                // The armed state is read back from the device for one area or for all.
                case 107:
                    AddAreaState(State.armed, IODeviceOid, oid, eventValue);
                    break;
                // Heartbeat traps feed the watchdog timing and change no state.
                case 118:
                    HeartBeatControll(IODeviceOid, eventValue);
                    Console.WriteLine("Heart beat {0}", DateTime.Now.ToString());
                    break;
                // Open state. AddDevState does not apply it to FLA detectors, and AddDevEvent does
                // not log these types for them.
                case 101:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.OutputDetectorEvent, IODeviceOid, oid, eventValue);
                    }
                    else
                    {
                        AddDevEvent(LogType.OutputRemoveEvent, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.open, IODeviceOid, oid, eventValue);
                    break;
                // The rising edge is logged as ExpComuninication, and the motion state is applied
                // for both values.
                case 103:
                case 18:
                case 131:
                case 133:
                case 136:
                case 132:
                case 147:
                case 144:
                case 145:
                case 130:
                case 129:
                case 70:
                case 89:
                case 77:
                case 63:
                case 75:
                case 64:
                case 128:
                case 127:
                case 126:
                case 125:
                case 69:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.ExpComuninication, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                // The rising edge goes through AddAlarmEvent, which also sets alarmProgram. The
                // falling edge writes only an Alarm_Restore log. Both then apply the alarm state.
                case 81:
                case 10:
                case 19:
                case 13:
                case 82:
                case 76:
                case 65:
                case 66:
                case 67:
                case 68:
                case 72:
                case 71:
                case 17:
                case 148:
                case 16:
                case 15:
                case 14:
                    if (eventValue == 1)
                    {
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    }
                    else
                    {
                        AddDevEvent(LogType.Alarm_Restore, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                // Only the rising edge acts: it logs and disconnects the unit. The input, output
                // and relay refresh below still runs afterwards.
                case 6:
                    if (eventValue == 1)
                    {
                        AddDevEvent(LogType.DeviceNotAvailable, IODeviceOid, oid, eventValue);
                        Disconnect();
                    }
                    break;
                default:
                    AddDevEvent(LogType.UnknownEvent, IODeviceOid, oid, eventValue);
                    break;
            }
            // Runs after every case, unknown events included.
            ActivateInputs(IODeviceOid, oid);
            ActivateOutputs(IODeviceOid, oid);
            ActivateRelays(IODeviceOid, oid);
        }

        /// <summary>
        /// Unix seconds of recent heartbeat traps, oldest first, trimmed to at most five entries.
        /// Guarded by balanceLock.
        /// </summary>
        List<long> heartbeatTimestamp = new List<long>();
        /// <summary>
        /// The first heartbeat only records its time. The second sets AskStateHeartbeatTimeout to
        /// five times the gap and starts the watchdog. Later ones are appended, and the oldest is
        /// dropped once more than five are held.
        /// </summary>
        private void HeartBeatControll(ObvariaIODeviceOutput iODeviceOid, int eventValue)
        {
            long timestampNow = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();

            Console.WriteLine("TimestampNow: {0}", timestampNow);
            long sleep_time = 0;
            lock (balanceLock)
            {
                if (heartbeatTimestamp == null)
                {
                    heartbeatTimestamp = new List<long>();
                }
                if (heartbeatTimestamp.Count == 0)
                {

                    heartbeatTimestamp.Add(timestampNow);
                    return;
                }
                else if (heartbeatTimestamp.Count == 1)
                {
                    heartbeatTimestamp.Add(timestampNow);
                    // Example: heartbeats at 1000 and 1030 give a gap of 30 and a timeout of 150
                    // seconds.
                    sleep_time = (heartbeatTimestamp[1] - heartbeatTimestamp[0]) * 5;
                    AskStateHeartbeatTimeout = sleep_time;
                    Console.WriteLine("SleepTime: {0}", sleep_time);
                    BackgroundWorkerHeartBeats = new BackgroundWorker();
                    if (BackgroundWorkerHeartBeats.IsBusy)
                    {
                        BackgroundWorkerHeartBeats.CancelAsync();
                    }
                    BackgroundWorkerHeartBeats.DoWork += new DoWorkEventHandler(BackgroundWorkerHeartBeat_DoWork);
                    BackgroundWorkerHeartBeats.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerHeartBeat_RunWorkerCompleted);
                    BackgroundWorkerHeartBeats.WorkerReportsProgress = false;
                    BackgroundWorkerHeartBeats.WorkerSupportsCancellation = true;
                    BackgroundWorkerHeartBeats.RunWorkerAsync();
                    return;
                }
                else if (heartbeatTimestamp.Count > 1)
                {
                    heartbeatTimestamp.Add(timestampNow);
                }


                // Dropping only the first entry keeps the list at five, since one entry is added
                // per call.
                if (heartbeatTimestamp.Count > 5)
                {
                    heartbeatTimestamp.Remove(heartbeatTimestamp.First());
                }

                Console.WriteLine("Ilość wpisów w tablicy Timestampu: {0}", heartbeatTimestamp.Count);
            }

        }

        private void BackgroundWorkerHeartBeat_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void BackgroundWorkerHeartBeat_DoWork(object sender, DoWorkEventArgs e)
        {
            // Compares the oldest kept heartbeat with now. With a timeout of 150 and an oldest
            // entry of 1000, a check at 1151 runs a one-off state read and ends the watchdog.
            while (IsConnected)
            {
                long timestampNow = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
                // The timestamps are shared with the trap thread, so they are read under the lock.
                // An empty list means the watchdog has nothing to compare and ends.
                long oldestTimestamp;
                lock (balanceLock)
                {
                    if (heartbeatTimestamp.Count == 0)
                    {
                        break;
                    }
                    oldestTimestamp = heartbeatTimestamp.First();
                }
                if ((timestampNow - oldestTimestamp) > AskStateHeartbeatTimeout)
                {
                    Console.WriteLine("Sprawdz połączenie bo róznica wynosi ponad {0}", AskStateHeartbeatTimeout);
                    AskForStatesSingle();
                    // CancelAsync only sets CancellationPending. The loop ends here, and the next
                    // two heartbeats start a new worker.
                    lock (balanceLock)
                    {
                        BackgroundWorkerHeartBeats.CancelAsync();
                        heartbeatTimestamp.Clear();
                    }
                    break;
                }
                else
                {
                    Console.WriteLine("róznica wynosi {0}", timestampNow - oldestTimestamp);
                }

                // The sleep equals the whole timeout, so a stopped heartbeat is noticed up to one
                // timeout after the limit.
                Thread.Sleep(Convert.ToInt32(AskStateHeartbeatTimeout) * 1000);
            }
        }

        /// <summary>
        /// True with the OID component at AreaPosition when that component is nonzero. Otherwise
        /// areaNb is -1, and callers then ignore the area.
        /// </summary>
        private bool HasAreaNb(ObvariaIODeviceOutput oidIoDevice, ObjectIdentifier oid, out int areaNb)
        {
            bool result = false;
            if (oidIoDevice is ObvariaIODeviceHashOutput && ((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition != -1)
            {
                var val = oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition];
                if (val != 0)
                {
                    areaNb = (int)oid.ToNumerical()[((ObvariaIODeviceHashOutput)oidIoDevice).AreaPosition];
                    result = true;
                    return result;
                }
            }

            areaNb = -1;
            return result;
        }

        /// <summary>
        /// Four event numbers are mapped to the input event numbers defined in ObvariaHelper, and
        /// any other event selects inputs with the same EventNumber. Each selected input is looked
        /// up again by id, read from the device and set to the answer. An input that then shows
        /// alarm also gets alarmProgram. A null read leaves the input unchanged.
        /// </summary>
        private void ActivateInputs(ObvariaIODeviceOutput iodeviceOutput, ObjectIdentifier oid)
        {
            List<ObvariaInput> inputList = null;

            if (iodeviceOutput.EventNumber == ObvariaHelper.AlarmViolationInput)
            {
                inputList = AllInputs.Where(x => x.EventNumber == ObvariaHelper.InputEventAlarmViolation).ToList();
            }
            else if (iodeviceOutput.EventNumber == ObvariaHelper.SabotageViolationInput)
            {
                inputList = AllInputs.Where(x => x.EventNumber == ObvariaHelper.InputEventSabotageViolation).ToList();
            }
            else if (iodeviceOutput.EventNumber == ObvariaHelper.DamageFailure)
            {
                inputList = AllInputs.Where(x => x.EventNumber == ObvariaHelper.InputEventDamage).ToList();
            }
            else if (iodeviceOutput.EventNumber == ObvariaHelper.ArmedOutput)
            {
                inputList = AllInputs.Where(x => x.EventNumber == ObvariaHelper.InputEventArmed).ToList();
            }
            else
            {
                inputList = AllInputs.Where(x => x.EventNumber == iodeviceOutput.EventNumber).ToList();
            }
            if (inputList != null)
            {
                foreach (var addedInput in inputList)
                {
                    ObvariaInput input = (ObvariaInput)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(addedInput.Id);
                    if (input != null)
                    {
                        int? inputState = input.AskForInputState();
                        if (inputState.HasValue)
                        {
                            input.SetInputState(inputState.Value);
                            if (input.HasActive(State.alarm))
                            {
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(input, State.alarmProgram, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sabotage group for GetEventNumbers, which adds the general sabotage number to these.
        /// </summary>
        private bool IsSabotageEvent(int eventNb)
        {
            if (eventNb == 62 || eventNb == 73 || eventNb == 74 ||
                eventNb == 149 || eventNb == 85 || eventNb == 25 ||
                eventNb == 24 || eventNb == 23 || eventNb == 39 ||
                eventNb == 22 || eventNb == 20 || eventNb == 21)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Damage group for GetEventNumbers, which adds the general damage number to these.
        /// </summary>
        private bool IsDamageEvent(int eventNb)
        {
            if (eventNb == 79 || eventNb == 53 || eventNb == 143 || eventNb == 119 || eventNb == 142 ||
                eventNb == 12 || eventNb == 47 || eventNb == 46 || eventNb == 54 || eventNb == 45 ||
                eventNb == 44 || eventNb == 43 || eventNb == 42 || eventNb == 41)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Not consulted by GetEventNumbers, which matches these events only under their own
        /// number.
        /// </summary>
        private bool IsDetectionEvent(int eventNb)
        {
            if (eventNb == 18 || eventNb == 107 || eventNb == 118 || 
                eventNb == 101 || eventNb == 103)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Alarm group for GetEventNumbers, which adds the general alarm number to these.
        /// </summary>
        private bool IsAlarmEvent(int eventNb)
        {
            if (eventNb == 81 || eventNb == 10 || eventNb == 19 || eventNb == 13)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Widens one event into the numbers outputs and relays respond to: the event itself, plus
        /// the general number of its group unless the event is that number, plus AlarmViolation for
        /// AlarmViolationInput. Example: a sabotage event other than GeneralSabotage gives the
        /// event and GeneralSabotage. Events in no group give only themselves.
        /// </summary>
        private List<int> GetEventNumbers(int eventNb)
        {
            List<int> eventNumbers = new List<int>();
            if (IsSabotageEvent(eventNb))
            {
                eventNumbers.Add(eventNb);

                if (eventNb != ObvariaHelper.GeneralSabotage)
                {
                    eventNumbers.Add(ObvariaHelper.GeneralSabotage);
                }
            }
            else if (IsDamageEvent(eventNb))
            {
                eventNumbers.Add(eventNb);
                if (eventNb != ObvariaHelper.GeneralDamage)
                {
                    eventNumbers.Add(ObvariaHelper.GeneralDamage);
                }
            }
            else if (IsAlarmEvent(eventNb))
            {
                eventNumbers.Add(eventNb);

                if (eventNb != ObvariaHelper.GeneralAlarm)
                {
                    eventNumbers.Add(ObvariaHelper.GeneralAlarm);
                }

                if (eventNb == ObvariaHelper.AlarmViolationInput)
                {
                    eventNumbers.Add(ObvariaHelper.AlarmViolation);
                }
            }
            else
            { 
                eventNumbers.Add(eventNb);
            }


            return eventNumbers;
        }

        /// <summary>
        /// When the trap OID carries a nonzero area, only outputs for that area or for area 0
        /// qualify. Otherwise the area is ignored. Each qualifying output is read back and set, and
        /// a null read is skipped.
        /// </summary>
        private void ActivateOutputs(ObvariaIODeviceOutput iodeviceOutput, ObjectIdentifier oid)
        {
            int areaNb = -1;
            List<ObvariaOutput> outputList = null;
            var eventNumbers = GetEventNumbers((iodeviceOutput.EventNumber));

            if (HasAreaNb(iodeviceOutput, oid, out areaNb))
            {
                outputList = AllOutputs.Where(x => eventNumbers.Contains(x.EventNumber) && (x.AreaNumber == 0 || x.AreaNumber == areaNb)).ToList();
            }
            else
            {
                outputList = AllOutputs.Where(x => eventNumbers.Contains(x.EventNumber)).ToList();
            }
            if (outputList != null)
            {
                foreach (var outputAdd in outputList)
                {
                    ObvariaOutput output = (ObvariaOutput)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(outputAdd.Id);
                    if (output != null)
                    {
                        int? outputState = output.AskForOutputState();
                        if (outputState.HasValue)
                        {
                            output.SetOutputState(outputState.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same selection and read-back as ActivateOutputs, applied to relays.
        /// </summary>
        private void ActivateRelays(ObvariaIODeviceOutput iodeviceOutput, ObjectIdentifier oid)
        {
            int areaNb = -1;
            List<ObvariaRelay> relayList = null;
            var eventNumbers = GetEventNumbers((iodeviceOutput.EventNumber));
            if (HasAreaNb(iodeviceOutput, oid, out areaNb))
            {
                relayList = AllRelays.Where(x => eventNumbers.Contains(x.EventNumber) && (x.AreaNumber == 0 || x.AreaNumber == areaNb)).ToList();
            }
            else
            {
                relayList = AllRelays.Where(x => eventNumbers.Contains(x.EventNumber)).ToList();
            }
            if (relayList != null)
            {
                foreach (var relayAdd in relayList)
                {
                    ObvariaRelay relay = (ObvariaRelay)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(relayAdd.Id);
                    if (relay != null)
                    {
                        int? relayState = relay.AskForRelayState();
                        if (relayState.HasValue)
                        {
                            relay.SetRelayState(relayState.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches a trap OID against a configured pattern of the same length. Each component must
        /// be equal except at AreaPosition, DetectorPosition or ValuePosition, where any value is
        /// accepted. Returns the trap components rebuilt with a dot before each, or null on a
        /// length or component mismatch. Example: pattern 1.3.6.1.0.5 with AreaPosition 4 accepts
        /// 1.3.6.1.2.5.
        /// </summary>
        private ObjectIdentifier CompareOIDs(ObjectIdentifier oid, ObvariaIODeviceHashOutput ioDeviceOutput)
        {
            ObjectIdentifier result = null;
            string[] trapElements = oid.ToString().Split('.');
            string[] ioElements = ioDeviceOutput.OID.ToString().Split('.');
            if (trapElements.Length != ioElements.Length)
            {
                return result;
            }

            List<string> objId = new List<string>();
            for (int i = 0; i < trapElements.Length; i++)
            {
                if (trapElements[i] == ioElements[i])
                {
                    objId.Add(trapElements[i]);
                    continue;
                }
                else
                {
                    if (i == ioDeviceOutput.AreaPosition || i == ioDeviceOutput.DetectorPosition || i == ioDeviceOutput.ValuePosition)
                    {
                        objId.Add(trapElements[i]);
                        continue;
                    }
                }
                objId.Clear();
                break;
            }

            if (objId.Count() == 0)
            {
                return result;
            }
            StringBuilder strB = new StringBuilder();
            foreach (var item in objId)
            {
                strB.Append(".").Append(item.ToString());
            }

            result = new ObjectIdentifier(strB.ToString());
            return result;
        }

        /// <summary>
        /// Needs currentAgent, so a trap before a connect attempt has found the agent throws, and
        /// the listener logs it. Each trap variable then goes through AddEvent with the matched
        /// output. An unmatched trap uses a temporary output with EventNumber 0, which AddEvent
        /// logs as an unknown event.
        /// </summary>
        private void GetTrapEvent(ISnmpPdu pdu, ObjectIdentifier oid, IList<Variable> variables)
        {
            if (currentAgent == null)
            {
                throw new Exception("Cannot find current SNMP Agent in configuration");
            }

            // Outputs are tried in configuration order, so an earlier hash pattern wins over a
            // later exact match.
            ObvariaIODeviceOutput oidIoDevice = currentAgent.Outputs.Where(x => ((x is ObvariaIODeviceHashOutput) && CompareOIDs(oid, (ObvariaIODeviceHashOutput)x) != null)
                                                                                   || (!(x is ObvariaIODeviceHashOutput) && x.OID == oid.ToString())).FirstOrDefault();
            if (oidIoDevice != null)
            {
                foreach (var v in variables)
                {
                    AddEvent(oidIoDevice, oid, v);
                }
            }
            else
            {
                oidIoDevice = new ObvariaIODeviceOutput();
                oidIoDevice.EventNumber = 0;
                oidIoDevice.OID = oid.ToString();
                foreach (var v in variables)
                {
                    AddEvent(oidIoDevice, oid, v);
                }
            }
        }
        
        /// <summary>
        /// For v1 and v2 traps the PDU's Enterprise OID selects the output. Other PDU types are
        /// logged as unknown data. Socket and SharpSnmpLib timeout errors disconnect the unit, and
        /// other errors are only logged.
        /// </summary>
        public void TrapListener_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {

                var pdu = e.Message.Scope.Pdu;
                if (pdu == null)
                {
                    throw new Exception("PDU package is not avaliable");
                }
                if (pdu.TypeCode == SnmpType.TrapV1Pdu)
                {
                    var v1 = (pdu as TrapV1Pdu);
                    GetTrapEvent(v1, v1.Enterprise, v1.Variables);
                }
                else if (pdu.TypeCode == SnmpType.TrapV2Pdu)
                {
                    var v2 = (pdu as TrapV2Pdu);
                    GetTrapEvent(v2, v2.Enterprise, v2.Variables);
                }
                else
                {
                    DeviceLog logDevice = new DeviceLog(LogType.ObvariaSNMPUnknownData, this, Name, Translation.dictionary.Instance["SNMPUnknownData"] + e.Sender.ToString(), DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(logDevice);
                }

                var date2 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                Console.WriteLine("date2 " + date2);
            }
            catch (System.Net.Sockets.SocketException sex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: TrapMessageReceived error " + ObvariaHelper.GetFullExceptionMessage(sex) + " ", sex);
                Disconnect();
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException tex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: TrapMessageReceived error " + ObvariaHelper.GetFullExceptionMessage(tex) + " ", tex);
                Disconnect();
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria: TrapMessageReceived error " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// Builds a one-variable request for the element's descriptor whose Description equals
        /// pattern. The OID is el.OID followed directly by the descriptor's Value, e.g. "1.3.6.1.4"
        /// and ".2.1" give "1.3.6.1.4.2.1". An empty pattern, a missing descriptor or a null Value
        /// gives an empty list.
        /// </summary>
        public List<Variable> GetVariableDeviceStateByPattern(string pattern, IObvariaElement el)
        {
            List<Variable> requestVariables = new List<Variable>();
            if (string.IsNullOrEmpty(pattern))
            {
                return requestVariables;
            }

            var ao = el.ObvariaSNMPData.Where(x => x.Description == pattern).FirstOrDefault();
            if (ao != null)
            {
                if (ao.Value != null)
                {
                    requestVariables.Add(new Variable(new ObjectIdentifier(el.OID + ao.Value)));
                }
            }
            return requestVariables;
        }

        /// <summary>
        /// The list version of GetVariableDeviceStateByPattern. Patterns with no descriptor or a
        /// null Value are skipped, so the result can be shorter than the input.
        /// </summary>
        public List<Variable> GetVariableDeviceStateByPatternList(List<string> patternList, IObvariaElement el)
        {
            List<Variable> testVariables = new List<Variable>();
            if (patternList == null)
            {
                return testVariables;
            }

            if (patternList.Count() == 0)
            {
                return testVariables;
            }
            foreach (var pattern in patternList)
            {
                var ao = el.ObvariaSNMPData.Where(x => x.Description == pattern).FirstOrDefault();
                if (ao != null)
                {
                    if (ao.Value != null)
                    {
                        testVariables.Add(new Variable(new ObjectIdentifier(el.OID + ao.Value)));
                    }
                }
            }
            return testVariables;
        }

        /// <summary>
        /// Reads FLUnn_state once, without retries. With no session it returns an error response
        /// carrying the configuration message. list is replaced only on success.
        /// </summary>
        public SNMPResponse AskForConnect(ref IList<Variable> list)
        {
            SNMPResponse response = new SNMPResponse();
            if (Communication != null)
            {
                response = Communication.Get(GetVariableDeviceStateByPattern(string.Format("FLU{0}_state", CentralUnitId.ToString("D2")), this));
                if (!response.HasError)
                {
                    list = response.Data;
                }
            }
            else
            {
                response.HasError = true;
                response.ErrorException = new Exception(Translation.dictionary.Instance["Please check device configuration or cable connection"]);
            }

            return response;
        }

        /// <summary>
        /// Sends 1 to the agent input that has event AreaEventNumber and area idx. It then reads
        /// the area back and sets its armed state and its detectors' states from the answer. The
        /// armed log is written only when the read-back says armed. A missing agent, a missing
        /// input and exceptions are logged on the area when it is found, otherwise on the unit.
        /// </summary>
        public void ArmPartition(int idx)
        {
            try
            {
                if (SNMPDevices == null)
                {
                    var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, msg, DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + msg);
                    return;
                }

                if (currentAgent == null)
                {
                    var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, msg, DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + msg);
                    return;
                }

                var inputPartitionArm = currentAgent.Inputs.Where(x => x.EventNumber == AreaEventNumber && x.AreaNumber == idx).FirstOrDefault();
                if (inputPartitionArm != null)
                {
                    IList<Variable> responseVariables = new List<Variable>();
                    SendSetMessage(inputPartitionArm.OID, true, ref responseVariables);

                    ObvariaArea area = GetAreaByNb((uint)idx);

                    DeviceLog log = null;
                    if (area != null)
                    {
                        var areaState = area.AskForAreaState();
                        if (areaState != null)
                        {
                            // The state comes from the device answer, so an arm the device did not
                            // take leaves the area unarmed.
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.armed, areaState.Armed);
                            foreach (var detectorId in area.AllAreaDetectors)
                            {
                                var detector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(detectorId);
                                if (detector != null)
                                {
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.armed, areaState.Armed);
                                }
                            }
                            if (areaState.Armed)
                            {
                                log = new DeviceLog(LogType.ObvariaAreaArmed, area, area.Name, Translation.dictionary.Instance["armed"], DateTime.Now, true);
                            }
                        }
                        if (log != null)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                        }
                    }
                }
                else
                {
                    AppObject error = GetAreaByNb((uint)idx);
                    string errorString = error != null ? error.Name : Name;
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, error != null ? error : this, errorString, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + AgentId.ToString() + " arm error " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                AppObject error = GetAreaByNb((uint)idx);
                string errorString = error != null ? error.Name : Name;
                var log = new DeviceLog(LogType.ObvariaPartitionFailedToArm, error != null ? error : this, errorString, Translation.dictionary.Instance["PartitionFailedToArm"] + " " + ObvariaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error in arming partition with number " + idx.ToString() + " " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// Counterpart of ArmPartition that sends 0. The unarmed log is written whenever the
        /// read-back succeeds, whatever armed flag the device reports. The area and detector states
        /// still come from that read-back.
        /// </summary>
        public void DisarmPartition(int idx)
        {
            try
            {
                if (SNMPDevices == null)
                {
                    var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, msg, DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + msg);
                    return;
                }

                if (currentAgent == null)
                {
                    var msg = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, this, Name, msg, DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + msg);
                    return;
                }

                var inputPartitionArm = currentAgent.Inputs.Where(x => x.EventNumber == AreaEventNumber && x.AreaNumber == idx).FirstOrDefault();
                if (inputPartitionArm != null)
                {
                    IList<Variable> responseVariables = new List<Variable>();
                    SendSetMessage(inputPartitionArm.OID, false, ref responseVariables);
                    ObvariaArea area = GetAreaByNb((uint)idx);
                    DeviceLog log = null;
                    if (area != null)
                    {
                        var areaState = area.AskForAreaState();
                        if (areaState != null)
                        {

                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.armed, areaState.Armed);
                            foreach (var detectorId in area.AllAreaDetectors)
                            {
                                var detector = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(detectorId);
                                if (detector != null)
                                {
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(detector, State.armed, areaState.Armed);
                                }
                            }
                            log = new DeviceLog(LogType.ObvariaAreaUnarmed, area, area.Name, Translation.dictionary.Instance["uarmed"], DateTime.Now, true);
                        }
                        if (log != null)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                        }
                    }
                }
                else
                {
                    AppObject error = GetAreaByNb((uint)idx);
                    string errorString = error != null ? error.Name : Name;
                    var log = new DeviceLog(LogType.ObvariaCommandFailed, error != null ? error : this, errorString, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria SNMP Agent" + AgentId.ToString() + " disarm error " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                AppObject error = GetAreaByNb((uint)idx);
                string errorString = error != null ? error.Name : Name;
                var log = new DeviceLog(LogType.ObvariaPartitionFailedToDisarm, error != null ? error : this, errorString, Translation.dictionary.Instance["PartitionFailedToDisarm"] + " " + ObvariaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error in disarming partition with number " + idx.ToString() + " " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

    }
}
