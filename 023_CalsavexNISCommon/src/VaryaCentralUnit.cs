/*
 * Models one SNMP-managed central unit and keeps the states of its descendant objects in step with
 * that device. ForceConnect picks the configured agent, opens an SNMP client and probes the unit's
 * state OID. If the probe succeeds, a BackgroundWorker loops while the unit is connected: it reads
 * the unit's own state OIDs, then every child element's, and passes each response to a
 * RaiseStateChanged method that turns decoded bit states into Kernel state changes and logs.
 * Incoming traps go through TrapListener_MessageReceived to AddEvent, which dispatches on the
 * matched agent output's event number and then refreshes the linked inputs, outputs and relays.
 * The shared state is Communication, which is null while disconnected, currentAgent, which
 * ForceConnect sets, and the child tree, which is re-read from AppObjects on each access.
 */
namespace Calsavex.NIS.Common {

    using IntegrationsCommunication.SNMP;
    using IntegrationsCommunication.SNMP.Varya;
    using Lextm.SharpSnmpLib;
    using Lextm.SharpSnmpLib.Messaging;
    using Logs.Enum;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using Utilities;
    using Utilities.Enums;
    using Obvaria.Configuration;
    using Obvaria.Events;
    using Obvaria.Interfaces;
    using Obvaria.States;
    using Obvaria.Interfaces;

    /// <summary>
    /// Only configuration is meant to persist: runtime objects such as the SNMP client, the current
    /// agent and the poll worker are NonSerialized, and the computed child collections carry
    /// XmlIgnore.
    /// </summary>
    [Serializable]
    public class VaryaCentralUnit : SystemIP, IObvariaElement, Varya.Interfaces.IVaryaElement, INotifyStateAndElement, IObvariaDevice, ISNMPTrapReceivingDevice, IObvariaNetworkDevice, IAlarmSystem {

        /// <summary>
        /// Written as two digits into every OID description this class looks up. For example, id 3
        /// gives "FLU03_state" and "FLU03_general_state", and VaryaSNMPData entries must carry
        /// exactly these descriptions to be found.
        /// </summary>
        public int CentralUnitId { get; set; }

        /// <summary>
        /// The name/ip/port constructor replaces an empty value with "0"; the JSON constructor
        /// copies the value as received.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Filled only from the JSON central description; no shown method reads it back.
        /// </summary>
        public string CentralUnitAccessCode { get; set; }

        public int TrapPort { get; set; }

        /// <summary>
        /// Port used for SNMP Get and Set requests; ForceConnect passes it to the client instead of
        /// the inherited Port.
        /// </summary>
        public int AgentPort { get; set; }

        /// <summary>
        /// The external address and port come from the JSON description and are kept beside the
        /// inherited IP and Port, which the base constructor receives.
        /// </summary>
        public string CentralUnitExternIp { get; set; }

        public int CentralUnitExternPort { get; set; }

        /// <summary>
        /// Copied from the JSON FluBypass value.
        /// </summary>
        public int CentralUnitbypass { get; set; }

        /// <summary>
        /// Holds the community string in its encrypted text form, which is the form that gets
        /// serialized; DecryptedCommunity converts in both directions.
        /// </summary>
        public string Community { get; set; }

        /// <summary>
        /// XmlIgnore keeps the plain community text out of serialized configuration, so only
        /// Community is persisted.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string DecryptedCommunity {
            // A null or empty value clears Community. If encryption throws, Community becomes
            // empty rather than keeping the previous value, so a failed assignment also wipes the
            // stored community.
            set {
                if (string.IsNullOrEmpty(value))
                    Community = string.Empty;
                else {
                    try {
                        Community = Seldelor.Utilities.SimpleEncryptor.EncryptToString(value);
                    }
                    catch {
                        Community = string.Empty;
                    }
                }
            }
            // Returns empty when nothing is stored or when decryption throws. ForceConnect hands
            // this value to the SNMP client, so a decryption failure shows up as requests sent
            // with an empty community.
            get {
                if (string.IsNullOrEmpty(Community))
                    return string.Empty;
                try {
                    return Seldelor.Utilities.SimpleEncryptor.DecryptFromString(Community);
                }
                catch {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// GetSnmpVersion parses this text by VersionCode member name, for example "V2", when a
        /// connection is made.
        /// </summary>
        public string SNMPVersion { get; set; }

        /// <summary>
        /// Also exposed as ObvariaDeviceId through the explicit interface members below; both names
        /// read and write this one value.
        /// </summary>
        public long VaryaDeviceId { get; set; }

        // IObvariaElement under its Obvaria names, for the callers that reach this element through it.
        long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
        Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
        /// <summary>
        /// Through the interface this yields only the general-state entry, the same list
        /// AskForGeneralCentralState polls.
        /// </summary>
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }

        /// <summary>
        /// ForceConnect searches SNMPDevices for the entry whose DeviceId equals this value. If
        /// there is no match, connecting fails with an exception after a ConnectionFailed log.
        /// </summary>
        public int AgentId { get; set; }

        /// <summary>
        /// Passed to the VaryaSNMPCommnication constructor on every connect; changing it takes
        /// effect only at the next ForceConnect.
        /// </summary>
        public int SNMPTimeout { get; set; }

        /// <summary>
        /// Given straight to Thread.Sleep, so it is in milliseconds. It spaces retries, consecutive
        /// OID reads and the per-area steps of arm all and disarm all, so a large value slows each
        /// poll cycle in proportion.
        /// </summary>
        public int AskStateTimeout { get; set; }

        /// <summary>
        /// Null before the first connect and again after Disconnect. With it null, SendMessage
        /// sends nothing, SendSetMessage throws and AskForConnect reports an error.
        /// </summary>
        [System.NonSerialized]
        private IntegrationsCommunication.SNMP.Varya.VaryaSNMPCommnication Communication;

        [System.NonSerialized]
        private System.Net.Sockets.TcpClient TCPCommunication;

        /// <summary>
        /// Set by ForceConnect from SNMPDevices. Its Inputs supply the OIDs that arm and disarm
        /// use, and its Outputs map trap OIDs to event numbers, so traps and arming fail while it
        /// is null.
        /// </summary>
        [System.NonSerialized]
        private VaryaIODevice currentAgent;

        /// <summary>
        /// True only inside Disconnect; ForceConnect returns false while it is set, so no reconnect
        /// starts while children are being marked disconnected.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private bool isDiconnecting;

        /// <summary>
        /// Replaced by a new instance on every successful connect. DoWork reads this field, so the
        /// loop and its cancellation checks always use the latest instance.
        /// </summary>
        [System.NonSerialized]
        private BackgroundWorker BackgroundWorkerState = new BackgroundWorker();

        private readonly object balanceLock = new object();

        /// <summary>
        /// Leaves SNMPDevices and VaryaSNMPData null until they are assigned. ForceConnect returns
        /// false while SNMPDevices is null, and the OID lookups iterate VaryaSNMPData, so both must
        /// be set before use.
        /// </summary>
        public VaryaCentralUnit() : base() { }

        /// <summary>
        /// Makes sure the two lists exist after the base constructor runs, so lookups on a freshly
        /// created unit iterate empty lists instead of null.
        /// </summary>
        public VaryaCentralUnit(string name, string ip, int port) : base(name, ip, port) {
            if (string.IsNullOrEmpty(SerialNumber))
                SerialNumber = "0";

            if (SNMPDevices == null)
                SNMPDevices = new List<VaryaIODevice>();

            if (VaryaSNMPData == null)
                VaryaSNMPData = new List<ObvariaOID>();
        }

        /// <summary>
        /// Builds a unit from a JSON central description. The base class gets the address and port
        /// as text, and then each Flu field is copied to the matching property. SerialNumber is
        /// taken as given and is not defaulted to "0".
        /// </summary>
        public VaryaCentralUnit(string name, VaryaJSONCentral jsonFlu) : base(name, jsonFlu.FluIP.ToString(), jsonFlu.FluPort) {
            if (SNMPDevices == null)
                SNMPDevices = new List<VaryaIODevice>();

            if (VaryaSNMPData == null)
                VaryaSNMPData = new List<ObvariaOID>();

            CentralUnitId = jsonFlu.FluId;
            SerialNumber = jsonFlu.FluSerialNumber;
            CentralUnitAccessCode = jsonFlu.FluAccessCode;
            IP = jsonFlu.FluIP.ToString();
            Port = jsonFlu.FluPort;
            CentralUnitExternIp = jsonFlu.FluExternIP.ToString();
            CentralUnitExternPort = jsonFlu.FluExternPort;
            CentralUnitbypass = jsonFlu.FluBypass;
        }

        /// <summary>
        /// Ties this unit type to the Varya licence option.
        /// </summary>
        public override LicenseOption getLicenseOption() {
            return LicenseOption.Varya;
        }

        /// <summary>
        /// Changes state s on ao, and logs the change, only when the requested value differs from
        /// this unit's own HasActive(s); every call in this class passes the unit itself as ao. A
        /// log is written only if Kernel reports the state actually changed. When the value already
        /// matches, SetState is still called, but nothing is logged.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText) {
            if (HasActive(s) != val) {
                if (Kernel.Instance.SetState(ao, s, val)) {
                    AddLog(ao, val, begin, beginText, end, endText);
                    // Raising alarm also raises alarmProgram on the unit. Clearing alarm leaves
                    // alarmProgram untouched here.
                    if (s == State.alarm && val)
                        Kernel.Instance.SetState(this, State.alarmProgram, val);
                }
            }
            else
                Kernel.Instance.SetState(ao, s, val);
        }

        /// <summary>
        /// val chooses between the begin and end type and text. A begin of type Alarm builds an
        /// Alarm log; every other begin, and every end, builds a DeviceLog. One of the branches
        /// always assigns log, so a log is always added.
        /// </summary>
        private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText) {
            DeviceLog log;
            if (val) {
                if (begin == LogType.Alarm)
                    log = new Alarm(begin, ao, ao.Name, beginText, DateTime.Now);
                else
                    log = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now, true);
            }
            else
                log = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now, true);

            if (log != null)
                Kernel.Instance.AddLog(log);
        }

        /// <summary>
        /// Filters VaryaSNMPData by exact description. For id 7 it keeps only entries named
        /// "FLU07_general_state". An empty result makes AskForGeneralCentralState return false, and
        /// AskForStates then disconnects the unit.
        /// </summary>
        public List<ObvariaOID> VaryaOIDStates() {
            var result = new List<ObvariaOID>();
            foreach (var oid in VaryaSNMPData) {
                if (oid.Description == string.Format("FLU{0}_general_state", CentralUnitId.ToString("D2")))
                    result.Add(oid);
            }
            return result;
        }

        /// <summary>
        /// Decodes responses for the unit's two state OIDs and ignores any other description. Any
        /// exception, a null response included, ends in the catch block, which marks the unit
        /// disconnected and logs desc, holding the name plus OID description once a branch matched.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e) {
            string desc = Name;
            try {
                // A missing response counts as a failure and goes through the catch block, so the
                // unit is marked disconnected.
                if (e.Response == null)
                    throw new Exception(Translation.dictionary.Instance["NoData"]);

                // FLU state branch. An incomplete event returns before anything is changed, so a
                // partial read never clears states.
                if (e.Request.Description == string.Format("FLU{0}_state", CentralUnitId.ToString("D2"))) {
                    desc = Name + e.Request.Description;
                    if (!e.IsComplete)
                        return;

                    // A complete reply counts as proof of contact, so connected is set before the
                    // payload is checked.
                    Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                    var v = e.Response.FirstOrDefault();
                    if (v != null) {
                        if (v.Data == null)
                            throw new Exception(Translation.dictionary.Instance["NoData"]);

                        // Only Integer32 and Null are accepted; for any other type the message
                        // names the received type.
                        if (v.Data is Integer32 == false && !(v.Data is Null)) {
                            var dataType = Translation.dictionary.Instance["UnknownDataType"];
                            Type ms = v.Data.GetType();
                            if (ms != null)
                                dataType = ms.Name;

                            throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " +
                                        Translation.dictionary.Instance["Expected data type"] + ": Integer32 " +
                                        Translation.dictionary.Instance["Received data type"] + ": " + dataType);
                        }

                        // An SNMP Null counts as 0.
                        var flu = new ObvariaFLUState(v.Data is Null ? 0 : ((Integer32)v.Data).ToInt32());

                        // With expanders present, the FLEsNotOk bit drives fleError on the unit
                        // through SetElemState, and on each expander with Damage or EndOfDamage
                        // log types.
                        if (HasExpanders()) {
                            SetElemState(this, State.fleError, flu.FLEsNotOk, LogType.FLEError, Translation.dictionary.Instance["FLEError"],
                                         LogType.FLEErrorRestored, Translation.dictionary.Instance["FLEErrorRestored"]);
                            foreach (var exp in Expanders) {
                                SetExpanderState(exp, State.fleError, Tools.BoolToInt(flu.FLEsNotOk), flu.FLEsNotOk ? LogType.Damage : LogType.EndOfDamage);
                            }
                        }

                        // With FLMs present, the FLMsNotOk bit drives flmError on the unit, on
                        // each FLM and on each detector under it.
                        if (HasFLMs()) {
                            SetElemState(this, State.flmError, flu.FLMsNotOk, LogType.FLMError, Translation.dictionary.Instance["FLMError"],
                                         LogType.FLMErrorRestored, Translation.dictionary.Instance["FLMErrorRestored"]);
                            foreach (var m in MonitoringUnits) {
                                SetMonitoringUnitState(m, State.flmError, Tools.BoolToInt(flu.FLMsNotOk), flu.FLMsNotOk ? LogType.Damage : LogType.EndOfDamage);
                                SetMonitoringUnitDetectorsState(m, State.flmError, Tools.BoolToInt(flu.FLMsNotOk), flu.FLMsNotOk ? LogType.Damage : LogType.EndOfDamage, true);
                            }
                        }

                        // Tamper is active when either of the two tamper bits is set, and clears
                        // only when both are clear.
                        SetElemState(this, State.tamper, flu.IrTamper || flu.AccTamper, LogType.Tamper, Translation.dictionary.Instance["Sabotage"],
                                     LogType.EndOfTamper, Translation.dictionary.Instance["End of sabotage"]);
                        SetElemState(this, State.overvoltage, flu.Overvoltage, LogType.Overvoltage, Translation.dictionary.Instance["Overvoltage"],
                                     LogType.EndOfOvervoltage, Translation.dictionary.Instance["End of overvoltage"]);
                        SetElemState(this, State.undervoltage, flu.Undervoltage, LogType.Undervoltage, Translation.dictionary.Instance["Undervoltage"],
                                     LogType.EndOfUndervoltage, Translation.dictionary.Instance["End of Undervoltage"]);
                        // While wrongSerialNumber is active, AskForStates returns before polling
                        // anything, so this bit gates the whole child poll.
                        SetElemState(this, State.wrongSerialNumber, flu.SNNotOk, LogType.WrongSerialNumber, Translation.dictionary.Instance["WrongSerialNumber"],
                                     LogType.WrongSerialNumberRestored, Translation.dictionary.Instance["WrongSerialNumberRestored"]);
                    }
                }

                // General-state branch. It decodes with ObvariaFLUGeneralState and, unlike the
                // branch above, changes nothing on children.
                if (e.Request.Description == string.Format("FLU{0}_general_state", CentralUnitId.ToString("D2"))) {
                    desc = Name + e.Request.Description;
                    if (e.IsComplete) {
                        Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                        var v = e.Response.FirstOrDefault();
                        if (v != null) {
                            if (v.Data == null)
                                throw new Exception(Translation.dictionary.Instance["NoData"]);

                            if (v.Data is Integer32 == false && !(v.Data is Null)) {
                                var dataType = Translation.dictionary.Instance["UnknownDataType"];
                                Type ms = v.Data.GetType();
                                if (ms != null)
                                    dataType = ms.Name;

                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " +
                                            Translation.dictionary.Instance["Expected data type"] + ": Integer32 " +
                                            Translation.dictionary.Instance["Received data type"] + ": " + dataType);
                            }

                            var general = new ObvariaFLUGeneralState(v.Data is Null ? 0 : ((Integer32)v.Data).ToInt32());

                            // Raising goes through SetElemState, which also raises alarmProgram.
                            // Clearing logs EndOfAlarm only when alarm was active and Kernel
                            // reports a change, and then clears alarm once more without any
                            // condition.
                            if (general.Alarm)
                                SetElemState(this, State.alarm, general.Alarm, LogType.Alarm, Translation.dictionary.Instance["Alarm"],
                                             LogType.EndOfAlarm, Translation.dictionary.Instance["End of alarm"]);
                            else {
                                SetElemState(this, State.alarm, false, LogType.Alarm, Translation.dictionary.Instance["Alarm"],
                                             LogType.EndOfAlarm, Translation.dictionary.Instance["End of alarm"]);
                                Kernel.Instance.SetState(this, State.alarm, Tools.BoolToInt(false));
                            }

                            // Damage and sabotage follow the Failure and Sabotage bits, each with
                            // its start and end log pair.
                            SetElemState(this, State.damage, general.Failure, LogType.Damage, Translation.dictionary.Instance["Damage"],
                                         LogType.EndOfDamage, Translation.dictionary.Instance["End of damage"]);
                            SetElemState(this, State.sabotage, general.Sabotage, LogType.Sabotage, Translation.dictionary.Instance["Sabotage"],
                                         LogType.EndOfSabotage, Translation.dictionary.Instance["End of sabotage"]);
                            // The value is the inverse of the Desynch bit: Desynch set means
                            // synchronized false, which logs unsynchronized as the end text.
                            SetElemState(this, State.synchronized, !general.Desynch, LogType.synchronized, Translation.dictionary.Instance["synchronized"],
                                         LogType.unsynchronized, Translation.dictionary.Instance["unsynchronized"]);
                        }
                    }
                }
            }
            catch (Exception ex) {
                // A decoding or data error marks the unit as failed through SetConnectedState, but
                // does not call Disconnect.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + desc + " ", ex);
            }
        }

        /// <summary>
        /// Like each typed child collection below, this filters a freshly computed
        /// AllCentralChildren and returns a new list, so each access walks the whole child tree
        /// again.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<VaryaMonitoringUnit> MonitoringUnits {
            get {
                return AllCentralChildren.OfType<VaryaMonitoringUnit>().ToList();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<VaryaExpander> Expanders {
            get {
                return AllCentralChildren.OfType<VaryaExpander>().ToList();
            }
        }

        /// <summary>
        /// Areas, Sectors, Inputs, Outputs and Relays return ids, not objects. Callers resolve each
        /// id through AppObjects.Instance.GetAppObjectById and skip ids that resolve to null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<long> Areas {
            get {
                return AllCentralChildren.OfType<VaryaArea>().Select(x => x.Id).ToList();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<long> Sectors {
            get {
                return AllCentralChildren.OfType<VaryaSector>().Select(x => x.Id).ToList();
            }
        }

        /// <summary>
        /// AllInputs, AllOutputs and AllRelays hold VaryaInput, VaryaOutput and VaryaRelay objects
        /// from anywhere in the tree. Inputs, Outputs and Relays below hold ids of the
        /// VaryaCentralUnit* types.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<VaryaInput> AllInputs {
            get {
                return AllCentralChildren.OfType<VaryaInput>().ToList();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<VaryaOutput> AllOutputs {
            get {
                return AllCentralChildren.OfType<VaryaOutput>().ToList();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<VaryaRelay> AllRelays {
            get {
                return AllCentralChildren.OfType<VaryaRelay>().ToList();
            }
        }

        /// <summary>
        /// SetCentralUnitIOState uses these id lists to reach the unit's own inputs, outputs and
        /// relays.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<long> Inputs {
            get {
                return AllCentralChildren.OfType<VaryaCentralUnitInput>().Select(x => x.Id).ToList();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<long> Outputs {
            get {
                return AllCentralChildren.OfType<VaryaCentralUnitOutput>().Select(x => x.Id).ToList();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<long> Relays {
            get {
                return AllCentralChildren.OfType<VaryaCentralUnitRelay>().Select(x => x.Id).ToList();
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<VaryaDetector> AllDetectors {
            get {
                return AllCentralChildren.OfType<VaryaDetector>().ToList();
            }
        }

        /// <summary>
        /// Builds the full child list only to test for one item; RaiseStateChanged and the damage
        /// handlers use these checks before touching expanders or FLMs.
        /// </summary>
        public bool HasExpanders() {
            return AllCentralChildren.OfType<VaryaExpander>().ToList().Count > 0;
        }

        public bool HasFLMs() {
            return AllCentralChildren.OfType<VaryaMonitoringUnit>().ToList().Count > 0;
        }

        /// <summary>
        /// Recomputed from AppObjects on every read, so children added or removed elsewhere show up
        /// at the next access.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<AppObject> AllCentralChildren {
            get {
                return GetAllVaryaCentralUnitChildren(Id);
            }
        }

        /// <summary>
        /// Depth-first pre-order: each child is followed by its whole subtree. A unit with children
        /// A, which holds detector D, and E gives [A, D, E]. The parent links must form a tree for
        /// the recursion to end.
        /// </summary>
        private List<AppObject> GetAllVaryaCentralUnitChildren(long parentId) {
            var result = new List<AppObject>();

            var children = AppObjects.Instance.GetAppObjectsForParentId(parentId);
            foreach (var child in children) {
                result.Add(child);
                result.AddRange(GetAllVaryaCentralUnitChildren(child.Id));
            }
            return result;
        }

        /// <summary>
        /// Enum.TryParse parses by member name and on failure writes the enum's default value,
        /// which is V1, so an empty or unknown text gives V1.
        /// </summary>
        private VersionCode GetSnmpVersion() {
            var result = VersionCode.V1;
            Enum.TryParse(SNMPVersion, out result);
            return result;
        }

        /// <summary>
        /// Returns false without trying while disconnecting, when already connected, or when
        /// SNMPDevices is null. A missing agent is logged and thrown. Any exception disconnects, is
        /// logged and is rethrown. Success starts the poll worker and returns true.
        /// </summary>
        protected override bool ForceConnect() {
            try {
                if (isDiconnecting)
                    return false;
                if (IsConnected)
                    return false;

                #region checager
                if (SNMPDevices == null)
                    return false;


                // First agent whose DeviceId equals AgentId; duplicates after the first are
                // ignored.
                currentAgent = SNMPDevices.Where(x => x.DeviceId == AgentId).FirstOrDefault();

                if (currentAgent == null) {
                    var error = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    AddLogAndSetDeviceState(LogType.ConnectionFailed, error);
                    throw new Exception(error);
                }
                #endregion

                // A new client is created for every connect, and the community is decrypted at
                // this point, so property changes apply at the next connect.
                Communication = new VaryaSNMPCommnication(IP, AgentPort, SNMPTimeout, DecryptedCommunity);
                Communication.SNMPVersion = GetSnmpVersion();

                #region SNMP connection
                IList<Variable> list = new List<Variable>();
                // The probe is a Get on the unit's "FLU{id}_state" OID. The connection counts as
                // made only if that Get returns no error.
                var response = AskForConnect(ref list);
                if (response.HasError == false) {
                    BackgroundWorkerState = new BackgroundWorker();
                    AddLogAndSetDeviceState(LogType.ConnectionOk, null);
                    if (BackgroundWorkerState.IsBusy)
                        BackgroundWorkerState.CancelAsync();
                    // The handlers are attached to the new instance only.
                    // WorkerSupportsCancellation lets Disconnect cancel it and StopAskingStates
                    // detect the cancellation.
                    BackgroundWorkerState.DoWork += new DoWorkEventHandler(BackgroundWorkerState_DoWork);
                    BackgroundWorkerState.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerState_RunWorkerCompleted);
                    BackgroundWorkerState.WorkerReportsProgress = false;
                    BackgroundWorkerState.WorkerSupportsCancellation = true;
                    BackgroundWorkerState.RunWorkerAsync();

                    return true;
                }
                else {
                    // A failed probe does not throw. The full exception text, if any, goes to the
                    // file log and to the ConnectionFailed device log, and the caller gets false.
                    var errorException = string.Empty;
                    if (response.ErrorException != null) {
                        errorException = VaryaHelper.GetFullExceptionMessage(response.ErrorException);
                        LogsTools.AddLog("Varya ForceConnectError error: " + response.ErrorException.Message + errorException,
                                          Utilities.Enums.LogSectionType.Varya, LogsType.Error);
                    }

                    var error = Translation.dictionary.Instance["Please check device configuration or cable connection"] + " " + errorException;
                    AddLogAndSetDeviceState(LogType.ConnectionFailed, error);
                    return false;
                }
                #endregion
            }
            catch (Exception e) {
                // Disconnect runs before the log and the rethrow, so the children are marked
                // disconnected even though the caller sees the exception.
                Disconnect();
                var errorException = VaryaHelper.GetFullExceptionMessage(e);
                LogsTools.AddErrorToFileWithInnerExceptions("Varya ForceConnectError error: " + errorException, e);
                throw e;
            }
        }

        /// <summary>
        /// Performs one SNMP Get. Errors are logged and returned, not thrown, so callers test
        /// HasError. A successful reply without data throws. With no client, a newly constructed
        /// response comes back and nothing is sent.
        /// </summary>
        public SNMPResponse SendMessage(List<Variable> requestVariables, string des) {
            var response = new SNMPResponse();
            if (Communication != null) {
                response = Communication.Get(requestVariables);
                if (response.HasError) {
                    var errorException = VaryaHelper.GetFullExceptionMessage(response.ErrorException);
                    LogsTools.AddLog("Varya SendMessage error: " + des + " " + errorException,
                                      Utilities.Enums.LogSectionType.Varya, LogsType.Error);
                    return response;
                }

                if (response.Data == null)
                    throw new Exception(Translation.dictionary.Instance["NoData"]);
            }
            return response;
        }

        /// <summary>
        /// Reads each general-state OID, retrying up to VaryaHelper.MaxAttempts times. With a limit
        /// of 3, two network errors then a success give two sleeps, one state event and one more
        /// sleep. A third network error throws. A non-network error sleeps once and returns false
        /// at once. The result reflects the last OID read.
        /// </summary>
        private bool AskForGeneralCentralState(ref string desc, BackgroundWorker bw = null, System.ComponentModel.DoWorkEventArgs e = null) {
            var result = false;
            var listOfElements = VaryaOIDStates();

            foreach (var el in listOfElements) {
                if (StopAskingStates(bw, e))
                    return false;

                desc = this.Name + " " + el.Description;
                var attemp = 0;
                // Setting attemp to the maximum after a success is what ends this loop; only the
                // error path counts real attempts.
                while (attemp < VaryaHelper.MaxAttempts) {
                    SNMPResponse response = SendMessage(GetVariableDeviceStateByPattern(el.Description, this), desc);
                    if (response.HasError) {
                        attemp++;
                        // Network errors are the only ones retried. On the final attempt the
                        // original exception goes up to AskForStates, whose socket and timeout
                        // handlers disconnect.
                        if (response.IsAnyNetworkException()) {
                            result = false;
                            if (attemp == VaryaHelper.MaxAttempts)
                                throw response.ErrorException;
                            else {
                                System.Threading.Thread.Sleep(AskStateTimeout);
                                continue;
                            }
                        }
                        // Any other SNMP error stops the whole pass with false, and the remaining
                        // OIDs are not read.
                        result = false;
                        Thread.Sleep(AskStateTimeout);
                        return result;
                    }

                    result = true;
                    RaiseStateChanged(new ObvariaStateEvent(this, el, response.Data, result));
                    attemp = VaryaHelper.MaxAttempts;
                }

                // The pause after each successful OID spaces consecutive requests to the unit.
                if (result)
                    Thread.Sleep(AskStateTimeout);
            }

            return result;
        }

        /// <summary>
        /// Same retry rules as AskForGeneralCentralState for the single "FLU{id}_state" entry. When
        /// VaryaSNMPData has no such entry the result is false, and the poll loop then disconnects.
        /// </summary>
        private bool AskForCentralState(ref string desc, BackgroundWorker bw = null, System.ComponentModel.DoWorkEventArgs e = null) {
            var result = false;
            // The first entry with that description wins; later duplicates are never polled.
            var el = VaryaSNMPData.Where(x => x.Description == string.Format("FLU{0}_state", CentralUnitId.ToString("D2"))).FirstOrDefault();

            if (el != null) {
                if (StopAskingStates(bw, e))
                    return false;

                desc = this.Name + " " + el.Description;
                var attemp = 0;
                while (attemp < VaryaHelper.MaxAttempts) {
                    SNMPResponse response = SendMessage(GetVariableDeviceStateByPattern(el.Description, this), desc);
                    if (response.HasError) {
                        attemp++;
                        if (response.IsAnyNetworkException()) {
                            result = false;
                            if (attemp == VaryaHelper.MaxAttempts)
                                throw response.ErrorException;
                            else {
                                System.Threading.Thread.Sleep(AskStateTimeout);
                                continue;
                            }
                        }
                        else {
                            result = false;
                            System.Threading.Thread.Sleep(AskStateTimeout);
                            return result;
                        }
                    }

                    result = true;
                    RaiseStateChanged(new ObvariaStateEvent(this, el, response.Data, result));
                    attemp = VaryaHelper.MaxAttempts;
                }

                if (result)
                    Thread.Sleep(AskStateTimeout);
            }

            return result;
        }

        /// <summary>
        /// Polls one child through its interface. The OID entries come from the child's
        /// ObvariaOIDStates, the request OID is built from the child's OID, and the response goes
        /// to the child's own RaiseStateChanged. The retry rules are the same as for the unit's
        /// reads.
        /// </summary>
        private bool AskForVaryaElementState(IObvariaElement el, ref string desc, BackgroundWorker bw = null, System.ComponentModel.DoWorkEventArgs e = null) {
            var result = false;
            var listofElements = el.ObvariaOIDStates();

            foreach (var g in listofElements) {
                if (StopAskingStates(bw, e))
                    return false;

                desc = el.Name + " " + g.Description;
                var attemp = 0;
                while (attemp < VaryaHelper.MaxAttempts) {

                    SNMPResponse response = SendMessage(GetVariableDeviceStateByPattern(g.Description, el), desc);
                    if (response.HasError) {
                        attemp++;
                        if (response.IsAnyNetworkException()) {
                            result = false;
                            if (attemp == VaryaHelper.MaxAttempts)
                                throw response.ErrorException;
                            else {
                                System.Threading.Thread.Sleep(AskStateTimeout);
                                continue;
                            }
                        }
                        else {
                            result = false;
                            Thread.Sleep(AskStateTimeout);
                            return result;
                        }
                    }

                    result = true;
                    el.RaiseStateChanged(new ObvariaStateEvent(el, g, response.Data, result));
                    attemp = VaryaHelper.MaxAttempts;
                }

                if (result)
                    Thread.Sleep(AskStateTimeout);
            }

            return result;
        }

        /// <summary>
        /// Logs ConnectionOk or ConnectionFailed with no detail text; the base
        /// AddLogAndSetDeviceState call does the state change.
        /// </summary>
        public void SetConnectedState(bool val) {
            string log = null;
            if (val == true)
                AddLogAndSetDeviceState(LogType.ConnectionOk, log);
            else
                AddLogAndSetDeviceState(LogType.ConnectionFailed, log);
        }

        /// <summary>
        /// Stops only when both the worker and its event args are given and cancellation is
        /// pending. Setting e.Cancel marks the worker run as cancelled. Direct calls without a
        /// worker never stop early.
        /// </summary>
        private bool StopAskingStates(BackgroundWorker bw = null, System.ComponentModel.DoWorkEventArgs e = null) {
            var result = false;
            if (bw != null && e != null && bw.CancellationPending) {
                e.Cancel = true;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// While wrongSerialNumber is active nothing is polled. A failed general-state read
        /// disconnects the unit. Each child that implements IObvariaElement is then polled, and a
        /// child whose read fails is marked disconnected alone while the loop goes on.
        /// </summary>
        public void AskForStates(BackgroundWorker bw = null, System.ComponentModel.DoWorkEventArgs e = null) {
            var desc = "";
            try {
                // This check comes before any SNMP traffic, so a unit flagged with a wrong serial
                // number sends no state reads in this pass.
                if (HasActive(State.wrongSerialNumber))
                    return;
                // desc is passed by reference so the catch blocks can say which element was being
                // read when a failure happened.
                if (AskForGeneralCentralState(ref desc, bw, e) == false) {
                    Disconnect();
                    return;
                }
                // The tree is walked fresh on each pass, and cancellation is checked before each
                // child.
                foreach (AppObject eo in AllCentralChildren) {
                    if (StopAskingStates(bw, e))
                        return;
                    if (eo is IObvariaElement) {
                        // If the flag turned on during this pass, every child is set disconnected
                        // with DeviceConnectionLOST instead of being polled; this repeats for each
                        // remaining element.
                        if (HasActive(State.wrongSerialNumber))
                            SetAllCentralChildrenState(State.connected, 0, LogType.DeviceConnectionLOST);
                        else if (AskForVaryaElementState(eo as IObvariaElement, ref desc, bw, e) == false)
                            eo.SetConnectedState(false);
                    }
                }
            }
            catch (SocketException ex) {
                // Socket and SNMP timeout errors disconnect the unit, which ends the worker loop
                // once IsConnected is false.
                LogsTools.AddErrorToFileWithInnerExceptions("Varya: AskForStates error " + desc + " ", ex);
                Disconnect();
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex) {
                LogsTools.AddErrorToFileWithInnerExceptions("Varya: AskForStates error " + desc + " ", ex);
                Disconnect();
            }
            catch (Exception e1) {
                // Any other error is only logged, so polling goes on in the next loop pass.
                LogsTools.AddErrorToFileWithInnerExceptions("Varya: AskForStates error " + desc + " ", e1);
            }
        }

        private void BackgroundWorkerState_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
        }

        /// <summary>
        /// Runs while the unit is connected: the FLU state read first, then the full state pass. If
        /// AskForCentralState sees a cancellation it returns false, so a cancelled worker also goes
        /// through Disconnect before it exits.
        /// </summary>
        private void BackgroundWorkerState_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            if (BackgroundWorkerState.CancellationPending)
                return;

            while (IsConnected) {
                var desc = "";
                if (AskForCentralState(ref desc, BackgroundWorkerState, e) == false) {
                    Disconnect();
                    return;
                }
                // A cancellation seen inside AskForStates only returns from that pass. The next
                // AskForCentralState call then sees it and ends the loop.
                AskForStates(BackgroundWorkerState, e);
            }
        }

        /// <summary>
        /// Sets the disconnecting flag, requests cancellation, marks the unit and every descendant
        /// disconnected, and drops the client. CancelAsync only raises CancellationPending, so a
        /// worker in the middle of a request finishes that request first. Always returns true.
        /// </summary>
        public override bool Disconnect() {
            bool result = true;
            // The flag is cleared again at the end of this method, so a ForceConnect called during
            // the reset returns false and does not overlap it.
            isDiconnecting = true;
            if (BackgroundWorkerState != null && BackgroundWorkerState.IsBusy)
                BackgroundWorkerState.CancelAsync();
            SetConnectedState(false);
            // Every descendant is reset, not only IObvariaElement children, including areas,
            // sectors and I/O objects.
            foreach (AppObject eo in AllCentralChildren) {
                eo.SetConnectedState(false);
            }
            // Clearing the client makes any later SendMessage send nothing and any SendSetMessage
            // throw until the next connect.
            Communication = null;
            isDiconnecting = false;
            return result;
        }

        /// <summary>
        /// The seven description names this unit recognises; for id 12 the first is "FLU12_state"
        /// and the last "FLU12_general_state". Lookups in VaryaSNMPData match these names exactly.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<string> PossibleSNMPObjects {
            get {
                return new List<string> {
                    string.Format("FLU{0}_state", CentralUnitId.ToString("D2")),
                    string.Format("FLU{0}_fle_error", (CentralUnitId).ToString("D2")),
                    string.Format("FLU{0}_flm_error", (CentralUnitId).ToString("D2")),
                    string.Format("FLU{0}_flq_error", (CentralUnitId).ToString("D2")),
                    string.Format("FLU{0}_voltage", (CentralUnitId).ToString("D2")),
                    string.Format("FLU{0}_current", (CentralUnitId).ToString("D2")),
                    string.Format("FLU{0}_general_state", (CentralUnitId).ToString("D2")),
                };
            }
        }

        /// <summary>
        /// Each entry pairs a Description, which is looked up by name, with a Value that is
        /// appended to the element's OID text to form the request OID.
        /// </summary>
        public List<ObvariaOID> VaryaSNMPData { get; set; }

        /// <summary>
        /// Adds " FLU" to the configured name for display.
        /// </summary>
        public override string DisplayName { get { return Name + " FLU"; } }




        #region IAlarmSystem
        /// <summary>
        /// Handles only the three kinds that PossibleOrders offers; any other kind is ignored
        /// without a log.
        /// </summary>
        internal override void DoCommand(Order order) {
            switch (order.Kind) {
                case OrderKind.armAll:
                    ArmAllPartition();
                    break;
                case OrderKind.disarmAll:
                    DisarmAllPartition();
                    break;
                case OrderKind.voltage:
                    GetVoltage();
                    break;
            }
        }

        /// <summary>
        /// One SNMP Get of "FLU{id}_voltage" with no retries. The value is logged as a
        /// ReceivedVoltage entry. A missing OID entry gives a WARNING log, and every error becomes
        /// a WARNING log plus a file log instead of an exception.
        /// </summary>
        private void GetVoltage() {
            try {
                var el = VaryaSNMPData.Where(x => x.Description == string.Format("FLU{0}_voltage", CentralUnitId.ToString("D2"))).FirstOrDefault();
                if (el != null) {
                    string desc = Name + el.Description;
                    var response = SendMessage(GetVariableDeviceStateByPattern(el.Description, this), desc);
                    // Unlike SendMessage's callers in the poll path, an SNMP error here is thrown
                    // into this method's own catch.
                    if (response.HasError)
                        throw response.ErrorException;
                    if (response.Data != null && response.Data.Any()) {
                        var v = response.Data.FirstOrDefault();
                        if (v != null) {
                            if (v.Data == null)
                                throw new Exception(Translation.dictionary.Instance["NoData"]);

                            int value;
                            // Unlike the state reads, Null is rejected here; only Integer32 is
                            // accepted.
                            if (v.Data is Integer32 == false) {
                                var dataType = Translation.dictionary.Instance["UnknownDataType"];
                                Type ms = v.Data.GetType();
                                if (ms != null)
                                    dataType = ms.Name;

                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " +
                                            Translation.dictionary.Instance["Expected data type"] + ": Integer32 " +
                                            Translation.dictionary.Instance["Received data type"] + ": " + dataType);
                            }

                            value = ((Integer32)v.Data).ToInt32();

                            // The raw integer is printed unchanged with a mV suffix; for example,
                            // 12000 gives "Voltage: 12000 mV" with the label translated.
                            string detail = Translation.dictionary.Instance["Voltage"] + ": " + value.ToString() + " mV";
                            DeviceLog log = new DeviceLog(LogType.ReceivedVoltage, this, Name, detail, DateTime.Now, true);
                            Kernel.Instance.AddLog(log);
                        }
                    }
                }
                else {
                    // Written when VaryaSNMPData has no voltage entry for this unit id.
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("VaryaCntralUnit GetVoltage error " + Name + " " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception e) {
                // The short message goes to the device log, the full one with inner exceptions to
                // the file log.
                DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, Translation.dictionary.Instance["Error"] + " " + VaryaHelper.GetShortExceptionMessage(e), DateTime.Now, true);
                Kernel.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error on get voltage " + Name + " " + VaryaHelper.GetFullExceptionMessage(e) + " ", e);
            }
        }

        /// <summary>
        /// Disarms every area with one SNMP Set of 0 on the agent input that has event
        /// AreaEventNumber and area 0. The local armed state of each connected, armed area and of
        /// its detectors is then cleared without reading the device back.
        /// </summary>
        private void DisarmAllPartition() {
            try {
                if (SNMPDevices == null) {
                    string detail = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, detail, DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + detail);
                    return;
                }

                if (currentAgent == null) {
                    string detail = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, detail, DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + detail);
                    return;
                }


                // The input with area number 0 is the one that addresses all areas together;
                // ArmPartition and DisarmPartition use the area's own number instead.
                var el = currentAgent.Inputs.Where(x => x.EventNumber == AreaEventNumber && x.AreaNumber == 0).FirstOrDefault();
                if (el != null) {
                    IList<Variable> responseVariables = new List<Variable>();
                    // If the Set fails it throws before any local state changes, and the catch
                    // logs PartitionFailedToDisarm.
                    this.SendSetMessage(el.OID, false, ref responseVariables);
                    
                    foreach (var a in Areas) {
                        DeviceLog log = null;
                        var area = (VaryaArea)AppObjects.Instance.GetAppObjectById(a);
                        // Disconnected or already disarmed areas are skipped, so no Unarmed log is
                        // repeated for them.
                        if (area != null && area.IsConnected && area.HasActive(State.armed)) {
                            var r = Kernel.Instance.SetState(area, State.armed, false);
                            foreach (var
                            child in area.AllAreaDetectors) {
                                var d = AppObjects.Instance.GetAppObjectById(child);
                                if (d != null)
                                    Kernel.Instance.SetState(d, State.armed, false);
                            }
                            if (r)
                                log = new DeviceLog(LogType.Unarmed, area, area.Name, Translation.dictionary.Instance["unarmed"], DateTime.Now, true);

                            if (log != null)
                                Kernel.Instance.AddLog(log);

                            // The pause is taken once for each area that was processed, so
                            // disarming many areas takes a multiple of AskStateTimeout.
                            Thread.Sleep(AskStateTimeout);
                        }
                    }
                }
                else {
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + AgentId.ToString() + " disarm error " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception e) {
                DeviceLog log = new DeviceLog(LogType.PartitionFailedToDisarm, this, Name,
                                                Translation.dictionary.Instance["PartitionFailedToDisarm"] + " " + VaryaHelper.GetShortExceptionMessage(e), DateTime.Now, true);
                Kernel.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error in disarming partitions " + VaryaHelper.GetFullExceptionMessage(e) + " ", e);
            }
        }

        /// <summary>
        /// Sends one Integer32 varbind, 1 for true and 0 for false, to the given OID. An SNMP error
        /// is thrown, not returned. Without a client it throws with the check-configuration text.
        /// On success the reply varbinds are passed back through the ref parameter.
        /// </summary>
        public void SendSetMessage(string oid, bool val, ref IList<Variable> responseVariables) {
            var requestVariables = new List<Variable>();
            requestVariables.Add(new Variable(new ObjectIdentifier(oid), new Integer32(Tools.BoolToInt(val))));
            if (Communication != null) {
                var response = Communication.Set(requestVariables);
                if (response.HasError)
                    throw response.ErrorException;
                responseVariables = response.Data;
            }
            else
                throw new Exception(Translation.dictionary.Instance["Please check device configuration or cable connection"]);
        }

        /// <summary>
        /// Mirror of DisarmAllPartition: a Set of 1 on the all-areas input, then each connected
        /// area that is not yet armed, and its detectors, are marked armed locally and logged.
        /// </summary>
        private void ArmAllPartition() {
            try {
                if (SNMPDevices == null) {
                    string detail = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, detail, DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + detail);
                    return;
                }

                if (currentAgent == null) {
                    string detail = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, detail, DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + detail);
                    return;
                }

                // Same all-areas input as disarming; the value sent is the only difference.
                var el = currentAgent.Inputs.Where(x => x.EventNumber == AreaEventNumber && x.AreaNumber == 0).FirstOrDefault();
                if (el != null) {
                    IList<Variable> responseVariables = new List<Variable>();
                    this.SendSetMessage(el.OID, true, ref responseVariables);
                    foreach (var a in this.Areas) {
                        DeviceLog log = null;
                        var area = (VaryaArea)AppObjects.Instance.GetAppObjectById(a);
                        // Areas already armed are skipped, so running this twice logs nothing the
                        // second time.
                        if (area != null && area.IsConnected && !area.HasActive(State.armed)) {
                            var r = Kernel.Instance.SetState(area, State.armed, true);
                            foreach (var child in area.AllAreaDetectors) {
                                var d = AppObjects.Instance.GetAppObjectById(child);
                                if (d != null) {
                                    Kernel.Instance.SetState(d, State.armed, true);

                                }

                            }
                            if (r)
                                log = new DeviceLog(LogType.Armed, area, area.Name, Translation.dictionary.Instance["armed"], DateTime.Now, true);

                            if (log != null)
                                Kernel.Instance.AddLog(log);

                            // One pause for each area whose state was set.
                            Thread.Sleep(AskStateTimeout);
                        }
                    }
                }
                else {
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + AgentId.ToString() + " arm error " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception e) {
                DeviceLog log = new DeviceLog(LogType.PartitionFailedToArm, this, Name,
                                              Translation.dictionary.Instance["PartitionFailedToArm"] + " " + VaryaHelper.GetShortExceptionMessage(e), DateTime.Now, true);
                Kernel.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error in arming partitions " + VaryaHelper.GetFullExceptionMessage(e) + " ", e);
            }
        }

        /// <summary>
        /// The three orders DoCommand dispatches.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders {
            get {
                return new List<Order> {
new Order(OrderKind.armAll),
new Order(OrderKind.disarmAll),
new Order(OrderKind.voltage)
};
            }
        }

        /// <summary>
        /// The unit's own log types come before the base ones. AddDevEvent logs on the unit only
        /// when its type is in this list, so event types missing here never reach the unit's log.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes {
            get {
                List<Logs.Enum.LogType> result = new List<Logs.Enum.LogType>
                {

                    LogType.UNKNOWN, //0
                    LogType.Damage, //29
                    LogType.EndOfDamage,//30
                    LogType.Alarm,//26
                    LogType.EndOfAlarm,//28
                    LogType.Sabotage,//33
                    LogType.EndOfSabotage,//34 
                    LogType.FLEError,//161
                    LogType.FLEErrorRestored,//162
                    LogType.FLMError,//163
                    LogType.FLMErrorRestored,//164
                    LogType.WrongSerialNumber,//165
                    LogType.WrongSerialNumberRestored,//166
                    LogType.unsynchronized,//167
                    LogType.synchronized,//168
                    LogType.Overvoltage,//157
                    LogType.EndOfUndervoltage,//160
                    LogType.ReceivedVoltage,//156
                    LogType.EndOfOvervoltage,//159
                    LogType.Undervoltage,//158
                    LogType.APT_NEW_MESSAGE,//152
                    LogType.APT_UNHANDLED_DATA,//179
                    LogType.PartitionFailedToArm,//83
                    LogType.PartitionFailedToDisarm,//89
                    LogType.Tamper,//35
                    LogType.EndOfTamper,//36
                    LogType.WARNING,//150
                };

                // Base types are appended after the unit's own; no duplicates are removed.
                result.AddRange(base.PossibleLogTypes);

                return result;
            }
        }

        /// <summary>
        /// Base states come first. AddDevState's final step sets any trap state on the unit when it
        /// appears in this list.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates {
            get {
                List<State> result = new List<State>();
                result.AddRange(base.PossibleStates);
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
        #endregion

        #region IObvariaDevice
        public string OID { get; set; }

        public string DeviceType { get; set; }

        /// <summary>
        /// Mirrors the inherited IsLicenseExpired for the device interface.
        /// </summary>
        public bool IsDeviceLicenseExpired { get { return IsLicenseExpired; } }

        public ObvariaElementType VaryaElement { get; set; }
        #endregion

        /// <summary>
        /// The configured SNMP agents. ForceConnect picks one by AgentId, and the arm and disarm
        /// methods log a warning and return while this is null.
        /// </summary>
        public List<VaryaIODevice> SNMPDevices { get; set; }

        public void TrapExceptionRaised(object sender, ExceptionRaisedEventArgs e) {

        }

        public event EventHandler<ObvariaStateEvent> OnStateChanged;

        public event EventHandler OnEventChanged;

        #region Helpers for snmp traps
        
        /// <summary>
        /// The event number that marks arm/disarm inputs on the agent. It is combined with area
        /// number 0 for all areas, or with an area's own number for a single one.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private int AreaEventNumber = 1;

        /// <summary>
        /// First area child whose PartitionNb equals nb. Any exception during the search gives
        /// null, so callers treat lookup errors like "no such area".
        /// </summary>
        private VaryaArea GetAreaByNb(uint nb) {
            VaryaArea result = null;
            try {
                result = (VaryaArea)AllCentralChildren.Where(x => x is VaryaArea && ((VaryaArea)x).PartitionNb == (int)nb).FirstOrDefault();
            }
            catch (Exception) {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// First detector child whose DetectorNb equals nb. Callers pass 0 when the OID carries no
        /// detector, which matches a detector configured with number 0 if there is one.
        /// </summary>
        private VaryaDetector GetDetectorByNb(uint nb) {
            VaryaDetector result = null;
            try {
                result = (VaryaDetector)AllCentralChildren.Where(x => x is VaryaDetector && ((VaryaDetector)x).DetectorNb == (int)nb).FirstOrDefault();
            }
            catch (Exception) {
                result = null;
            }
            return result;
        }

        private List<long> GetDetectorIds(int areaNb) {
            var result = new List<long>();
            try {
                result = AllCentralChildren.Where(x => x is VaryaDetector && ((VaryaDetector)x).PartitionNb == areaNb).Select(x => x.Id).ToList();
            }
            catch (Exception) {
                result = new List<long>();
            }
            return result;
        }

        /// <summary>
        /// Reduces a trap to 1 or 0: the raw values 1 and 31 give 1, and anything else gives 0.
        /// Hash outputs read the raw value from the OID component at ValuePosition, or from the
        /// varbind when the position is -1. Other outputs always read the varbind as Integer32, so
        /// a varbind of another type throws.
        /// </summary>
        private int GetEventValue(VaryaIODeviceOutput oidIoDevice, ObjectIdentifier oid, Variable v) {
            int result = 0;
            uint val = 0;
            if (oidIoDevice is VaryaIODeviceHashOutput) {

                if (((VaryaIODeviceHashOutput)oidIoDevice).ValuePosition != -1)
                    val = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).ValuePosition]; // in oid
                else
                    val = (uint)((Integer32)v.Data).ToInt32(); // direct response

                // Example: a raw 2 gives 0, so it is treated as the end of the condition.
                if (val == 1 || val == 31)
                    result = 1;
                else
                    result = 0;
                Console.WriteLine("Event Id: " + oidIoDevice.EventNumber.ToString() + " IO_OID: " + oidIoDevice.OID.ToString() + " Data: " + result.ToString());
                return result;
            }

            // Non-hash path: the cast throws InvalidCastException for a non-Integer32 varbind, and
            // TrapListener_MessageReceived's general catch logs it.
            var v1 = ((Integer32)v.Data).ToInt32();
            if (v1 == 1 || v1 == 31)
                result = 1;
            else
                result = 0;
            Console.WriteLine("Event Id: " + oidIoDevice.EventNumber.ToString() + " IO_OID: " + oidIoDevice.OID.ToString() + " Data: " + result.ToString());
            return result;


        }

        /// <summary>
        /// Writes one log for an area, and only when the area exists and lists logType among its
        /// PossibleLogTypes. Alarm and VIOLATION create Alarm entries, other types DeviceLog
        /// entries. The text comes from VaryaHelper.GetEventDescription.
        /// </summary>
        private void AddAreaEvent(VaryaArea area, LogType logType, VaryaIODeviceOutput oidIoDevice, ObjectIdentifier oid, int eventValue) {
            string areaName = "";
            string detail = "";

            if (area != null) {
                areaName = area.Name;
                detail = Translation.dictionary.Instance["Area"] + " " + areaName + " - " + detail;

                // Filtering by the area's own types lets one trap fan out to objects that accept
                // different log types without giving them types they don't define.
                if (area.PossibleLogTypes.Contains(logType)) {
                    Log log;

                    // For UNKNOWN the raw OID is appended so an unmapped trap can still be
                    // identified.
                    if (logType == LogType.Alarm || logType == LogType.VIOLATION) {
                        log = new Alarm(logType, area != null ? area : null, areaName, VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, eventValue, oid.ToString())
                                        + (logType == LogType.UNKNOWN ? " (" + oid.ToString() + ")" : string.Empty),
                                        DateTime.Now);
                    }
                    else {
                        log = new DeviceLog(logType, area != null ? area : null, areaName, VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, eventValue, oid.ToString())
                                            + (logType == LogType.UNKNOWN ? " (" + oid.ToString() + ")" : string.Empty),
                                            DateTime.Now, true);
                    }
                    Kernel.Instance.AddLog(log);
                }
            }
        }

        /// <summary>
        /// Logs one trap on up to three objects: the detector and area named by the OID or
        /// configuration, and this unit. Each log is written only if that object lists the type.
        /// OPEN and CLOSE are not logged on detectors for which IsVaryaFLADetector is true.
        /// </summary>
        private void AddDevEvent(LogType logType, VaryaIODeviceOutput oidIoDevice, ObjectIdentifier oid, int val) {
            string areaName = "";
            string detail = "";

            uint detectorNb = 0;
            // The configured area number is the fallback; a nonzero OID component at AreaPosition
            // overrides it.
            uint areaNb = (uint)oidIoDevice.AreaNumber;
            if (oidIoDevice is VaryaIODeviceHashOutput) {
                // Example: with DetectorPosition 9 and AreaPosition 8, an OID whose components 8
                // and 9 are 2 and 5 addresses detector 5 in area 2. If component 8 is 0, the
                // configured AreaNumber is kept.
                if (((VaryaIODeviceHashOutput)oidIoDevice).DetectorPosition != -1)
                    detectorNb = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).DetectorPosition];

                if (((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition != -1 && oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0)
                    areaNb = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition];
            }

            // With no detector position the number stays 0, so a detector is found only if one is
            // configured as number 0.
            VaryaDetector detector = GetDetectorByNb(detectorNb);
            if (detector != null) {
                detail = detector.Name;
                if (detector.PossibleLogTypes.Contains(logType)) {
                    // For FLA detectors open and close are dropped from the log here, and
                    // AddDevState drops the open state too.
                    if (logType == LogType.OPEN || logType == LogType.CLOSE) {
                        if (!detector.IsVaryaFLADetector()) {
                            DeviceLog dLog = new DeviceLog(logType, detector != null ? detector : null, detail,
                                                        VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, val, oid.ToString())
                                                        + (logType == LogType.UNKNOWN ? " (" + oidIoDevice.EventNumber.ToString() + ")" : string.Empty),
                                                        DateTime.Now, true);
                            Kernel.Instance.AddLog(dLog);
                        }
                    }
                    else {
                        DeviceLog dLog = new DeviceLog(logType, detector != null ? detector : null, detail,
                                                        VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, val, oid.ToString())
                                                        + (logType == LogType.UNKNOWN ? " (" + oidIoDevice.EventNumber.ToString() + ")" : string.Empty),
                                                        DateTime.Now, true);
                        Kernel.Instance.AddLog(dLog);
                    }
                }
            }

            // Area and detector are handled independently, so one trap can log on both and on the
            // unit.
            var area = GetAreaByNb(areaNb);
            if (area != null) {
                areaName = area.Name;
                detail = Translation.dictionary.Instance["Area"] + " " + areaName + " - " + detail;
                if (area.PossibleLogTypes.Contains(logType)) {
                    DeviceLog log = new DeviceLog(logType, area != null ? area : null, areaName,
                                                    VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, val, oid.ToString())
                                                    + (logType == LogType.UNKNOWN ? " (" + oid.ToString() + ")" : string.Empty),
                                                    DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                }
            }

            // The unit always gets the entry when it lists the type; UNKNOWN is in its list, so
            // unmapped traps are logged on the unit.
            if (PossibleLogTypes.Contains(logType)) {
                DeviceLog log = new DeviceLog(logType, this, Name, VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, val, oid.ToString())
                                              + (logType == LogType.UNKNOWN ? " (" + oid.ToString() + ")" : string.Empty),
                                                DateTime.Now, true);
                Kernel.Instance.AddLog(log);
            }
        }

        /// <summary>
        /// Raises or clears alarmProgram on the detector, area and unit, and writes an Alarm entry
        /// for each one found. The detector and area are resolved from the OID as in AddDevEvent.
        /// The description is built with an empty OID text.
        /// </summary>
        private void AddAlarmEvent(LogType logType, VaryaIODeviceOutput oidIoDevice, ObjectIdentifier oid, bool val) {
            string areaName = "";
            string detail = "";

            uint detectorNb = 0;
            uint areaNb = (uint)oidIoDevice.AreaNumber;
            if (oidIoDevice is VaryaIODeviceHashOutput) {
                if (((VaryaIODeviceHashOutput)oidIoDevice).DetectorPosition != -1)
                    detectorNb = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).DetectorPosition];

                if (((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition != -1 && oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0)
                    areaNb = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition];
            }

            VaryaDetector detector = GetDetectorByNb(detectorNb);
            if (detector != null) {
                detail = detector.Name;
                // alarmProgram is set before the log is added, so the state already holds when the
                // log is processed.
                Kernel.Instance.SetState(detector, State.alarmProgram, val);
                Alarm log = new Alarm(logType, detector != null ? detector : null, detail,
                                        VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, Tools.BoolToInt(val), ""), DateTime.Now);
                Kernel.Instance.AddLog(log);
            }

            // The area lookup happens even when a detector was found.
            var area = GetAreaByNb(areaNb);
            if (area != null) {
                areaName = area.Name;
                detail = Translation.dictionary.Instance["Area"] + " " + areaName;

                Kernel.Instance.SetState(area, State.alarmProgram, val);
                Alarm log = new Alarm(logType, area != null ? area : null, detail,
                                        VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, Tools.BoolToInt(val), ""), DateTime.Now);
                Kernel.Instance.AddLog(log);

            }


            // The unit is always updated, whether or not a detector or area matched.
            Kernel.Instance.SetState(this, State.alarmProgram, val);
            // detail holds the area text when an area was found, otherwise the detector name,
            // otherwise empty; that text becomes this entry's name field.
            Alarm dLog = new Alarm(logType, this, detail,
                                        VaryaHelper.GetEventDescription(oidIoDevice.EventNumber, Tools.BoolToInt(val), ""), DateTime.Now);
            Kernel.Instance.AddLog(dLog);
        }

        /// <summary>
        /// A fixed set of event numbers whose states are applied to areas by AddDevState; for any
        /// other number, area state is left alone.
        /// </summary>
        private bool CanEventHasAssignedArea(int eventNb) {
            bool result = false;
            if (eventNb == 81 ||
                eventNb == 10 ||
                eventNb == 13 ||
                eventNb == 73 ||
                eventNb == 74 ||
                eventNb == 85 ||
                eventNb == 24 ||
                eventNb == 23 ||
                eventNb == 20 ||
                eventNb == 12 ||
                eventNb == 44 ||
                eventNb == 18 ||
                eventNb == 107 ||
                eventNb == 101 ||
                eventNb == 103)
                result = true;

            return result;
        }

        /// <summary>
        /// Applies a trap state to the detector, to the area or to every area, and to the unit. A
        /// direct area match is set only for event numbers in CanEventHasAssignedArea. With no area
        /// and area number 0, each area is read from the device and reconciled.
        /// </summary>
        private void AddDevState(State s, VaryaIODeviceOutput oidIoDevice, ObjectIdentifier oid, int val) {

            uint detectorNb = 0;
            uint areaNb = (uint)oidIoDevice.AreaNumber;
            if (oidIoDevice is VaryaIODeviceHashOutput) {
                if (((VaryaIODeviceHashOutput)oidIoDevice).DetectorPosition != -1)
                    detectorNb = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).DetectorPosition];

                if (((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition != -1 && oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0)
                    areaNb = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition];
            }

            // Detector handling needs the OID detector position; without it only a detector
            // numbered 0 can match.
            VaryaDetector detector = GetDetectorByNb(detectorNb);
            if (detector != null) {
                // Open is never set on FLA detectors. Every other state is set, and an active
                // alarm also raises the detector's alarmProgram.
                if (s == State.open) {
                    if (!detector.IsVaryaFLADetector())
                        Kernel.Instance.SetState(detector, s, Tools.IntToBool(val));
                }
                else {
                    Kernel.Instance.SetState(detector, s, Tools.IntToBool(val));
                    if (s == State.alarm && detector.HasActive(State.alarm))
                        Kernel.Instance.SetState(detector, State.alarmProgram, true);
                }

            }

            // A found area gets s only for listed event numbers, but an active alarm raises
            // alarmProgram in both cases.
            var area = GetAreaByNb(areaNb);
            if (area != null) {
                if (CanEventHasAssignedArea(oidIoDevice.EventNumber)) {
                    Kernel.Instance.SetState(area, s, Tools.IntToBool(val));
                }

                if (s == State.alarm && area.HasActive(State.alarm))
                    Kernel.Instance.SetState(area, State.alarmProgram, true);
                    
            }
            else {
                // Area number 0 with no matching area means the trap named no area, so every
                // area's real state is read over SNMP, which costs one read per area.
                if (areaNb == 0 && CanEventHasAssignedArea(oidIoDevice.EventNumber)) {
                    foreach (var a in Areas) {
                        var cs = (VaryaArea)AppObjects.Instance.GetAppObjectById(a);
                        if (cs != null) {
                            var state = cs.AskForAreaState();
                            if (state != null) {
                                // The area's state is compared with five flags in turn. If any
                                // differs, the state is set to their OR. The log follows the trap
                                // value, not the OR. Example: the area is clear and only FLFTamper
                                // is set, so the state is set true and a trap value of 1 logs
                                // Sabotage.
                                if (s == State.sabotage || s == State.tamper) {
                                    if (cs.HasActive(s) != state.Sabotage ||
                                        cs.HasActive(s) != state.MagnetSabotage ||
                                        cs.HasActive(s) != state.InputSabotage ||
                                        cs.HasActive(s) != state.FLFIrTamper ||
                                        cs.HasActive(s) != state.FLFTamper) {

                                        // The area's state is active when any of the five sabotage
                                        // or tamper flags is set.
                                        var b = state.Sabotage || state.MagnetSabotage || state.InputSabotage || state.FLFIrTamper || state.FLFTamper;
                                        var rb = Kernel.Instance.SetState(cs, s, b);
                                        // Logging happens only when Kernel reports a real change,
                                        // so repeated traps don't log twice.
                                        if (rb) {
                                            if (val == 1)
                                                AddAreaEvent(cs, LogType.Sabotage, oidIoDevice, oid, val);
                                            else
                                                AddAreaEvent(cs, LogType.EndOfSabotage, oidIoDevice, oid, val);
                                        }
                                    }
                                }
                                else if (s == State.alarm) {
                                    // On a disarmed area an alarm trap is recorded as violation,
                                    // following the Movement flag; alarm itself is left unchanged.
                                    if (!state.Armed) {
                                        if (cs.HasActive(State.violation) != state.Movement) {
                                            var r = Kernel.Instance.SetState(cs, State.violation, state.Movement);
                                            if (r) {
                                                if (val == 1)
                                                    AddAreaEvent(cs, LogType.VIOLATION, oidIoDevice, oid, val);
                                                else
                                                    AddAreaEvent(cs, LogType.EndOfViolation, oidIoDevice, oid, val);
                                            }
                                        }
                                    }
                                    else {
                                        // On an armed area, movement counts toward alarm only
                                        // because armed is true; alarm becomes InputAlarm OR
                                        // FLFAlarm OR movement.
                                        bool m = state.Armed && state.Movement;
                                        if (cs.HasActive(s) != state.FLFAlarm ||
                                            cs.HasActive(s) != state.InputAlarm ||
                                            cs.HasActive(s) != m) {

                                            // alarmProgram is set to the same OR, so it can also
                                            // be cleared here, unlike the detector path, which
                                            // only raises it.
                                            var b = state.InputAlarm || state.FLFAlarm || m;
                                            var r = Kernel.Instance.SetState(cs, s, b);
                                            if (r) {
                                                if (val == 1)
                                                    AddAreaEvent(cs, LogType.Alarm, oidIoDevice, oid, val);
                                                else
                                                    AddAreaEvent(cs, LogType.EndOfAlarm, oidIoDevice, oid, val);
                                                Kernel.Instance.SetState(cs, State.alarmProgram, b);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The unit takes alarm, damage, sabotage and tamper directly from the trap value.
            if (s == State.alarm) {
                Kernel.Instance.SetState(this, State.alarm, Tools.IntToBool(val));
            }

            if (s == State.damage) {
                Kernel.Instance.SetState(this, State.damage, Tools.IntToBool(val));
            }

            if (s == State.sabotage) {
                Kernel.Instance.SetState(this, State.sabotage, Tools.IntToBool(val));
            }

            if (s == State.tamper) {
                Kernel.Instance.SetState(this, State.tamper, Tools.IntToBool(val));
            }


            // Any state in PossibleStates is set on the unit again; motion and open reach the unit
            // only if this list, base part included, contains them.
            if (PossibleStates.Contains(s))
                Kernel.Instance.SetState(this, s, Tools.IntToBool(val));
        }

        /// <summary>
        /// Handles only the armed state. The armed value is read from the device through
        /// AskForAreaState; the trap value only chooses the Armed or Unarmed log. An area number of
        /// 0 means every area is read and reconciled.
        /// </summary>
        private void AddAreaState(State s, VaryaIODeviceOutput oidIoDevice, ObjectIdentifier oid, int val) {
            uint areaNb = (uint)oidIoDevice.AreaNumber;
            if (oidIoDevice is VaryaIODeviceHashOutput) {
                if (((VaryaIODeviceHashOutput)oidIoDevice).DetectorPosition != -1) {
                    var detectorNb = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).DetectorPosition];
                }

                if (((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition != -1 && oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0)
                    areaNb = oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition];
            }

            // The area number comes from the configuration, or from a nonzero OID component when
            // one is present, as in AddDevEvent.
            if (areaNb != 0) {
                VaryaArea area = GetAreaByNb(areaNb);
                if (area != null) {
                    var state = area.AskForAreaState();
                    if (state != null) {
                        // SetState is called without a prior comparison, so detector updates and
                        // the log happen only when Kernel reports a change.
                        if (s == State.armed) {
                            var r = Kernel.Instance.SetState(area, s, state.Armed);
                            if (r) {
                                foreach (var
                                child in area.AllAreaDetectors) {
                                    var d = AppObjects.Instance.GetAppObjectById(child);
                                    if (d != null)
                                        Kernel.Instance.SetState(d, s, state.Armed);
                                }

                                // Example: the device says armed, but the trap value is 0, so the
                                // state becomes armed while the log says Unarmed.
                                if (val == 1)
                                    AddAreaEvent(area, LogType.Armed, oidIoDevice, oid, val);
                                else
                                    AddAreaEvent(area, LogType.Unarmed, oidIoDevice, oid, val);
                            }
                        }
                    }
                }
            }
            else {
                // Every area is read over SNMP, one read for each area id.
                foreach (var a in Areas) {
                    var cs = (VaryaArea)AppObjects.Instance.GetAppObjectById(a);
                    if (cs != null) {
                        var state = cs.AskForAreaState();
                        if (state != null) {
                            if (s == State.armed) {
                                // Only areas whose stored armed flag differs from the device are
                                // touched.
                                if (cs.HasActive(s) != state.Armed) {
                                    var r = Kernel.Instance.SetState(cs, s, state.Armed);
                                    if (r) {
                                        if (val == 1)
                                            AddAreaEvent(cs, LogType.Armed, oidIoDevice, oid, val);
                                        else
                                            AddAreaEvent(cs, LogType.Unarmed, oidIoDevice, oid, val);

                                        foreach (var child in cs.AllAreaDetectors) {
                                            var d = AppObjects.Instance.GetAppObjectById(child);
                                            if (d != null)
                                                Kernel.Instance.SetState(d, s, state.Armed);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region ActionHelpers
        /// <summary>
        /// Reads the FLU general state OID with the same retry rules as the poll methods. Returns null on a
        /// non-network SNMP error or a bad payload, and rethrows socket and timeout errors to the
        /// caller.
        /// </summary>
        public ObvariaFLUGeneralState AskForFLUGeneralState() {
            // Starts from a default-constructed state, not null. A successful reply with no data,
            // or with no first varbind, therefore returns that default state.
            ObvariaFLUGeneralState state = new ObvariaFLUGeneralState();
            try {
                string desc = "";
                var requestVariables = GetVariableDeviceStateByPattern(string.Format("FLU{0}_general_state", CentralUnitId.ToString("D2")), this);
                var attemp = 0;
                while (attemp < VaryaHelper.MaxAttempts) {
                    SNMPResponse response = SendMessage(requestVariables, desc);
                    if (response.HasError) {
                        attemp++;
                        if (response.IsAnyNetworkException()) {
                            // null is kept during retries, so an exception thrown on the final
                            // attempt leaves nothing half-built.
                            state = null;
                            if (attemp == VaryaHelper.MaxAttempts)
                                throw response.ErrorException;
                            else {
                                Thread.Sleep(AskStateTimeout);
                                continue;
                            }
                        }
                        else {
                            state = null;
                            // A non-network SNMP error marks the unit failed and gives null after
                            // one pause, without retrying.
                            SetConnectedState(false);
                            Thread.Sleep(AskStateTimeout);
                            return state;
                        }
                    }

                    // Ends the loop after the first successful reply.
                    attemp = VaryaHelper.MaxAttempts;
                    SetConnectedState(true);
                    // Connected is set before the payload is checked, so a type error afterwards
                    // marks the unit failed again in the catch.
                    if (response.Data != null) {
                        var v = response.Data.FirstOrDefault();
                        if (v != null) {
                            if (v.Data == null)
                                throw new Exception(Translation.dictionary.Instance["NoData"]);

                            if (v.Data is Integer32 == false && !(v.Data is Null)) {
                                var dataType = Translation.dictionary.Instance["UnknownDataType"];
                                Type ms = v.Data.GetType();
                                if (ms != null)
                                    dataType = ms.Name;

                                throw new Exception(
                                    Translation.dictionary.Instance["UnexpectedDataType"] + ". " +
                                    Translation.dictionary.Instance["Expected data type"] + ": Integer32 " +
                                    Translation.dictionary.Instance["Received data type"] + ": " + dataType);
                            }

                            state = new ObvariaFLUGeneralState(v.Data is Null ? 0 : ((Integer32)v.Data).ToInt32());
                        }
                    }
                }
            }
            catch (SocketException ex) {
                // Socket and timeout errors reach the caller. In the trap path that is
                // TrapListener_MessageReceived, whose handlers disconnect the unit.
                throw ex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex) {
                throw ex;
            }
            catch (Exception e) {
                // Other errors, such as the data-type exception above, mark the unit failed, are
                // logged and give null.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Varya AskForFLUGeneralState " + Name + " ", e);
                state = null;
            }

            return state;
        }

        /// <summary>
        /// Same contract as AskForFLUGeneralState, returning the ObvariaFLUState decoding.
        /// </summary>
        public ObvariaFLUState AskForFLUState() {

            // The no-data case works as in AskForFLUGeneralState: a reply with no varbind returns
            // a default-constructed ObvariaFLUState instead of null.
            ObvariaFLUState state = new ObvariaFLUState();
            try {
                string desc = "";
                var requestVariables = GetVariableDeviceStateByPattern(string.Format("FLU{0}_state", CentralUnitId.ToString("D2")), this);
                var attemp = 0;
                while (attemp < VaryaHelper.MaxAttempts) {
                    SNMPResponse response = SendMessage(requestVariables, desc);
                    if (response.HasError) {
                        attemp++;
                        if (response.IsAnyNetworkException()) {
                            state = null;
                            if (attemp == VaryaHelper.MaxAttempts)
                                throw response.ErrorException;
                            else {
                                Thread.Sleep(AskStateTimeout);
                                continue;
                            }
                        }
                        else {
                            state = null;
                            SetConnectedState(false);
                            Thread.Sleep(AskStateTimeout);
                            return state;
                        }
                    }

                    attemp = VaryaHelper.MaxAttempts;
                    SetConnectedState(true);
                    if (response.Data != null) {
                        var v = response.Data.FirstOrDefault();
                        if (v != null) {
                            if (v.Data == null)
                                throw new Exception(Translation.dictionary.Instance["NoData"]);

                            if (v.Data is Integer32 == false && !(v.Data is Null)) {
                                var dataType = Translation.dictionary.Instance["UnknownDataType"];
                                Type ms = v.Data.GetType();
                                if (ms != null)
                                    dataType = ms.Name;

                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " +
                                            Translation.dictionary.Instance["Expected data type"] + ": Integer32 " +
                                            Translation.dictionary.Instance["Received data type"] + ": " + dataType);
                            }

                            state = new ObvariaFLUState(v.Data is Null ? 0 : ((Integer32)v.Data).ToInt32());
                        }

                    }
                }
            }
            catch (SocketException ex) {
                throw ex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex) {
                throw ex;
            }
            catch (Exception ex) {
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Varya AskForFLUState " + Name + " ", ex);
                state = null;
            }

            return state;

        }

        /// <summary>
        /// Changes state on o only if o is connected and its current value differs. Kernel must
        /// report the change before the log is written. The log text is the translation of the log
        /// type name, so Damage is logged with the translated "Damage" text.
        /// </summary>
        public void SetElementState(AppObject o, State state, int val, LogType log, bool addLog = true) {
            // Disconnected objects are skipped, so while a unit is down its children keep their
            // last states.
            if (!o.IsConnected)
                return;
            // Tools.IntToBool turns val into the flag; the shown callers pass 1 to set a state and
            // 0 to clear it.
            if (o.HasActive(state) != Tools.IntToBool(val)) {
                if (Kernel.Instance.SetState(o, state, Tools.IntToBool(val))) {
                    if (addLog) {
                        DeviceLog log1 = new DeviceLog(log, o, o.Name,
                                                Translation.dictionary.Instance[log.ToString()], DateTime.Now, true);
                        Kernel.Instance.AddLog(log1);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one state to the unit's own inputs, outputs and relays, resolving their ids and
        /// skipping ids that don't resolve.
        /// </summary>
        public void SetCentralUnitIOState(State state, int val, LogType log) {
            foreach (var i in this.Inputs) {
                var input = AppObjects.Instance.GetAppObjectById(i);
                if (input != null) {
                    SetElementState(input, state, val, log, true);
                }
            }

            foreach (var o in this.Outputs) {
                var output = AppObjects.Instance.GetAppObjectById(o);
                if (output != null) {
                    SetElementState(output, state, val, log, true);
                }
            }

            foreach (var r in this.Relays) {
                var relay = AppObjects.Instance.GetAppObjectById(r);
                if (relay != null) {
                    SetElementState(relay, state, val, log, true);
                }
            }
        }

        /// <summary>
        /// Like SetElementState, but for this unit and with no connection check, so a disconnected
        /// unit still takes and logs state changes.
        /// </summary>
        public void SetCentralUnitState(State state, int val, LogType log) {
            if (HasActive(state) != Tools.IntToBool(val)) {
                if (Kernel.Instance.SetState(this, state, Tools.IntToBool(val))) {
                    DeviceLog log1 = new DeviceLog(log, this, Name,
                                                Translation.dictionary.Instance[log.ToString()], DateTime.Now, true);
                    Kernel.Instance.AddLog(log1);
                }
            }
        }

        /// <summary>
        /// Changes an expander's state and logs it. Only when Kernel reports that change are the
        /// expander's inputs, outputs and relays given the same state. An expander already in the
        /// requested state leaves its I/O untouched.
        /// </summary>
        public void SetExpanderState(VaryaExpander exp, State state, int val, LogType log) {
            if (exp.HasActive(state) != Tools.IntToBool(val)) {
                if (Kernel.Instance.SetState(exp, state, Tools.IntToBool(val))) {
                    DeviceLog log1 = new DeviceLog(log, exp,exp.Name,
                                                Translation.dictionary.Instance[log.ToString()], DateTime.Now, true);
                    Kernel.Instance.AddLog(log1);

                    // Child I/O goes through SetElementState, so disconnected I/O objects are
                    // skipped and each change is logged.
                    foreach (var i in exp.Inputs) {
                        var input = AppObjects.Instance.GetAppObjectById(i);
                        if (input != null) {
                            SetElementState(input, state, val, log, true);
                        }
                    }

                    foreach (var o in exp.Outputs) {
                        var output = AppObjects.Instance.GetAppObjectById(o);
                        if (output != null) {
                            SetElementState(output, state, val, log, true);
                        }
                    }

                    foreach (var r in exp.Relays) {
                        var relay = AppObjects.Instance.GetAppObjectById(r);
                        if (relay != null) {
                            SetElementState(relay, state, val, log, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes one state to every kind of descendant: expanders with their I/O, FLMs with their
        /// detectors, all detectors, areas, sectors and the unit's own I/O. Detectors under FLMs
        /// are visited twice, and the second visit changes nothing because the value already
        /// matches.
        /// </summary>
        public void SetAllCentralChildrenState(State state, int val, LogType log) {
            foreach (var exp in Expanders) {
                SetExpanderState(exp, state, val, log);
            }

            foreach (var m in MonitoringUnits) {
                SetMonitoringUnitState(m, state, val, log);
                SetMonitoringUnitDetectorsState(m, state, val, log, true);
            }

            // Covers detectors not under any FLM; the check for an unchanged value makes the
            // repeat visits harmless.
            foreach (var d in this.AllDetectors) {
                SetElementState(d, state, val, log, true);
            }

            foreach (var a in Areas) {
                var area = (VaryaArea)AppObjects.Instance.GetAppObjectById(a);
                if (area != null) {
                    SetElementState(area, state, val, log, true);
                }
            }

            foreach(var s in Sectors)
            {
                var sector = AppObjects.Instance.GetAppObjectById(s);
                if (sector != null)
                    SetElementState(sector, state, val, log, true);
  
            }


            SetCentralUnitIOState(state, val, log);
        }

        /// <summary>
        /// For sabotage, tamper, overvoltage and undervoltage the values come from reading each
        /// module over SNMP, and val is ignored. For any other state val is applied as given. A
        /// read that returns null leaves that module unchanged. One call costs one FLU read plus
        /// one read per expander and per FLM.
        /// </summary>
        public void SetstateForAllModules(State state, int val, LogType log) {
            // Sabotage and tamper both map to the FLU's two tamper bits on the unit.
            if (state == State.sabotage || state == State.tamper) {
                var flu = AskForFLUState();
                if (flu != null) {
                    if (flu.IrTamper || flu.AccTamper)
                        SetCentralUnitState(state, 1, log);
                    else
                        SetCentralUnitState(state, 0, log);
                }
            }
            else if (state == State.overvoltage) {
                var flu = AskForFLUState();
                if (flu != null) {
                    if (flu.Overvoltage)
                        SetCentralUnitState(state, 1, log);
                    else
                        SetCentralUnitState(state, 0, log);
                }
            }
            else if (state == State.undervoltage) {
                var flu = AskForFLUState();
                if (flu != null) {
                    if (flu.Undervoltage)
                        SetCentralUnitState(state, 1, log);
                    else
                        SetCentralUnitState(state, 0, log);
                }
            }
            else
                SetCentralUnitState(state, val, log);

            // Each expander is read separately; an expander whose read fails is skipped instead of
            // being cleared.
            foreach (var exp in Expanders) {
                var fle = exp.AskForFLEState();
                if (fle != null) {
                    if (state == State.sabotage || state == State.tamper) {
                        if (fle.AccTamper || fle.IrTamper) {
                            SetExpanderState(exp, state, 1, log);
                        }
                        else {
                            SetExpanderState(exp, state, 0, log);
                        }
                    }
                    else if (state == State.undervoltage) {
                        if (fle.Undervoltage) {
                            SetExpanderState(exp, state, 1, log);
                        }
                        else {
                            SetExpanderState(exp, state, 0, log);
                        }
                    }
                    else if (state == State.overvoltage) {
                        if (fle.Overvoltage) {
                            SetExpanderState(exp, state, 1, log);
                        }
                        else {
                            SetExpanderState(exp, state, 0, log);
                        }
                    }
                    else
                        SetExpanderState(exp, state, val, log);
                }
            }

            // For FLMs, sabotage and tamper also count RfJamm. Only states other than the voltage
            // and tamper ones reach the FLM's detectors.
            foreach (var m in MonitoringUnits) {
                var flm = m.AskForFLMState();
                if (flm != null) {
                    if (state == State.sabotage || state == State.tamper) {
                        // Example: an FLM reports only RfJamm, so a general sabotage trap with
                        // value 0 still sets sabotage on that FLM.
                        if (flm.IrTamper || flm.AccTamper || flm.RfJamm)
                            SetMonitoringUnitState(m, state, 1, log);
                        else
                            SetMonitoringUnitState(m, state, 0, log);
                    }
                    else if (state == State.undervoltage) {
                        if (flm.Undervoltage) {
                            SetMonitoringUnitState(m, state, 1, log);
                        }
                        else {
                            SetMonitoringUnitState(m, state, 0, log);
                        }
                    }
                    else if (state == State.overvoltage) {
                        if (flm.Overvoltage) {
                            SetMonitoringUnitState(m, state, 1, log);
                        }
                        else {
                            SetMonitoringUnitState(m, state, 0, log);
                        }
                    }
                    else {
                        SetMonitoringUnitState(m, state, val, log);
                        SetMonitoringUnitDetectorsState(m, state, val, log, true);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a state to each detector listed under the FLM. addLog false lets the sync
        /// handlers change state without logging once per detector.
        /// </summary>
        public void SetMonitoringUnitDetectorsState(VaryaMonitoringUnit monit, State state, int val, LogType log, bool addLog = true) {
            foreach (var d in monit.AllFLMDetectors) {
                var detector = AppObjects.Instance.GetAppObjectById(d);
                if (detector != null) {
                    SetElementState(detector, state, val, log, addLog);
                }
            }
        }

        /// <summary>
        /// Sets the state and logs whenever the FLM's current value differs, without checking the
        /// result of SetState.
        /// </summary>
        public void SetMonitoringUnitState(VaryaMonitoringUnit monit, State state, int val, LogType log) {
            if (monit.HasActive(state) != Tools.IntToBool(val)) {
                Kernel.Instance.SetState(monit, state, Tools.IntToBool(val));
                DeviceLog log1 = new DeviceLog(log, monit, monit.Name,
                                               Translation.dictionary.Instance[log.ToString()], DateTime.Now, true);
                Kernel.Instance.AddLog(log1);
            }
        }

        /// <summary>
        /// Sets states from each module's own reading: an FLM serial mismatch drives
        /// wrongSerialNumber on the FLM and its detectors, and an expander SNNotOk drives damage.
        /// Modules whose read returns null are skipped.
        /// </summary>
        private void SabotageModuleReplacement(int value) {
            foreach (var m in MonitoringUnits) {
                var response = m.AskForFLMState();
                if (response != null) {
                    if (response.SnMismatch) {
                        SetMonitoringUnitState(m, State.wrongSerialNumber, 1, LogType.WrongSerialNumber);
                        SetMonitoringUnitDetectorsState(m, State.wrongSerialNumber, 1, LogType.WrongSerialNumber, true);
                    }
                    else {
                        SetMonitoringUnitState(m, State.wrongSerialNumber, 0, LogType.WrongSerialNumberRestored);
                        SetMonitoringUnitDetectorsState(m, State.wrongSerialNumber, 0, LogType.WrongSerialNumberRestored, true);
                    }
                }
            }

            // For expanders a serial problem is recorded as damage, not as wrongSerialNumber.
            foreach (var exp in Expanders) {
                var fle = exp.AskForFLEState();
                if (fle != null) {
                    if (fle.SNNotOk) {
                        SetExpanderState(exp, State.damage, 1, LogType.Damage);
                    }
                    else {
                        SetExpanderState(exp, State.damage, 0, LogType.EndOfDamage);
                    }
                }
            }
        }

        /// <summary>
        /// The serial-number check run after a general expander sabotage trap.
        /// </summary>
        private void GeneralSabotage(int value) {
            SabotageModuleReplacement(value);
        }

        /// <summary>
        /// A value of 1 marks the unit unsynchronized and then only the FLMs whose own reading says
        /// Unsynchronized. Detectors change without logs. Any other value restores synchronized on
        /// the unit and on every FLM without reading them.
        /// </summary>
        private void DamagePerimeterSynchronizationLost(int eventValue) {
            if (eventValue == 1) {
                SetCentralUnitState(State.synchronized, 0, LogType.unsynchronized);
                foreach (var m in MonitoringUnits) {
                    var flm = m.AskForFLMState();
                    if (flm != null) {
                        if (flm.Unsynchronized) {
                            SetMonitoringUnitState(m, State.synchronized, 0, LogType.unsynchronized);
                            SetMonitoringUnitDetectorsState(m, State.synchronized, 0, LogType.unsynchronized, false);
                        }
                    }
                }
            }
            else {
                // On restore, no reads are made; every FLM is set synchronized.
                SetCentralUnitState(State.synchronized, 1, LogType.synchronized);
                foreach (var m in MonitoringUnits)
                {
                    SetMonitoringUnitState(m, State.synchronized, 1, LogType.synchronized);
                    SetMonitoringUnitDetectorsState(m, State.synchronized, 1, LogType.synchronized, false);
                }
            }
        }

        /// <summary>
        /// Runs only when expanders exist. Raising needs confirmation from an FLU read with
        /// FLEsNotOk set, and then sets damage on every expander. Clearing trusts the trap value
        /// and sets no confirming read.
        /// </summary>
        private void DamageFLECommunication(int eventValue, VaryaIODeviceOutput IODeviceOid, ObjectIdentifier oid) {
            if (HasExpanders()) {
                // If the FLU read fails or doesn't report the error, a raise trap changes nothing
                // and is not logged.
                if (eventValue == 1) {
                    var flu = AskForFLUState();
                    if (flu != null && flu.FLEsNotOk) {
                        AddDevEvent(LogType.FLEError, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.fleError, Tools.BoolToInt(flu.FLEsNotOk), LogType.FLEError);
                        foreach (var exp in Expanders) {
                            SetExpanderState(exp, State.damage, Tools.BoolToInt(flu.FLEsNotOk), LogType.Damage);
                        }
                    }

                }
                else {
                    // On clear, eventValue is 0, so passing it through clears fleError and each
                    // expander's damage.
                    AddDevEvent(LogType.FLEErrorRestored, IODeviceOid, oid, eventValue);
                    SetCentralUnitState(State.fleError, eventValue, LogType.FLEErrorRestored);
                    foreach (var exp in Expanders) {
                        SetExpanderState(exp, State.damage, eventValue, LogType.EndOfDamage);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as DamageFLECommunication, using the FLMsNotOk bit and setting flmError,
        /// with Damage logs, on each FLM and its detectors.
        /// </summary>
        private void DamageFLMCommunication(int eventValue, VaryaIODeviceOutput IODeviceOid, ObjectIdentifier oid) {
            if (HasFLMs()) {
                if (eventValue == 1) {
                    var flu = AskForFLUState();
                    if (flu != null && flu.FLMsNotOk) {
                        AddDevEvent(LogType.FLMError, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.flmError, 1, LogType.FLMError);
                        foreach (var m in MonitoringUnits) {
                            SetMonitoringUnitState(m, State.flmError, 1, LogType.Damage);
                            SetMonitoringUnitDetectorsState(m, State.flmError, 1, LogType.Damage, true);
                        }
                    }
                }
                else {
                    AddDevEvent(LogType.FLMErrorRestored, IODeviceOid, oid, eventValue);
                    SetCentralUnitState(State.flmError, eventValue, LogType.FLMErrorRestored);
                    foreach (var m in MonitoringUnits) {
                        SetMonitoringUnitState(m, State.flmError, eventValue, LogType.EndOfDamage);
                        SetMonitoringUnitDetectorsState(m, State.flmError, eventValue, LogType.EndOfDamage, true);
                    }
                }
            }
        }

        /// <summary>
        /// Raising logs Damage once, then sets transmitionError only on FLMs whose reading shows
        /// RadioError. Clearing clears every FLM and its detectors without reading them.
        /// </summary>
        private void DamageFLMRadioError(int eventValue, VaryaIODeviceOutput IODeviceOid, ObjectIdentifier oid) {
            if (HasFLMs()) {
                if (eventValue == 1) {
                    AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    foreach (var m in MonitoringUnits) {
                        var flm = m.AskForFLMState();
                        if (flm != null && flm.RadioError) {
                            SetMonitoringUnitState(m, State.transmitionError, eventValue, LogType.FLMError);
                            SetMonitoringUnitDetectorsState(m, State.transmitionError, eventValue, LogType.FLMError, true);
                        }
                    }
                }
                else {
                    AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                    foreach (var m in MonitoringUnits) {
                        SetMonitoringUnitState(m, State.transmitionError, eventValue, LogType.FLMErrorRestored);
                        SetMonitoringUnitDetectorsState(m, State.transmitionError, eventValue, LogType.FLMErrorRestored, true);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the module error states from fresh reads, not from the trap value: FLU state
        /// for the FLM and FLE errors, general state for the unit's sync, and each FLM's reading
        /// for sync and radio errors. Restores are logged only for states that were active.
        /// </summary>
        private void GeneralDamageother(int value, VaryaIODeviceOutput IODeviceOid, ObjectIdentifier oid) {
            var flu = AskForFLUState();

            if (flu != null) {
                if (flu.FLMsNotOk) {
                    if (HasFLMs()) {
                        AddDevEvent(LogType.FLMError, IODeviceOid, oid, 1);
                        SetCentralUnitState(State.flmError, 1, LogType.FLMError);
                        foreach (var m in MonitoringUnits) {
                            SetMonitoringUnitState(m, State.flmError, 1, LogType.Damage);
                            SetMonitoringUnitDetectorsState(m, State.flmError, 1, LogType.Damage, true);
                        }
                    }
                }
                else {
                    if (HasFLMs()) {
                        // Restoring only when flmError is active keeps repeated traps from logging
                        // FLMErrorRestored each time.
                        if (HasActive(State.flmError)) {
                            AddDevEvent(LogType.FLMErrorRestored, IODeviceOid, oid, 0);
                            SetCentralUnitState(State.flmError, 0, LogType.FLMErrorRestored);
                            foreach (var m in MonitoringUnits) {
                                SetMonitoringUnitState(m, State.flmError, 0, LogType.EndOfDamage);
                                SetMonitoringUnitDetectorsState(m, State.flmError, 0, LogType.EndOfDamage, true);
                            }
                        }
                    }
                }

                if (flu.FLEsNotOk) {
                    if (HasExpanders()) {
                        AddDevEvent(LogType.FLEError, IODeviceOid, oid, 1);
                        SetCentralUnitState(State.fleError, Tools.BoolToInt(flu.FLEsNotOk), LogType.FLEError);
                        foreach (var exp in Expanders) {
                            SetExpanderState(exp, State.damage, Tools.BoolToInt(flu.FLEsNotOk), LogType.Damage);
                        }
                    }

                }
                else {
                    if (HasExpanders()) {
                        if (HasActive(State.fleError)) {
                            AddDevEvent(LogType.FLEErrorRestored, IODeviceOid, oid, 0);
                            SetCentralUnitState(State.fleError, 0, LogType.FLEErrorRestored);
                            foreach (var exp in Expanders) {
                                SetExpanderState(exp, State.damage, 0, LogType.EndOfDamage);
                            }
                        }
                    }
                }
            }

            // The unit's sync comes from the general state, not from the FLU state read above; a
            // failed read leaves it unchanged.
            var generalState = AskForFLUGeneralState();
            if (generalState != null) {
                if (generalState.Desynch) {
                    SetCentralUnitState(State.synchronized, 0, LogType.unsynchronized);
                }
                else {
                    SetCentralUnitState(State.synchronized, 1, LogType.synchronized);
                }
            }

            // One SNMP read per FLM. An unsynchronized FLM logs and changes on every call; a
            // resync is logged only if synchronized was inactive.
            foreach (var m in MonitoringUnits) {
                var flm = m.AskForFLMState();
                if (flm != null) {
                    if (flm.Unsynchronized) {
                        AddDevEvent(LogType.unsynchronized, IODeviceOid, oid, 0);
                        SetMonitoringUnitState(m, State.synchronized, 0, LogType.unsynchronized);
                        SetMonitoringUnitDetectorsState(m, State.synchronized, 0, LogType.unsynchronized, false);
                    }
                    else {
                        if (!m.HasActive(State.synchronized)) {
                            AddDevEvent(LogType.synchronized, IODeviceOid, oid, 1);
                            SetMonitoringUnitState(m, State.synchronized, 1, LogType.synchronized);
                            SetMonitoringUnitDetectorsState(m, State.synchronized, 1, LogType.synchronized, false);
                        }
                    }

                    // A radio error is re-logged on every call, while its end is logged only when
                    // transmitionError was active.
                    if (flm.RadioError) {
                        AddDevEvent(LogType.FLMError, IODeviceOid, oid, 1); 
                        SetMonitoringUnitState(m, State.transmitionError, 1, LogType.FLMError);
                        SetMonitoringUnitDetectorsState(m, State.transmitionError, 1, LogType.FLMError, true);
                    }
                    else {
                        if (m.HasActive(State.transmitionError)) {
                            AddDevEvent(LogType.FLMErrorRestored, IODeviceOid, oid, 0);
                            SetMonitoringUnitState(m, State.transmitionError, 0, LogType.FLMErrorRestored);
                            SetMonitoringUnitDetectorsState(m, State.transmitionError, 0, LogType.FLMErrorRestored, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the four damage handlers in order with the same value: sync, FLE communication, FLM
        /// communication and FLM radio.
        /// </summary>
        private void GeneralDamage(int value, VaryaIODeviceOutput IODeviceOid, ObjectIdentifier oid) {
            DamagePerimeterSynchronizationLost(value);
            DamageFLECommunication(value, IODeviceOid, oid);
            DamageFLMCommunication(value, IODeviceOid, oid);
            DamageFLMRadioError(value, IODeviceOid, oid);
        }
        #endregion

        #region AddEvent implementation
        /// <summary>
        /// Entry point for each trap varbind. It reduces the varbind to 1 or 0, dispatches on the
        /// output's event number to logs and state changes, and then refreshes the inputs, outputs
        /// and relays linked to that event whatever the case.
        /// </summary>
        public void AddEvent(VaryaIODeviceOutput IODeviceOid, ObjectIdentifier oid, Variable v) {
            // All cases below see only 1 or 0, never the raw trap value.
            int eventValue = GetEventValue(IODeviceOid, oid, v);
            switch (IODeviceOid.EventNumber) {
                // Ignores the value, reading module serial states instead.
                case VaryaHelper.SabotageMagnetDetected:
                    SabotageModuleReplacement(eventValue);
                    break;
                // The common detector pattern: log the start or end on detector, area and unit,
                // then apply the state through AddDevState.
                case VaryaHelper.IRTamperOpen:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Tamper, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfTamper, IODeviceOid, oid, eventValue);
                    AddDevState(State.tamper, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.IRMagnetTamperOpen:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Sabotage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfSabotage, IODeviceOid, oid, eventValue);
                    AddDevState(State.sabotage, IODeviceOid, oid, eventValue);
                    break;
                // General cases go through SetstateForAllModules, which reads the actual tamper
                // bits from every module instead of using the trap value.
                case VaryaHelper.FLC_GeneralSbotage:
                    if (eventValue == 1)
                        SetstateForAllModules(State.sabotage, eventValue, LogType.Sabotage);
                    else
                        SetstateForAllModules(State.sabotage, eventValue, LogType.EndOfSabotage);
                    break;
                case VaryaHelper.SabotageFalseAlarmDetectedByExpander:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Sabotage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfSabotage, IODeviceOid, oid, eventValue);
                    AddDevState(State.sabotage, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.AccelSensorStatus:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Sabotage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfSabotage, IODeviceOid, oid, eventValue);
                    AddDevState(State.tamper, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.IRTamperOpenPort3:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Sabotage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfSabotage, IODeviceOid, oid, eventValue);
                    AddDevState(State.sabotage, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.SabotageMagnetOpenDetected:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Sabotage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfSabotage, IODeviceOid, oid, eventValue);
                    AddDevState(State.sabotage, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.ExpanderGeneralSabotage:
                    if (eventValue == 1) {
                        SetstateForAllModules(State.sabotage, eventValue, LogType.Sabotage);
                    }
                    else {
                        SetstateForAllModules(State.sabotage, eventValue, LogType.EndOfSabotage);
                    }
                    // After the module tamper states are refreshed, the serial-number check runs
                    // as well.
                    GeneralSabotage(eventValue);
                    break;
                case VaryaHelper.GeneralTamper:

                    if (eventValue == 1) {
                        SetstateForAllModules(State.tamper, eventValue, LogType.Tamper);
                    }
                    else {
                        SetstateForAllModules(State.tamper, eventValue, LogType.EndOfTamper);
                    }
                    break;
                case VaryaHelper.TamperSensorModuleOpen:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Sabotage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfSabotage, IODeviceOid, oid, eventValue);
                    AddDevState(State.sabotage, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.TamperSensorGeneralOpen:
                    if (eventValue == 1)
                        SetstateForAllModules(State.tamper, eventValue, LogType.Tamper);
                    else
                        SetstateForAllModules(State.tamper, eventValue, LogType.EndOfTamper);
                    break;
                // The unit's damage follows the trap value, and then GeneralDamageother reconciles
                // all module error and sync states from fresh reads.
                case VaryaHelper.DetectorCommunicationLost:
                    if (eventValue == 1) { 
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.damage, eventValue, LogType.Damage);
                    } else {
                        AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.damage, eventValue, LogType.EndOfDamage);
                    }
                    GeneralDamageother(eventValue, IODeviceOid, oid);

                    break;
                case VaryaHelper.DetectorSyncLost:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.PerimeterSynchronizationLost:
                    if (eventValue == 1) {
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.damage, eventValue, LogType.Damage);
                    }
                    else {
                        AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                        SetCentralUnitState(State.damage, eventValue, LogType.EndOfDamage);
                    }
                    break;
                case VaryaHelper.DetectorUnSyncLost:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.DetectorRadioBreak:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                // Handled exactly like the detector damage cases around it.
                case 12:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                // Dispatched to DamageFLMRadioError, so it updates FLM transmitionError.
                case VaryaHelper.PerimeterFLECommunicationLost:
                    DamageFLMRadioError(eventValue, IODeviceOid, oid);
                    break;
                // Voltage events log on the unit, then read actual overvoltage bits from every
                // module through SetstateForAllModules.
                case VaryaHelper.CoutAram:
                    if (eventValue == 1) {
                        AddDevEvent(LogType.Overvoltage, IODeviceOid, oid, eventValue);
                        SetstateForAllModules(State.overvoltage, eventValue, LogType.Overvoltage);
                    }
                    else {
                        AddDevEvent(LogType.EndOfOvervoltage, IODeviceOid, oid, eventValue);
                        SetstateForAllModules(State.overvoltage, eventValue, LogType.EndOfOvervoltage);
                    }
                    break;
                case VaryaHelper.PerimeterSyncLost:
                    DamagePerimeterSynchronizationLost(eventValue);
                    break;
                case VaryaHelper.CounUnderVoltage:
                    if (eventValue == 1) {
                        AddDevEvent(LogType.Undervoltage, IODeviceOid, oid, eventValue);
                        SetstateForAllModules(State.undervoltage, eventValue, LogType.Undervoltage);
                    }
                    else {
                        AddDevEvent(LogType.EndOfUndervoltage, IODeviceOid, oid, eventValue);
                        SetstateForAllModules(State.undervoltage, eventValue, LogType.EndOfUndervoltage);
                    }
                    break;
                // Only the start is logged, as DeviceSabotage; the damage state is applied on both
                // start and end.
                case VaryaHelper.DeviceSabotageActivated:
                    if (eventValue == 1) {
                        AddDevEvent(LogType.DeviceSabotage, IODeviceOid, oid, eventValue);
                    }
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.ExpanderCommunicationLost:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.PerimeterFLECommunicationLostDetected:
                    DamageFLECommunication(eventValue, IODeviceOid, oid);
                    break;
                case VaryaHelper.PerimeterFLMCommunicationLost:
                    DamageFLMCommunication(eventValue, IODeviceOid, oid);
                    break;
                // Only armed is processed for this event, using device reads in AddAreaState.
                case VaryaHelper.PartArmingMode:
                    AddAreaState(State.armed, IODeviceOid, oid, eventValue);
                    break;
                // OPEN and CLOSE logs and the open state skip FLA detectors inside AddDevEvent and
                // AddDevState.
                case VaryaHelper.FLUACTIVEINPUT:
                    if (eventValue == 1)
                        AddDevEvent(LogType.OPEN, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.CLOSE, IODeviceOid, oid, eventValue);
                    AddDevState(State.open, IODeviceOid, oid, eventValue);
                    break;
                // Motion is logged only at start, but the motion state is applied for both values.
                case VaryaHelper.ALARMViolation:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.MagnetViolation:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                // Alarm pattern: the start goes through AddAlarmEvent, which raises alarmProgram
                // and writes Alarm entries; the end is a normal EndOfAlarm log; AddDevState then
                // applies alarm.
                case VaryaHelper.OpenSignalDevice:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.FlcInput:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.DevInt:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case VaryaHelper.OpenTamperSensorDevice:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                // Value 0 does nothing.
                case VaryaHelper.NewVaryaMessageReceived:
                    if (eventValue == 1) {
                        AddDevEvent(LogType.APT_NEW_MESSAGE, IODeviceOid, oid, eventValue);
                        // Disconnect cancels polling and marks everything disconnected; a later
                        // ForceConnect is needed to resume.
                        Disconnect();
                    }
                    break;
                // The numbered cases from here to 14 follow the same alarm pattern as the named
                // alarm cases above.
                case 82:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 76:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 65:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 66:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 67:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 68:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 72:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 71:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 17:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 148:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 16:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 15:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                case 14:
                    if (eventValue == 1)
                        AddAlarmEvent(LogType.Alarm, IODeviceOid, oid, Tools.IntToBool(eventValue));
                    else
                        AddDevEvent(LogType.EndOfAlarm, IODeviceOid, oid, eventValue);
                    AddDevState(State.alarm, IODeviceOid, oid, eventValue);
                    break;
                // Handled with the damage pattern.
                case 151:
                    if (eventValue == 1)
                        AddDevEvent(LogType.Damage, IODeviceOid, oid, eventValue);
                    else
                        AddDevEvent(LogType.EndOfDamage, IODeviceOid, oid, eventValue);
                    AddDevState(State.damage, IODeviceOid, oid, eventValue);
                    break;
                // The numbered cases from here to 69 follow the motion pattern: log at start only,
                // apply the state for both values.
                case 131:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 133:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 136:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 132:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 147:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 144:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 145:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 130:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 129:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 70:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 89:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 77:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 63:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 75:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 64:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 128:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 127:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 126:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 125:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                case 69:
                    if (eventValue == 1)
                        AddDevEvent(LogType.MOTION, IODeviceOid, oid, eventValue);
                    AddDevState(State.motion, IODeviceOid, oid, eventValue);
                    break;
                // No logs or state changes, but the input, output and relay refresh below still
                // runs.
                case 118:
                    break;

                // Unmapped event numbers, including 0 from unmatched traps, are logged as UNKNOWN
                // with the raw OID text.
                default:
                    AddDevEvent(LogType.UNKNOWN, IODeviceOid, oid, eventValue);
                    break;
            }

            // The refresh runs for every case; each step re-reads the matched objects from the
            // device over SNMP.
            ActivateInputs(IODeviceOid, oid);
            ActivateOutputs(IODeviceOid, oid);
            ActivateRelays(IODeviceOid, oid);
        }

        /// <summary>
        /// Only a hash output with an AreaPosition whose OID component is nonzero yields an area.
        /// Otherwise areaNb is -1, and unlike AddDevEvent the configured AreaNumber is not used.
        /// </summary>
        private bool HasAreaNb(VaryaIODeviceOutput oidIoDevice, ObjectIdentifier oid, out int areaNb) {
            var result = false;
            if (oidIoDevice is VaryaIODeviceHashOutput && ((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition != -1 && oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition] != 0) {
                areaNb = (int)oid.ToNumerical()[((VaryaIODeviceHashOutput)oidIoDevice).AreaPosition];
                result = true;
                return result;
            }
            else
                areaNb = -1;
            return result;
        }

        /// <summary>
        /// Finds inputs by event number and re-reads each one from the device. Four output event
        /// numbers map to dedicated input event numbers, and any other number matches inputs with
        /// the same number. An active input alarm also raises alarmProgram.
        /// </summary>
        private void ActivateInputs(VaryaIODeviceOutput iodeviceOutput, ObjectIdentifier oid) {
            List<VaryaInput> inputs = null;
            // Each branch assigns a list, so inputs is never null below.
            if (iodeviceOutput.EventNumber == VaryaHelper.AlarmViolationInput) {
                inputs = AllInputs.Where(x => x.EventNumber == VaryaHelper.InputEventAlarmViolation).ToList();
            }
            else if (iodeviceOutput.EventNumber == VaryaHelper.SabotageViolationInput) {
                inputs = AllInputs.Where(x => x.EventNumber == VaryaHelper.InputEventSabotageViolation).ToList();
            }
            else if (iodeviceOutput.EventNumber == VaryaHelper.DamageFailure) {
                inputs = AllInputs.Where(x => x.EventNumber == VaryaHelper.InputEventDamage).ToList();
            }
            else if (iodeviceOutput.EventNumber == VaryaHelper.ArmedOutput) {
                inputs = AllInputs.Where(x => x.EventNumber == VaryaHelper.InputEventArmed).ToList();
            }
            else {
                inputs = AllInputs.Where(x => x.EventNumber == iodeviceOutput.EventNumber).ToList();
            }

            if (inputs != null) {
                foreach (var i in inputs) {
                    var input = (VaryaInput)AppObjects.Instance.GetAppObjectById(i.Id);
                    if (input != null) {
                        // The input's state comes from a fresh read; a read that returns null
                        // leaves the input unchanged.
                        var state = input.AskForInputState();
                        if (state != null) {
                            input.SetInputState((int)state);
                            if (input.HasActive(State.alarm))
                                Kernel.Instance.SetState(input, State.alarmProgram, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same event numbers AddEvent treats as sabotage or tamper. GetEventNumbers uses this
        /// list to add the general sabotage number.
        /// </summary>
        private bool IsSabotageEvent(int eventNb) {
            if (eventNb == VaryaHelper.SabotageMagnetDetected ||
                eventNb == VaryaHelper.IRTamperOpen ||
                eventNb == VaryaHelper.IRMagnetTamperOpen ||
                eventNb == VaryaHelper.FLC_GeneralSbotage ||
                eventNb == VaryaHelper.SabotageFalseAlarmDetectedByExpander ||
                eventNb == VaryaHelper.AccelSensorStatus ||
                eventNb == VaryaHelper.IRTamperOpenPort3 ||
                eventNb == VaryaHelper.SabotageMagnetOpenDetected ||
                eventNb == VaryaHelper.ExpanderGeneralSabotage ||
                eventNb == VaryaHelper.GeneralTamper ||
                eventNb == VaryaHelper.TamperSensorModuleOpen ||
                eventNb == VaryaHelper.TamperSensorGeneralOpen) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Damage group for output matching. It also holds the two voltage events and
        /// DeviceSabotageActivated.
        /// </summary>
        private bool IsDamageEvent(int eventNb) {
            if (eventNb == VaryaHelper.PerimeterSynchronizationLost ||
                eventNb == VaryaHelper.DetectorCommunicationLost ||
                eventNb == VaryaHelper.DetectorSyncLost ||
                eventNb == VaryaHelper.PerimeterSyncLost ||
                eventNb == VaryaHelper.DetectorUnSyncLost
                || eventNb == VaryaHelper.DetectorRadioBreak ||
                eventNb == 12 ||
                eventNb == VaryaHelper.PerimeterFLECommunicationLost ||
                eventNb == VaryaHelper.CoutAram ||
                eventNb == VaryaHelper.CounUnderVoltage ||
                eventNb == VaryaHelper.DeviceSabotageActivated ||
                eventNb == VaryaHelper.ExpanderCommunicationLost ||
                eventNb == VaryaHelper.PerimeterFLECommunicationLostDetected ||
                eventNb == VaryaHelper.PerimeterFLMCommunicationLost) {
                return true;
            }

            return false;
        }

        private bool IsDetectionEvent(int eventNb) {
            if (eventNb == VaryaHelper.ALARMViolation ||
                eventNb == VaryaHelper.PartArmingMode ||
                eventNb == 118 ||
                eventNb == VaryaHelper.FLUACTIVEINPUT ||
                eventNb == VaryaHelper.MagnetViolation)
                return true;
            return false;
        }

        /// <summary>
        /// Only these four named alarm events join the general alarm group. The numbered alarm
        /// cases in AddEvent are not listed, so they match outputs by their own number only.
        /// </summary>
        private bool IsAlarmEvent(int eventNb) {
            if (eventNb == VaryaHelper.OpenSignalDevice ||
                eventNb == VaryaHelper.FlcInput ||
                eventNb == VaryaHelper.DevInt ||
                eventNb == VaryaHelper.OpenTamperSensorDevice) {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Expands an event into the numbers outputs and relays can be bound to: the event itself
        /// plus its group's general number. Example: a damage event gives [event, GeneralDamage].
        /// An event equal to its group's general number gives just itself, and an event outside
        /// every group is returned alone.
        /// </summary>
        private List<int> GetEventNumbers(int eventNb) {
            var result = new List<int>();
            if (IsSabotageEvent(eventNb)) {//  Sabotage events
                result.Add(eventNb);
                if (eventNb != VaryaHelper.GeneralSabotage)
                    result.Add(VaryaHelper.GeneralSabotage);
            }
            else if (IsDamageEvent(eventNb)) {//  Damage events
                result.Add(eventNb);
                if (eventNb != VaryaHelper.GeneralDamage)
                    result.Add(VaryaHelper.GeneralDamage);
            }
            else if (IsAlarmEvent(eventNb)) {//  Alarm events
                result.Add(eventNb);
                if (eventNb != VaryaHelper.GeneralAlarm)
                    result.Add(VaryaHelper.GeneralAlarm);
                // The one alarm event that also pulls in outputs bound to AlarmViolation.
                if (eventNb == VaryaHelper.AlarmViolationInput) {
                    result.Add(VaryaHelper.AlarmViolation); 
                }
            }
            else {
                result.Add(eventNb);
            }

            return result;
        }

        /// <summary>
        /// Selects outputs bound to any of the expanded event numbers and re-reads each one from
        /// the device. With an area number in the OID, only outputs for area 0 or for that area are
        /// chosen; otherwise area is ignored.
        /// </summary>
        private void ActivateOutputs(VaryaIODeviceOutput iodeviceOutput, ObjectIdentifier oid) {
            var areaNb = -1;
            List<VaryaOutput> outputs = null;
            var EventNumbers = GetEventNumbers(iodeviceOutput.EventNumber);

            // Example: a trap for area 2 selects outputs configured with area 0 or 2, and skips
            // one set to area 3.
            if (HasAreaNb(iodeviceOutput, oid, out areaNb)) {
                outputs = AllOutputs.Where(x => EventNumbers.Contains(x.EventNumber) && (x.AreaNumber == 0 || x.AreaNumber == areaNb)).ToList();
            }
            else {
                outputs = AllOutputs.Where(x => EventNumbers.Contains(x.EventNumber)).ToList();
            }

            if (outputs != null) {
                foreach (var o in outputs) {
                    var output = (VaryaOutput)AppObjects.Instance.GetAppObjectById(o.Id);
                    if (output != null) {
                        var state = output.AskForOutputState();
                        if (state != null) {
                            output.SetOutputState((int)state);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same selection rules as ActivateOutputs, applied to relays, each refreshed from its own
        /// device read.
        /// </summary>
        private void ActivateRelays(VaryaIODeviceOutput iodeviceOutput, ObjectIdentifier oid) {
            var areaNb = -1;
            List<VaryaRelay> relays = null;
            var EventNumbers = GetEventNumbers(iodeviceOutput.EventNumber);

            if (HasAreaNb(iodeviceOutput, oid, out areaNb)) {
                relays = AllRelays.Where(x => EventNumbers.Contains(x.EventNumber) && (x.AreaNumber == 0 || x.AreaNumber == areaNb)).ToList();
            }
            else {
                relays = AllRelays.Where(x => EventNumbers.Contains(x.EventNumber)).ToList();
            }
            if (relays != null) {
                foreach (var r in relays) {
                    var relay = (VaryaRelay)AppObjects.Instance.GetAppObjectById(r.Id);
                    if (relay != null) {
                        var state = relay.AskForRelayState();
                        if (state != null) {
                            relay.SetRelayState((int)state);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches a trap OID to a configured hash output component by component after splitting on
        /// dots. Components may differ only at the area, detector or value position. Example:
        /// configured 1.2.3.0.7 with AreaPosition 3 matches 1.2.3.4.7 but not 1.2.9.4.7. Returns
        /// the trap components rebuilt with a leading dot, or null.
        /// </summary>
        private ObjectIdentifier CompareOIDs(ObjectIdentifier oid, VaryaIODeviceHashOutput ioDeviceOutput) {
            ObjectIdentifier result = null;
            var oidArr = oid.ToString().Split('.');
            var outputOidArr = ioDeviceOutput.OID.ToString().Split('.');
            // OIDs of different lengths never match, even when one is a prefix of the other.
            if (oidArr.Length != outputOidArr.Length) {
                return result;
            }

            var intersecOid = new List<string>();
            for (var i = 0; i < oidArr.Length; i++) {
                if (oidArr[i] == outputOidArr[i]) {
                    intersecOid.Add(oidArr[i]);
                    continue;
                }
                else {
                    // A wildcard position takes the trap's component, so the rebuilt OID holds the
                    // actual area, detector or value.
                    if (i == ioDeviceOutput.AreaPosition || i == ioDeviceOutput.DetectorPosition || i == ioDeviceOutput.ValuePosition) {
                        intersecOid.Add(oidArr[i]);
                        continue;
                    }
                    else {
                        // The first mismatch elsewhere empties the list, and an empty list is read
                        // below as "no match".
                        intersecOid.Clear();
                        break;
                    }
                }
            }
            if (intersecOid.Count() == 0) {
                return result;
            }

            // Each component is written with a leading dot, so the result reads ".1.2.3.4.7" for
            // the example above.
            StringBuilder sb = new StringBuilder();
            foreach (var s in intersecOid) {
                sb.Append(".").Append(s.ToString());
            }
            result = new ObjectIdentifier(sb.ToString());
            return result;
        }

        /// <summary>
        /// Finds the first agent output matching the trap OID, with wildcards for hash outputs and
        /// exact text for the others, and calls AddEvent once per varbind. A trap with three
        /// varbinds runs the dispatch and the I/O refresh three times.
        /// </summary>
        private void GetTrapEvent(ISnmpPdu pdu, ObjectIdentifier oid, IList<Variable> variables) {
            // Without an agent nothing can be matched; the exception is logged by the trap
            // handler's general catch.
            if (currentAgent == null)
                throw new Exception("Cannot find current SNMP Agent in configuration");

            // Outputs are tried in configuration order, so the first one that matches decides the
            // event number.
            var oidIoDevice = currentAgent.Outputs.Where(x => (x is VaryaIODeviceHashOutput && CompareOIDs(oid, (VaryaIODeviceHashOutput)x) != null)
                                                        || (!(x is VaryaIODeviceHashOutput) && x.OID == oid.ToString())).FirstOrDefault();
            if (oidIoDevice != null) {
                foreach (var v in variables)
                    AddEvent(oidIoDevice, oid, v);
            }
            else {
                // An unmatched OID still flows through AddEvent, as a plain output with event
                // number 0 and the trap OID as its text.
                oidIoDevice = new VaryaIODeviceOutput();
                oidIoDevice.EventNumber = 0;
                oidIoDevice.OID = oid.ToString();

                // The plain output reads each varbind as Integer32 in GetEventValue, so varbinds
                // of other types end in the general catch.
                foreach (var v in variables)
                    AddEvent(oidIoDevice, oid, v);
            }
        }

        /// <summary>
        /// Trap entry point. v1 and v2 traps are both keyed by the PDU's Enterprise OID. Other PDU
        /// types are logged as unhandled data with the sender. Socket and timeout errors disconnect
        /// the unit, and all other errors are only logged.
        /// </summary>
        public void TrapListener_MessageReceived(object sender, MessageReceivedEventArgs e) {
            try {
                var pdu = e.Message.Scope.Pdu;
                if (pdu == null) {
                    throw new Exception("PDU package is not avaliable");
                }

                // Both trap versions take the same path; only the PDU cast differs.
                if (pdu.TypeCode == SnmpType.TrapV1Pdu) {
                    var snmp = (TrapV1Pdu)pdu;
                    GetTrapEvent(snmp, snmp.Enterprise, snmp.Variables);
                }
                else if (pdu.TypeCode == SnmpType.TrapV2Pdu) {
                    var snmp = (TrapV2Pdu)pdu;
                    GetTrapEvent(snmp, snmp.Enterprise, snmp.Variables);
                }
                else {
                    // The sender's endpoint text is appended so the unhandled source can be
                    // identified.
                    DeviceLog log = new DeviceLog(LogType.APT_UNHANDLED_DATA, this, Name, Translation.dictionary.Instance["SNMPUnknownData"] + e.Sender.ToString(), DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                }
                string str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                Console.WriteLine("date2 " + str);
            }
            catch (SocketException ex) {
                // Network errors here mostly come from the SNMP reads that some trap handlers
                // make, and they disconnect the unit like poll failures do.
                LogsTools.AddErrorToFileWithInnerExceptions("Varya: TrapMessageReceived error " + VaryaHelper.GetFullExceptionMessage(ex) + " ", ex);
                Disconnect();
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex) {
                LogsTools.AddErrorToFileWithInnerExceptions("Varya: TrapMessageReceived error " + VaryaHelper.GetFullExceptionMessage(ex) + " ", ex);
                Disconnect();
            }
            catch (Exception ee) {
                // Other failures, such as a missing agent or a bad varbind type, are logged, and
                // the unit stays connected.
                LogsTools.AddErrorToFileWithInnerExceptions("Varya: TrapMessageReceived error " + VaryaHelper.GetFullExceptionMessage(ee) + " ", ee);
            }
        }

        /// <summary>
        /// Builds a Get request for the entry with this exact description, as one OID-only varbind
        /// made from the element's OID text plus the entry Value. An empty pattern, a missing entry
        /// or a null Value gives an empty list.
        /// </summary>
        public List<Variable> GetVariableDeviceStateByPattern(string pattern, IObvariaElement el) {
            var list = new List<Variable>();
            if (string.IsNullOrEmpty(pattern))
                return list;

            // The first entry with the description wins when VaryaSNMPData holds duplicates.
            var elm = el.ObvariaSNMPData.Where(x => x.Description == pattern).FirstOrDefault();
            if (elm != null)
                if (elm.Value != null)
                    list.Add(new Variable(new ObjectIdentifier(el.OID + elm.Value)));
            return list;
        }

        /// <summary>
        /// List form of GetVariableDeviceStateByPattern: descriptions that don't match are skipped,
        /// so the result can be shorter than the input, and null or empty input gives an empty
        /// list.
        /// </summary>
        public List<Variable> GetVariableDeviceStateByPatternList(List<string> patternList, IObvariaElement el) {
            var list = new List<Variable>();
            if (patternList == null)
                return list;

            if (patternList.Any() == false)
                return list;

            foreach (var pattern in patternList) {
                var elm = el.ObvariaSNMPData.Where(x => x.Description == pattern).FirstOrDefault();
                if (elm != null)
                    if (elm.Value != null)
                        list.Add(new Variable(new ObjectIdentifier(el.OID + elm.Value)));
            }

            return list;
        }

        /// <summary>
        /// Connection probe: one Get of the unit's "FLU{id}_state" OID. Reply varbinds are passed
        /// back through list only on success. With no client, the response is marked as an error
        /// with the check-configuration text.
        /// </summary>
        public SNMPResponse AskForConnect(ref IList<Variable> list) {
            var response = new SNMPResponse();

            if (Communication != null) {
                // This Get is not retried; ForceConnect treats its first result as final.
                response = Communication.Get(GetVariableDeviceStateByPattern(string.Format("FLU{0}_state", CentralUnitId.ToString("D2")), this));
                if (!response.HasError)
                    list = response.Data;
            }
            else {
                // An error response is built instead of an exception, so ForceConnect handles a
                // missing client like a failed probe.
                response.HasError = true;
                response.ErrorException = new Exception(Translation.dictionary.Instance["Please check device configuration or cable connection"]);
            }

            return response;
        }

        /// <summary>
        /// Arms one area: a Set of 1 on the agent input bound to AreaEventNumber and area idx. The
        /// area's armed state is then read from the device and applied to the area and its
        /// detectors. Armed is logged only when the device reports armed.
        /// </summary>
        public void ArmPartition(int idx) {
            try {
                if (SNMPDevices == null) {
                    string detail = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, detail, DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + detail);
                    return;
                }

                if (currentAgent == null) {
                    string detail = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, detail, DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + detail);
                    return;
                }

                // Only the input for this exact area number is used; the all-areas input with area
                // 0 is not a fallback.
                var el = currentAgent.Inputs.Where(x => x.EventNumber == AreaEventNumber && x.AreaNumber == idx).FirstOrDefault();
                if (el != null) {
                    IList<Variable> responseVariables = new List<Variable>();
                    this.SendSetMessage(el.OID, true, ref responseVariables);
                    var area = GetAreaByNb((uint)idx);
                    DeviceLog log = null;
                    if (area != null) {
                        // The state comes from a read after the Set, so a command the unit ignored
                        // shows up as still disarmed and no Armed log is written.
                        var state = area.AskForAreaState();
                        if (state != null) {
                            Kernel.Instance.SetState(area, State.armed, state.Armed);
                            foreach (var child in area.AllAreaDetectors) {
                                var d = AppObjects.Instance.GetAppObjectById(child);
                                if (d != null) {
                                    Kernel.Instance.SetState(d, State.armed, state.Armed);
                                }
                            }
                            if (state.Armed)
                                log = new DeviceLog(LogType.Armed, area, area.Name, Translation.dictionary.Instance["armed"], DateTime.Now, true);
                        }

                        if (log != null)
                            Kernel.Instance.AddLog(log);
                    }
                }
                else {
                    // Without a matching input, the warning is attached to the area if it exists,
                    // otherwise to the unit.
                    var area1 = GetAreaByNb((uint)idx);
                    string name = area1 != null ? area1.Name : Name;
                    DeviceLog log = new DeviceLog(LogType.WARNING, area1 != null ? area1 : this, name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + AgentId.ToString() + " arm error " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ee) {
                // Any failure is logged as PartitionFailedToArm on the area when it can be found.
                var area = GetAreaByNb((uint)idx);
                string name = area != null ? area.Name : Name;
                DeviceLog log = new DeviceLog(LogType.PartitionFailedToArm, area != null ? area : this, name,
                                              Translation.dictionary.Instance["PartitionFailedToArm"] + " " + VaryaHelper.GetShortExceptionMessage(ee), DateTime.Now, true);
                Kernel.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error in arming partition with number " + idx.ToString() + " " + VaryaHelper.GetFullExceptionMessage(ee) + " ", ee);
            }
        }

        /// <summary>
        /// Disarms one area with a Set of 0 on the input for area idx, then applies the armed state
        /// read back from the device to the area and its detectors. Failures and missing inputs are
        /// logged as in ArmPartition.
        /// </summary>
        public void DisarmPartition(int idx) {
            try {

                if (SNMPDevices == null) {
                    string detail = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, detail, DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + detail);
                    return;
                }

                if (currentAgent == null) {
                    string detail = Translation.dictionary.Instance["Cannot find current SNMP Agent in configuration"];
                    DeviceLog log = new DeviceLog(LogType.WARNING, this, Name, detail, DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + detail);
                    return;
                }

                // Same input selection as ArmPartition; only the value sent differs.
                var el = currentAgent.Inputs.Where(x => x.EventNumber == AreaEventNumber && x.AreaNumber == idx).FirstOrDefault();
                if (el != null) {
                    IList<Variable> responseVariables = new List<Variable>();
                    this.SendSetMessage(el.OID, false, ref responseVariables);
                    var area = GetAreaByNb((uint)idx);
                    DeviceLog log = null;
                    if (area != null) {
                        var state = area.AskForAreaState();
                        if (state != null) {
                            Kernel.Instance.SetState(area, State.armed, state.Armed);

                            foreach (var child in area.AllAreaDetectors) {
                                var d = AppObjects.Instance.GetAppObjectById(child);
                                if (d != null) {
                                    Kernel.Instance.SetState(d, State.armed, state.Armed);
                                }
                            }
                            // Unlike ArmPartition, the Unarmed log is written whenever the read
                            // succeeds, even if the device still reports armed.
                            log = new DeviceLog(LogType.Unarmed, area, area.Name, Translation.dictionary.Instance["uarmed"], DateTime.Now, true);
                        }

                        if (log != null)
                            Kernel.Instance.AddLog(log);
                    }

                }
                else {
                    // A missing input is reported as a WARNING on the area if it exists, otherwise
                    // on the unit.
                    var area1 = GetAreaByNb((uint)idx);
                    string name = area1 != null ? area1.Name : Name;
                    DeviceLog log = new DeviceLog(LogType.WARNING, area1 != null ? area1 : this, name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    Kernel.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Varya SNMP Agent" + AgentId.ToString() + " disarm error " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ee) {
                var area = GetAreaByNb((uint)idx);
                string name = area != null ? area.Name : Name;
                DeviceLog log = new DeviceLog(LogType.PartitionFailedToDisarm, area != null ? area : this, name,
                                                Translation.dictionary.Instance["PartitionFailedToDisarm"] + " " + VaryaHelper.GetShortExceptionMessage(ee), DateTime.Now, true);
                Kernel.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error in disarming partition with number " + idx.ToString() + " " + VaryaHelper.GetFullExceptionMessage(ee) + " ", ee);
            }
        }
        #endregion

    }
}
