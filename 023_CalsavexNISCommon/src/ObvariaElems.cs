/*
 * Models Obvaria expander modules and their inputs as application elements whose state is read
 * over SNMP through the ObvariaCentralUnit above them. ObvariaExpander matches pushed state events
 * and polled responses against SNMP object names built from ExpanderId. It decodes the Integer32
 * reading into an ObvariaFLEState and passes the overvoltage, undervoltage, serial number and
 * tamper flags to the Kernel singleton through SetElemState, which logs only real transitions.
 * ObvariaInput does the same for one raw input value and, depending on EventNumber, may also drive
 * a damage, sabotage or alarm state. ObvariaExpander.SetConnectedState passes connection state
 * down to descendants that implement IObvariaElement, while ObvariaIODeviceInput only holds
 * settings copied from JSON.
 */
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using Obvaria.States;
using IntegrationsCommunication.SNMP;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Translation;
using Utilities;
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// An expander module below an Obvaria central unit. All SNMP object names it accepts are
    /// derived from ExpanderId, so changing ExpanderId changes which ObvariaOID entries and which
    /// incoming state events this expander answers to.
    /// </summary>
    [Serializable]
    public class ObvariaExpander : SystemElem, IObvariaElement, INotifyStateAndElement, IObvariaDevice, IUndeletableElement
    {
        /// <summary>
        /// Formatted with "D2" into every object name this class builds, for example 3 gives
        /// "FLE03_state". Values of 100 or more produce three digits, for example 123 gives
        /// "FLE123_state".
        /// </summary>
        public int ExpanderId { get; set; }
        /// <summary>
        /// GetVoltage uses the first entry whose Description equals the voltage name.
        /// ObvariaOIDStates returns every entry whose Description equals the state name.
        /// </summary>
        public List<ObvariaOID> ObvariaSNMPData { get; set; }
        public long ObvariaDeviceId { get; set; }
        /// <summary>
        /// This is set outside the constructors shown here, and the same holds for ObvariaSNMPData,
        /// which GetVoltage and ObvariaOIDStates enumerate without a null check.
        /// </summary>
        public ObvariaElementType ObvariaElement { get; set; }
        /// <summary>
        /// ExpanderType, SerialNumber and Bypass are copied from JSON by the three-argument
        /// constructor. FluNumber is set by neither constructor.
        /// </summary>
        public int ExpanderType { get; set; }
        public string SerialNumber { get; set; }
        public int FluNumber { get; set; }
        public int Bypass { get; set; }

        /// <summary>
        /// Rebuilt on every read, so it always follows the current ExpanderId. XmlIgnore keeps it
        /// out of serialized configuration.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                // These names must match ObvariaOID.Description exactly. ExpanderId is padded to
                // two digits, for example 3 gives "FLE03_state".
                return new List<string>
                {
                    String.Format("FLE{0}_state", ExpanderId.ToString("D2")),
                    String.Format("FLE{0}_voltage", ExpanderId.ToString("D2")),
                    String.Format("FLE{0}_current", ExpanderId.ToString("D2"))
                };
            }
        }

        /// <summary>
        /// Each access walks the whole descendant tree again through GetAllExpanderChildren, so
        /// Inputs, Outputs, Relays and SetConnectedState each cost one full walk.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IList<AppObject> AllExpanderChildren
        {
            get { return GetAllExpanderChildren(Id); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<long> Inputs
        {
            // Filters by runtime type, so ObvariaExpanderInput elements count at any depth and
            // plain ObvariaInput elements do not. ToList takes a snapshot of the ids at the moment
            // of the call.
            get { return (from x in AllExpanderChildren.OfType<ObvariaExpanderInput>() select x.Id).ToList(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<long> Outputs
        {
            get { return (from x in AllExpanderChildren.OfType<ObvariaExpanderOutput>() select x.Id).ToList(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<long> Relays
        {
            get { return (from x in AllExpanderChildren.OfType<ObvariaExpanderRelay>() select x.Id).ToList(); }
        }

        /// <summary>
        /// Depth-first and pre-order: each child is added before its own descendants. For example,
        /// input A with child B, followed by relay C, yields A, B, C, with siblings in the order
        /// GetAppObjectsForParentId returns them. A leaf yields an empty list. Parent links must
        /// form a tree, because the recursion follows them without limit.
        /// </summary>
        private List<AppObject> GetAllExpanderChildren(long parentId)
        {
            var children = new List<AppObject>();
            // GetAppObjectsForParentId supplies only direct children, and the recursive call below
            // adds the deeper levels.
            foreach (AppObject child in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(parentId))
            {
                children.Add(child);
                children.AddRange(GetAllExpanderChildren(child.Id));
            }
            return children;
        }

        /// <summary>
        /// The base log types come first, followed by the voltage, serial number, damage, tamper,
        /// script output and sabotage types that this class can write.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<LogType>();
                res.AddRange(base.PossibleLogTypes);
                res.Add(LogType.overvoltage);
                res.Add(LogType.undervoltage);
                res.Add(LogType.end_overvoltage);
                res.Add(LogType.voltage);
                res.Add(LogType.end_undervoltage);
                res.Add(LogType.wrong_serial_number);
                res.Add(LogType.wrong_serial_number_restored);
                res.Add(LogType.damage);
                res.Add(LogType.end_damage);
                res.Add(LogType.tamper);
                res.Add(LogType.end_tamper);
                res.Add(LogType.script_output_command);
                res.Add(LogType.sabotage);
                res.Add(LogType.end_sabotage);
                return res;
            }
        }

        /// <summary>
        /// The voltage order comes before the base orders. It is the only order DoCommand acts on.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var res = new List<Order>{ new Order(OrderKind.voltage) };
                res.AddRange(base.PossibleOrders);
                return res;
            }
        }

        /// <summary>
        /// Any order other than voltage is ignored here and is not passed on to the base class.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (order.Kind == OrderKind.voltage)
                GetVoltage();
        }

        /// <summary>
        /// Reads the voltage on demand. It finds the voltage OID, climbs ParentId links to the
        /// ObvariaCentralUnit, builds the request with GetVariableDeviceStateByPattern, sends it
        /// and adds a voltage DeviceLog to the Kernel. Every exception, including an SNMP error
        /// response, becomes a script_output_command log plus a file entry, so callers of DoCommand
        /// never see it.
        /// </summary>
        private void GetVoltage()
        {
            try
            {
                // Only the first matching OID is used. With no match, the else branch logs "No
                // event assigned" and sends no request.
                var oid = ObvariaSNMPData.Where(x => x.Description == String.Format("FLE{0}_voltage", ExpanderId.ToString("D2"))).FirstOrDefault();
                if (oid != null)
                {
                    // Starts at the direct parent and keeps climbing, so the expander may sit
                    // below intermediate elements under the central unit.
                    AppObject device = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
                    while (!(device is ObvariaCentralUnit)) device = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)device).ParentId);
                    if (device != null)
                    {
                        // The name followed by the description, for example "Exp1" and
                        // "FLE03_voltage" give "Exp1FLE03_voltage". It is passed to SendMessage
                        // together with the request variables.
                        string data = Name + oid.Description;
                        SNMPResponse snmpResponse = (device as ObvariaCentralUnit).SendMessage((device as ObvariaCentralUnit).GetVariableDeviceStateByPattern(oid.Description, this), data);
                        // The error is rethrown so that the catch block below writes both logs.
                        if (snmpResponse.HasError)
                            throw snmpResponse.ErrorException;
                        else if (snmpResponse.Data != null && snmpResponse.Data.Any())
                        {
                            // Only the first returned variable is read. An empty response writes
                            // no log at all.
                            Variable var = snmpResponse.Data.FirstOrDefault();
                            if (var != null)
                            {
                                if (var.Data == null)
                                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                                // Integer32 and SNMP Null are the only types accepted. Any other
                                // type, for example OctetString, goes to the catch block with the
                                // received type name in the message.
                                if (!(var.Data is Integer32) && !(var.Data is Null)) throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": " + "Integer32" + " " + Translation.dictionary.Instance["Received data type"] + ": " + var.Data.GetType().Name);
                                // An SNMP Null reads as 0. Otherwise the reading is the raw
                                // Integer32 value, logged in millivolts, for example 12450 becomes
                                // "Voltage: 12450 mV".
                                int voltage = var.Data is Null ? 0 : (var.Data as Integer32).ToInt32();
                                string message = String.Format(Translation.dictionary.Instance["Voltage"] + ": {0} mV", voltage);
                                DeviceLog log = new DeviceLog(LogType.voltage, this, Name, message, System.DateTime.Now, true);
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                            }
                        }
                    }
                }
                else
                {
                    // A missing voltage OID is reported to the Kernel log and to the file without
                    // raising an exception.
                    DeviceLog log = new DeviceLog(LogType.script_output_command, this, Name, Translation.dictionary.Instance["No event assigned"], System.DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("Obvaria Expander Voltage error " + Name + " " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception er)
            {
                // The device log gets ObvariaHelper's short message, while the file gets the full
                // message with inner exceptions.
                DeviceLog log = new DeviceLog(LogType.script_output_command, this, Name, Translation.dictionary.Instance["Error"] + " " + ObvariaHelper.GetShortExceptionMessage(er), System.DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error on get voltage " + Name + " " + ObvariaHelper.GetFullExceptionMessage(er) + " ", er);
            }
        }

        /// <summary>
        /// Starts from the base states, removes alarmProgram (List.Remove drops only its first
        /// occurrence) and appends the voltage, serial number, tamper, damage and sabotage states.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var res = new List<State>();
                res.AddRange(base.PossibleStates);
                res.Remove(State.alarmProgram);
                res.Add(State.undervoltage);
                res.Add(State.overvoltage);
                res.Add(State.wrongSerialNumber);
                res.Add(State.tamper);
                res.Add(State.damage);
                res.Add(State.sabotage);
                return res;
            }
        }

        /// <summary>
        /// Returns every entry named FLEnn_state for this ExpanderId, which may be none. The list
        /// is new, but its items are the same ObvariaOID objects held in ObvariaSNMPData.
        /// </summary>
        public List<ObvariaOID> ObvariaOIDStates()
        {
            var res = new List<ObvariaOID>();
            foreach (var oid in ObvariaSNMPData)
            {
                if (oid.Description == String.Format("FLE{0}_state", ExpanderId.ToString("D2")))
                    res.Add(oid);
            }
            return res;
        }

        public event EventHandler<ObvariaStateEvent> OnStateChanged;

        public event System.EventHandler OnEventChanged;

        /// <summary>
        /// Handles a pushed state event. An event for another OID is ignored. A complete event for
        /// this expander first marks it connected, then decodes the value and updates overvoltage,
        /// undervoltage, wrongSerialNumber and tamper in that order. Any exception marks this
        /// expander and its IObvariaElement descendants disconnected and is written to file.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            string logData = Name;
            try
            {
                // Checked before the description match, so a null Response disconnects this
                // expander even when the event belongs to another object.
                if (e.Response == null)
                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                if (e.Request.Description == String.Format("FLE{0}_state", ExpanderId.ToString("D2")))
                {
                    logData = Name + e.Request.Description;
                    // Incomplete events are ignored and do not change the connection state.
                    if (e.IsComplete)
                    {
                        // Marks only this expander connected, unlike SetConnectedState(true),
                        // which also updates descendants.
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                        Variable variable = e.Response.FirstOrDefault();
                        if (variable != null)
                        {
                            if (variable.Data == null)
                                throw new Exception(Translation.dictionary.Instance["NoData"]);
                            if (!(variable.Data is Integer32) && !(variable.Data is Null))
                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": " + "Integer32" + " " + Translation.dictionary.Instance["Received data type"] + ": " + variable.Data.GetType().Name);
                            // An SNMP Null is passed to ObvariaFLEState as 0, the same as a real 0
                            // reading.
                            ObvariaFLEState state = new ObvariaFLEState(variable.Data is Null ? 0 : (variable.Data as Integer32).ToInt32());
                            if (state != null)
                            {
                                SetElemState(this, State.overvoltage, state.Overvoltage, LogType.overvoltage, Translation.dictionary.Instance["Overvoltage"], LogType.end_overvoltage, Translation.dictionary.Instance["End of overvoltage"]);
                                SetElemState(this, State.undervoltage, state.Undervoltage, LogType.undervoltage, Translation.dictionary.Instance["Undervoltage"], LogType.end_undervoltage, Translation.dictionary.Instance["End of Undervoltage"]);
                                SetElemState(this, State.wrongSerialNumber, state.SNNotOk, LogType.wrong_serial_number, Translation.dictionary.Instance["WrongSerialNumber"], LogType.wrong_serial_number_restored, Translation.dictionary.Instance["WrongSerialNumberRestored"]);
                                // Either tamper flag raises the single tamper state, and both
                                // flags must clear before end_tamper is logged. The log texts use
                                // the Sabotage translation keys, while the state and the log types
                                // are tamper.
                                if (state.AccTamper || state.IrTamper)
                                {
                                    SetElemState(this, State.tamper, true, LogType.tamper, Translation.dictionary.Instance["Sabotage"], LogType.end_tamper, Translation.dictionary.Instance["End of sabotage"]);
                                }
                                else
                                {
                                    SetElemState(this, State.tamper, false, LogType.tamper, Translation.dictionary.Instance["Sabotage"], LogType.end_tamper, Translation.dictionary.Instance["End of sabotage"]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + logData + " ", er);
            }
        }

        /// <summary>
        /// Polls the expander state synchronously through the root element. If the root is not an
        /// ObvariaCentralUnit, it returns the default ObvariaFLEState unchanged. Network errors are
        /// retried up to ObvariaHelper.MaxAttempts times with a pause between tries. Any other SNMP
        /// error disconnects the expander, pauses once and returns null. SocketException and
        /// SharpSnmpLib timeouts reach the caller, and other exceptions give null.
        /// </summary>
        public ObvariaFLEState AskForFLEState()
        {
            ObvariaFLEState result = new ObvariaFLEState();
            try
            {
                AppObject device = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.FindRoot(this);
                if (device != null)
                {
                    if (device is ObvariaCentralUnit)
                    {
                        // Empty here, whereas GetVoltage passes the name followed by the
                        // description.
                        string data = "";
                        List<Variable> script = (device as ObvariaCentralUnit).GetVariableDeviceStateByPattern(String.Format("FLE{0}_state", ExpanderId.ToString("D2")), this);
                        // i advances only on errors, and a success sets it to MaxAttempts so the
                        // loop ends. For example, with MaxAttempts 3, two network failures and
                        // then a success send three requests; three network failures throw after
                        // two pauses. After a network failure, a later success with no data
                        // returns null rather than the default state.
                        for (int i = 0; i < ObvariaHelper.MaxAttempts; )
                        {
                            var snmpResponse = (device as ObvariaCentralUnit).SendMessage(script, data);
                            if (snmpResponse.HasError)
                            {
                                i++;
                                if (snmpResponse.IsAnyNetworkException())
                                {
                                    result = null;
                                    if (i == ObvariaHelper.MaxAttempts)
                                    {
                                        // Whether this reaches the caller depends on its type.
                                        // SocketException and TimeoutException are rethrown by the
                                        // catch blocks below; anything else is logged and gives
                                        // null.
                                        throw snmpResponse.ErrorException;
                                    }
                                    Thread.Sleep((device as ObvariaCentralUnit).AskStateTimeoutInSecounds());
                                }
                                else
                                {
                                    result = null;
                                    SetConnectedState(false);
                                    Thread.Sleep((device as ObvariaCentralUnit).AskStateTimeoutInSecounds());
                                    return result;
                                }
                            }
                            else
                            {
                                // Ends the loop after this pass, whether or not data came back.
                                i = ObvariaHelper.MaxAttempts;
                                SetConnectedState(true);
                                if (snmpResponse.Data != null && snmpResponse.Data.Any())
                                {
                                    var variable = snmpResponse.Data.FirstOrDefault();
                                    if (variable != null)
                                    {
                                        if (variable.Data == null)
                                            throw new Exception(Translation.dictionary.Instance["NoData"]);
                                        if (!(variable.Data is Integer32) && !(variable.Data is Null))
                                            throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": " + "Integer32" + " " + Translation.dictionary.Instance["Received data type"] + ": " + variable.Data.GetType().Name);
                                        result = new ObvariaFLEState(variable.Data is Null ? 0 : (variable.Data as Integer32).ToInt32());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (SocketException)
            {
                // Rethrown unchanged. This catch block does not touch the connection state.
                throw;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                throw;
            }

            catch (Exception er)
            {
                // NoData, UnexpectedDataType and every other failure not rethrown above give null
                // and disconnect the expander together with its IObvariaElement descendants.
                result = null;
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria AskForFLEState " + Name + " ", er);
            }
            return result;
        }


        /// <summary>
        /// A log is written only on a real transition: HasActive must differ from val, and the
        /// Kernel must report a change. When they already agree, the state is still written, which
        /// keeps the Kernel in step without logging. For example, with overvoltage active, val true
        /// writes no log, and a later val false writes one end_overvoltage log.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            if (HasActive(s) != val)
            { // проверяем не обработато ли уже состояние
                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val))
                { // изменяем состояние и проверяем что изменилось - значит событие реальное
                    AddLog(ao, val, begin, beginText, end, endText);
                }
            }
            else
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val);
        }
        /// <summary>
        /// val selects between the begin and end log type and text. The log carries ao's name,
        /// which need not be this element's name.
        /// </summary>
        private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            DeviceLog log = null;
            if (val) // сработало событие
                log = new DeviceLog(begin, ao, ao.Name, beginText, System.DateTime.Now, true);
            else // перестало работать событие
                log = new DeviceLog(end, ao, ao.Name, endText, System.DateTime.Now, true);
            if (log != null)
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
        }

        public void SetConnectedState(bool val)
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
            // Connection state spreads to all descendants that implement IObvariaElement. Other
            // child types keep their own state.
            foreach (var child in AllExpanderChildren)
            {
                if (child is IObvariaElement)
                    (child as IObvariaElement).SetConnectedState(val);
            }
        }

        /// <summary>
        /// Parameterless constructor for serialization. ExpanderId stays 0 and ObvariaSNMPData
        /// stays null until they are set from outside.
        /// </summary>
        public ObvariaExpander() : base()
        {

        }

        /// <summary>
        /// ObvariaSNMPData, ObvariaElement and FluNumber keep their defaults and must be set
        /// afterwards.
        /// </summary>
        public ObvariaExpander(string name, long parentId, ObvariaJSONExpander jsonExpander) : base(name, parentId)
        {
            ExpanderId = jsonExpander.ExpanderId;
            ExpanderType = jsonExpander.ExpanderType;
            SerialNumber = jsonExpander.ExpanderSerialNumber;
            Bypass = jsonExpander.Bypass;
        }

        public string OID { get; set; }
        public string DeviceType { get; set; }
    }


    /// <summary>
    /// A single raw input addressed by ParentDeviceType, ParentDeviceNumber and Nb. The value it
    /// reads drives the on state and, depending on EventNumber, one more state.
    /// </summary>
    [Serializable]
    public class ObvariaInput : Input, IObvariaIOR, IObvariaElement, INotifyStateAndElement, IUndeletableElement
    {
        /// <summary>
        /// Used as the prefix of the SNMP object name. Neither constructor in this class sets it.
        /// </summary>
        public string ParentDeviceType { get; set; }
        public List<ObvariaOID> ObvariaSNMPData { get; set; }
        public long ObvariaDeviceId { get; set; }
        public ObvariaElementType ObvariaElement { get; set; }
        public long ParentDeviceNumber { get; set; }
        public int EventNumber { get; set; }
        public int AreaNumber { get; set; }
        public int Negation { get; set; }

        /// <summary>
        /// One name built from ParentDeviceType, ParentDeviceNumber and Nb, with both numbers
        /// padded to two digits. For example, "FLE", 3 and 7 give "FLE03_inp07_raw".
        /// RaiseStateChanged and AskForInputState build the same string, so all three places must
        /// change together.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                return new List<string>
                {
                    String.Format("{0}{1}_inp{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2"))
                };
            }
        }

        public ObvariaInput() : base()
        {

        }

        /// <summary>
        /// Follows the same transition rule as ObvariaExpander.SetElemState. In addition, when
        /// alarm really turns on, alarmProgram is set true on this element. Turning alarm off does
        /// not clear alarmProgram here.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            if (HasActive(s) != val)
            { // проверяем не обработато ли уже состояние
                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val))
                { // изменяем состояние и проверяем что изменилось - значит событие реальное
                    AddLog(ao, val, begin, beginText, end, endText);
                    if (s == State.alarm)
                    {
                        if (val)
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, val);
                    }
                }
            }
            else
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val);
        }
        private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            DeviceLog log = null;

            if (val) // сработало событие
                log = new DeviceLog(begin, ao, ao.Name, beginText, System.DateTime.Now, true);
            else // перестало работать событие
                log = new DeviceLog(end, ao, ao.Name, endText, System.DateTime.Now, true);
            if (log != null)
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
        }

        /// <summary>
        /// Every value updates the on state. EventNumber then selects at most one more state driven
        /// by the same value: 141 drives damage, 84 drives sabotage, 80 drives alarm, and any other
        /// number drives nothing more. Both texts come from GetEventDescription with the current
        /// val, so within one call the begin and end texts are identical.
        /// </summary>
        public void SetInputState(int val)
        {
            SetElemState(this, State.on, Tools.IntToBool(val), LogType.alarm_on, Translation.dictionary.Instance["Input on"], LogType.alarm_off, Translation.dictionary.Instance["Input off"]);

            if (EventNumber == 141)
            {
                SetElemState(this, State.damage, Tools.IntToBool(val), LogType.damage, ObvariaHelper.GetEventDescription(EventNumber, val, ""), LogType.end_damage, ObvariaHelper.GetEventDescription(EventNumber, val, ""));
            }
            else if (EventNumber == 84)
            {
                SetElemState(this, State.sabotage, Tools.IntToBool(val), LogType.sabotage, ObvariaHelper.GetEventDescription(EventNumber, val, ""), LogType.end_sabotage, ObvariaHelper.GetEventDescription(EventNumber, val, ""));
            }
            else if (EventNumber == 80)
            {
                SetElemState(this, State.alarm, Tools.IntToBool(val), LogType.alarm_program_start, ObvariaHelper.GetEventDescription(EventNumber, val, ""), LogType.alarm_program_end, ObvariaHelper.GetEventDescription(EventNumber, val, ""));
            }
        }

        /// <summary>
        /// Handles a pushed event for this raw input. When the event is complete, it sets connected
        /// unless that state is already active and applies the value through SetInputState.
        /// Afterwards, any active alarm sets alarmProgram, even if the alarm was already active
        /// before this event. Errors disconnect only this input, because
        /// ObvariaInput.SetConnectedState has no children to update.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            string logData = Name;
            try
            {
                // Checked before the description match, so a null Response disconnects this input
                // even when the event belongs to another object.
                if (e.Response == null)
                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                if (e.Request.Description == String.Format("{0}{1}_inp{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")))
                {
                    logData = Name + e.Request.Description;
                    if (e.IsComplete)
                    {
                        // Inside the IsComplete branch, so the value written is always the one for
                        // true.
                        if (!HasActive(State.connected))
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(e.IsComplete));
                        Variable variable = e.Response.FirstOrDefault();
                        if (variable != null)
                        {
                            if (variable.Data == null)
                                throw new Exception(Translation.dictionary.Instance["NoData"]);
                            if (!(variable.Data is Integer32) && !(variable.Data is Null))
                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": " + "Integer32" + " " + Translation.dictionary.Instance["Received data type"] + ": " + variable.Data.GetType().Name);
                            // An SNMP Null becomes 0 and is handled exactly like a real 0 reading.
                            int data = variable.Data is Null ? 0 : (variable.Data as Integer32).ToInt32();
                            SetInputState(data);
                            if (HasActive(State.alarm))
                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, true);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + logData + " ", er);
            }
        }

        /// <summary>
        /// This version writes only this element, with no children to update.
        /// </summary>
        public virtual void SetConnectedState(bool val)
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
        }

        /// <summary>
        /// Nullable EventNumber and AreaNumber from the JSON fall back to 0, and an EventNumber of
        /// 0 makes SetInputState drive only the on state.
        /// </summary>
        public ObvariaInput(string name, long parentId, ObvariaJSONInput jsonInput) : base(name, jsonInput.InputNumber, parentId)
        {
            EventNumber = jsonInput.EventNumber.HasValue ? jsonInput.EventNumber.Value : 0;
            AreaNumber = jsonInput.AreaNumber.HasValue ? jsonInput.AreaNumber.Value : 0;
            Negation = jsonInput.Negation;
        }

        public string OID { get; set; }

        /// <summary>
        /// Uses the same retry and error scheme as ObvariaExpander.AskForFLEState but returns the
        /// raw integer. It returns null on failure, when the root is not an ObvariaCentralUnit or
        /// when no data comes back. File entries use the label AskForFLUState.
        /// </summary>
        public int? AskForInputState()
        {
            int? result = null;
            try
            {
                AppObject device = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.FindRoot(this);
                if (device != null)
                {
                    if (device is ObvariaCentralUnit)
                    {
                        string data = "";
                        List<Variable> script = (device as ObvariaCentralUnit).GetVariableDeviceStateByPattern(String.Format("{0}{1}_inp{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")), this);
                        for (int i = 0; i < ObvariaHelper.MaxAttempts; )
                        {
                            var snmpResponse = (device as ObvariaCentralUnit).SendMessage(script, data);
                            if (snmpResponse.HasError)
                            {
                                i++;
                                if (snmpResponse.IsAnyNetworkException())
                                {
                                    result = null;
                                    if (i == ObvariaHelper.MaxAttempts)
                                    {
                                        throw snmpResponse.ErrorException;
                                    }
                                    Thread.Sleep((device as ObvariaCentralUnit).AskStateTimeoutInSecounds());
                                }
                                else
                                {
                                    result = null;
                                    SetConnectedState(false);
                                    Thread.Sleep((device as ObvariaCentralUnit).AskStateTimeoutInSecounds());
                                    return result;
                                }
                            }
                            else
                            {
                                i = ObvariaHelper.MaxAttempts;
                                SetConnectedState(true);
                                if (snmpResponse.Data != null && snmpResponse.Data.Any())
                                {
                                    var variable = snmpResponse.Data.FirstOrDefault();
                                    if (variable != null)
                                    {
                                        if (variable.Data == null)
                                            throw new Exception(Translation.dictionary.Instance["NoData"]);
                                        if (!(variable.Data is Integer32) && !(variable.Data is Null))
                                            throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": " + "Integer32" + " " + Translation.dictionary.Instance["Received data type"] + ": " + variable.Data.GetType().Name);
                                        result = (variable.Data is Null ? 0 : (variable.Data as Integer32).ToInt32());
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (SocketException)
            {
                throw;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                throw;
            }

            catch (Exception er)
            {
                result = null;
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria AskForFLUState " + Name + " ", er);
            }
            return result;
        }

        /// <summary>
        /// This class's own log types are listed before the base ones.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<LogType> { LogType.lost_input_connection_is_restored, LogType.lost_input_connection, LogType.alarm_off, LogType.alarm_on, LogType.end_damage, LogType.damage, LogType.sabotage, LogType.script_output_command, LogType.end_sabotage };
                res.AddRange(base.PossibleLogTypes);
                return res;
            }
        }

        internal override void DoCommand(Order order)
        {

        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var res = new List<Order>();
                res.AddRange(base.PossibleOrders);
                return res;
            }
        }

        /// <summary>
        /// on, alarm, damage and sabotage come first, followed by the base states.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var res = new List<State> { State.on, State.alarm, State.damage, State.sabotage };
                res.AddRange(base.PossibleStates);
                return res;
            }
        }

        /// <summary>
        /// Returns the stored list itself without filtering, unlike the expander version, so a
        /// caller that changes the list changes this element's data.
        /// </summary>
        public List<ObvariaOID> ObvariaOIDStates()
        {
            return ObvariaSNMPData;
        }

        public event EventHandler<ObvariaStateEvent> OnStateChanged;

        public event System.EventHandler OnEventChanged;

        public bool ConnectElement(ref IList<Variable> list)
        {
            return true;
        }
    }

    /// <summary>
    /// Holds input settings taken from ObvariaJSONInputIODevice. It has no state handling or SNMP
    /// access of its own.
    /// </summary>
    [Serializable]
    public class ObvariaIODeviceInput : IComparable
    {
        public ObvariaIODeviceInput()
        {

        }
        public string ParentDeviceType { get; set; }
        public int ParentDeviceNumber { get; set; }
        public int EventNumber { get; set; }
        public int AreaNumber { get; set; }
        public int Negation { get; set; }

        public string OID { get; set; }

        /// <summary>
        /// A missing EventNumber or AreaNumber defaults to 0, and ObjectId is copied into OID.
        /// ParentDeviceType and ParentDeviceNumber are left unset.
        /// </summary>
        public ObvariaIODeviceInput(ObvariaJSONInputIODevice jsonIODevice)
        {
            EventNumber = jsonIODevice.EventNumber.HasValue ? jsonIODevice.EventNumber.Value : 0;
            AreaNumber = jsonIODevice.AreaNumber.HasValue ? jsonIODevice.AreaNumber.Value : 0;
            Negation = jsonIODevice.Negation;
            OID = jsonIODevice.ObjectId;
        }

        public int CompareTo(object obj)
        {
            return 1;
        }
    }

    /// <summary>
    /// Every override returns or calls the ObvariaInput version. ObvariaExpander.Inputs selects
    /// elements by this type.
    /// </summary>
    [Serializable]
    public class ObvariaExpanderInput : ObvariaInput
    {
        public ObvariaExpanderInput() : base()
        {

        }
        public ObvariaExpanderInput(string name, long parent, ObvariaJSONInput jsonIODevice) : base(name, parent, jsonIODevice)
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                return base.PossibleLogTypes;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
        }

        internal override void DoCommand(Order order)
        {
            base.DoCommand(order);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return base.PossibleStates;
            }
        }
    }
}
