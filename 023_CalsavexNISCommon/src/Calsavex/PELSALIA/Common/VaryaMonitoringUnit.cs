/*
 * Models a monitoring unit that sits below a VaryaCentralUnit and learns its condition over SNMP
 * through that unit. Its SNMP objects are named from MonitoringUnitId padded to two digits, such
 * as FLM03_state and FLM03_voltage. AskForFLMState polls the state object directly.
 * RaiseStateChanged handles replies that arrive as events, decoding the state value and pushing
 * each flag into the shared Kernel singleton through SetElemState, which logs only real
 * transitions. A voltage order queries the voltage object and writes the reading to the kernel
 * log. The AppObjects singleton is used to find the central unit above this element, and
 * VaryaSNMPData must be set before GetVoltage or VaryaOIDStates runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Obvaria.States;
using Obvaria.Configuration;
using Obvaria.Interfaces;
using Obvaria.Events;
using IntegrationsCommunication.SNMP;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Logs.Enum;
using System.Threading;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class VaryaMonitoringUnit : SystemElem, IObvariaElement, Varya.Interfaces.IVaryaElement, INotifyStateAndElement, IObvariaDevice, IObvariaNetworkDevice, IUndeletableElement
    {
        public int MonitoringUnitId { get; set; }

        /// <summary>
        /// Finds the root element. When that root is a VaryaCentralUnit, returns the ids of its
        /// detectors whose MonitoringUnitId equals this element's Id; otherwise returns an empty
        /// list.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public IEnumerable<long> AllFLMDetectors
        {
            get
            {
                var flm_detectors = new List<long>();
                var parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.FindRoot(this);

                if (parent != null && parent is VaryaCentralUnit)
                {
                    flm_detectors = ((VaryaCentralUnit)parent).AllDetectors.Where(x => x.MonitoringUnitId == Id).Select(x => x.Id).ToList();
                }

                return flm_detectors;
            }
        }

        public int FluNumber { get; set; }

        public string SerialNumber { get; set; }

        public long VaryaDeviceId { get; set; }

        // IObvariaElement under its Obvaria names, for the callers that reach this element through it.
        long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
        Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }

        public ObvariaElementType VaryaElement { get; set; }

        public string IP { get; set; }

        public int Port { get; set; }

        public int MonitoringUnitRS485Address { get; set; }

        public int MonitoringUnitPreferedCom { get; set; }

        public int MonitoringUnitMode { get; set; }

        public int MonitoringUnitReceive { get; set; }

		public int MonitoringUnitBypass { get; set; }

        #region Variables
        public event EventHandler<ObvariaStateEvent> OnStateChanged;
        public event EventHandler OnEventChanged;
        #endregion

        #region Functions

        /// <summary>
        /// Logs only when the requested value differs from HasActive and the kernel's SetState
        /// returns true. When the value already matches, SetState is still called but nothing is
        /// logged. For example, if damage is already active and val is true, the call is repeated
        /// silently.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, Logs.Enum.LogType begin, string beginText, Logs.Enum.LogType end, string endText)
        {
            if (HasActive(s) != val)
            {
                if (SingletonBase<Kernel, KernelFactory>.Instance.SetState(ao, s, val))
                    AddLog(ao, val, begin, beginText, end, endText);
            }
            else
            {
                SingletonBase<Kernel, KernelFactory>.Instance.SetState(ao, s, val);
            }
        }

        /// <summary>
        /// Uses the begin log type and text when val is true, and the end type and text when it is
        /// false, stamped with the current local time.
        /// </summary>
        private void AddLog(AppObject ao, bool val, Logs.Enum.LogType begin, string beginText, Logs.Enum.LogType end, string endText)
        {
            DeviceLog log = null;
            if (val)
                log = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now, true);
            else
                log = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now, true);
            if (log != null)
                SingletonBase<Kernel, KernelFactory>.Instance.AddLog(log);
        }

        /// <summary>
        /// Returns the decoded state, or null after a failed poll. If the root is not a
        /// VaryaCentralUnit, it returns the default ObvariaFLMState created here without sending
        /// anything.
        /// </summary>
        public ObvariaFLMState AskForFLMState()
        {
            var state = new ObvariaFLMState();
            try
            {
                var parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.FindRoot(this);
                if (parent != null && parent is VaryaCentralUnit)
                {
                    var username = "";
                    // The pattern is FLM followed by MonitoringUnitId formatted with D2. Id 3
                    // gives FLM03_state, while id 123 gives FLM123_state, because D2 only pads and
                    // never truncates.
                    var vars = ((VaryaCentralUnit)parent).GetVariableDeviceStateByPattern(String.Format("FLM{0}_state", MonitoringUnitId.ToString("D2")), this);
                    int attempts = 0;
                    // Only network exceptions are retried. Each one costs an attempt and a wait of
                    // the central unit's AskStateTimeout before the next send.
                    while (attempts < VaryaHelper.MaxAttempts)
                    {
                        var response = ((VaryaCentralUnit)parent).SendMessage(vars, username);
                        if (response.HasError)
                        {
                            attempts++;
                            if (response.IsAnyNetworkException())
                            {
                                state = null;
                                // On the last attempt the stored exception is thrown. A
                                // SocketException or SNMP TimeoutException reaches the caller; any
                                // other type is caught below, marks the unit disconnected and
                                // returns null.
                                if (attempts == VaryaHelper.MaxAttempts)
                                    throw response.ErrorException;
                                else
                                    Thread.Sleep(((VaryaCentralUnit)parent).AskStateTimeout);
                                continue;
                            }
                            else
                            {
                                // A non-network error is not retried: the unit is marked
                                // disconnected, the method waits once, then returns null.
                                state = null;
                                SetConnectedState(false);
                                Thread.Sleep(((VaryaCentralUnit)parent).AskStateTimeout);
                                return state;
                            }
                        }
                        else
                        {
                            // Setting attempts to the maximum ends the loop after this pass, so
                            // one good reply is enough.
                            attempts = VaryaHelper.MaxAttempts;
                            SetConnectedState(true);
                            if (response.Data != null)
                            {
                                var data = response.Data.FirstOrDefault();
                                if (data != null)
                                {
                                    if (data.Data == null)
                                        throw new Exception(Translation.dictionary.Instance["NoData"]);
                                    // Any value that is not Integer32 throws with the received
                                    // type's name. The generic catch then marks the unit
                                    // disconnected, and the method returns whatever state held at
                                    // that point.
                                    if (!(data.Data is Integer32))
                                    {
                                        var typeText = Translation.dictionary.Instance["UnknownDataType"];
                                        Type type = data.Data.GetType();
                                        if (type != null)
                                            typeText = type.Name;
                                        throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeText);
                                    }
                                    state = new ObvariaFLMState(data.Data is Lextm.SharpSnmpLib.Null ? 0 : ((Integer32)data.Data).ToInt32());
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw ex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                SetConnectedState(false);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Varya AskForFLUState " + Name + " ", ex);
            }
            return state;
        }

        /// <summary>
        /// Handles an SNMP reply event. A complete reply to FLMnn_mode only marks the unit
        /// connected. A complete reply to FLMnn_state is decoded into ObvariaFLMState, and its
        /// flags are applied through SetElemState, which logs begin and end events.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            // Used only in the error log, and extended with the request description for mode
            // replies.
            var name = Name;
            try
            {
                if (e.Response == null)
                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                // After a complete mode reply, execution falls through to the state check below.
                // That check cannot match, because the two descriptions differ.
                if (e.Request.Description == String.Format("FLM{0}_mode", MonitoringUnitId.ToString("D2")))
                {
                    name = Name + e.Request.Description;
                    if (e.IsComplete)
                    {
                        var state = SingletonBase<Kernel, KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                    }
                    else
                    {
                        // An incomplete mode reply changes nothing, and the unit is not marked
                        // disconnected.
                        return;
                    }
                }
                if (e.Request.Description == String.Format("FLM{0}_state", MonitoringUnitId.ToString("D2")))
                {
                     // An incomplete state reply is ignored in the same way.
                     if(e.IsComplete)
                    { 
                    var state = SingletonBase<Kernel, KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                    var data = e.Response.FirstOrDefault();
                    if (data != null)
                    {
                        if (data.Data == null)
                            throw new Exception(Translation.dictionary.Instance["NoData"]);
                        ObvariaFLMState varyaFLMstate;
                        if (!(data.Data is Integer32))
                        {
                            var typeText = Translation.dictionary.Instance["UnknownDataType"];
                            Type type = data.Data.GetType();
                            if (type != null)
                                typeText = type.Name;
                            throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeText);
                        }
                        varyaFLMstate = new ObvariaFLMState(data.Data is Lextm.SharpSnmpLib.Null ? 0 : ((Integer32)data.Data).ToInt32());
                        if (varyaFLMstate != null)
                        {
                            // A blocked synchronization takes priority over Unsynchronized: it
                            // sets synchBlocked, clears synchronized and sets damage. Otherwise
                            // synchBlocked is cleared, and Unsynchronized alone decides
                            // synchronized and damage.
                            if (varyaFLMstate.SynchDisabled)
                            {
                                SetElemState(this, State.synchBlocked, varyaFLMstate.SynchDisabled, LogType.event_block_synchronization_alert, Translation.dictionary.Instance["Synchronization blocked"], LogType.event_block_sinchronization_normal, Translation.dictionary.Instance["Synchronization in normal"]);
                                SetElemState(this, State.synchronized, false, LogType.system_syncronize, Translation.dictionary.Instance["synchronized"], LogType.system_unsyncronize, Translation.dictionary.Instance["unsynchronized"]);
                                SetElemState(this, State.damage, true, LogType.event_damageson, Translation.dictionary.Instance["Damage"], LogType.event_damageson, Translation.dictionary.Instance["End of damage"]);
                            }
                            else
                            {
                                SetElemState(this, State.synchBlocked, false, LogType.event_block_synchronization_alert, Translation.dictionary.Instance["Synchronization blocked"], LogType.event_block_sinchronization_normal, Translation.dictionary.Instance["Synchronization in normal"]);
                                if (varyaFLMstate.Unsynchronized)
                                {
                                    SetElemState(this, State.synchronized, false, LogType.system_syncronize, Translation.dictionary.Instance["synchronized"], LogType.system_unsyncronize, Translation.dictionary.Instance["unsynchronized"]);
                                    SetElemState(this, State.damage, true, LogType.event_damageson, Translation.dictionary.Instance["Damage"], LogType.event_damageson, Translation.dictionary.Instance["End of damage"]);
                                }
                                else
                                {
                                    SetElemState(this, State.synchronized, true, LogType.system_syncronize, Translation.dictionary.Instance["synchronized"], LogType.system_unsyncronize, Translation.dictionary.Instance["unsynchronized"]);
                                    SetElemState(this, State.damage, false, LogType.event_damageson, Translation.dictionary.Instance["Damage"], LogType.event_damagesoff, Translation.dictionary.Instance["End of damage"]);
                                }
                            }
                            // Each of these states follows a single flag, whichever
                            // synchronization branch ran above.
                            SetElemState(this, State.service, varyaFLMstate.SyncServiceMode, LogType.event_FSvideologmodeon, Translation.dictionary.Instance["Service"], LogType.event_FSvideologmodeoff, Translation.dictionary.Instance["End of service"]);
                            SetElemState(this, State.overvoltage, varyaFLMstate.Overvoltage, LogType.event_Fovervoltage, Translation.dictionary.Instance["Overvoltage"], LogType.event_Fovervoltageoff, Translation.dictionary.Instance["End of overvoltage"]);
                            SetElemState(this, State.undervoltage, varyaFLMstate.Undervoltage, LogType.event_Fundervoltage, Translation.dictionary.Instance["Undervoltage"], LogType.event_Fundervoltageoff, Translation.dictionary.Instance["End of Undervoltage"]);
                            SetElemState(this, State.wrongSerialNumber, varyaFLMstate.SnMismatch, LogType.event_FsnWrongalert, Translation.dictionary.Instance["WrongSerialNumber"], LogType.event_FsnWrongRestore, Translation.dictionary.Instance["WrongSerialNumberRestored"]);
                            SetElemState(this, State.restart, varyaFLMstate.Restarted, LogType.event_FReboot, Translation.dictionary.Instance["Restart"], LogType.event_FRebooted, Translation.dictionary.Instance["Restarted"]);
                            SetElemState(this, State.transmitionError, varyaFLMstate.RadioError, LogType.event_FRfFailed, Translation.dictionary.Instance["Transmittion error"], LogType.event_FRfFailedRestore, Translation.dictionary.Instance["Transmition restored"]);
                            // Tamper is active when AccTamper, IrTamper or RfJamm is set, and
                            // inactive only when all three are clear.
                            if (varyaFLMstate.AccTamper || varyaFLMstate.IrTamper || varyaFLMstate.RfJamm)
                            {
                                SetElemState(this, State.tamper, true, LogType.event_FTamperOn, Translation.dictionary.Instance["Sabotage"], LogType.event_FTamperOff, Translation.dictionary.Instance["End of sabotage"]);
                            }
                            else
                            {
                                SetElemState(this, State.tamper, false, LogType.event_FTamperOn, Translation.dictionary.Instance["Sabotage"], LogType.event_FTamperOff, Translation.dictionary.Instance["End of sabotage"]);
                            }
                          }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any decoding or kernel failure marks the unit disconnected and is logged under
                // the name built above.
                SetConnectedState(false);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + name + " ", ex);
            }
        }

        /// <summary>
        /// Writes the connected state through the kernel without a device log, and ignores the
        /// value SetState returns.
        /// </summary>
        public void SetConnectedState(bool val)
        {
            var state = SingletonBase<Kernel, KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
        }

        #endregion

        public VaryaMonitoringUnit(): base()
        {
        }

        /// <summary>
        /// Recomputed from MonitoringUnitId on each read, so changing the id renames both objects.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                return new List<string>()
                {
                    String.Format("FLM{0}_state", MonitoringUnitId.ToString("D2")),
                    String.Format("FLM{0}_voltage", MonitoringUnitId.ToString("D2"))
                };
            }
        }

        /// <summary>
        /// Copies the JSON unit settings field by field. FlmIP is stored through ToString, so it
        /// must be non-null. VaryaSNMPData is not set here.
        /// </summary>
        public VaryaMonitoringUnit(string name, long parent, VaryaJSONMonitoringUnit jsonMonitoringUnit)
            :base(name, parent)
        {
            MonitoringUnitBypass = jsonMonitoringUnit.FlmBypass;
            MonitoringUnitId = jsonMonitoringUnit.FlmId;
            IP = jsonMonitoringUnit.FlmIP.ToString();
            MonitoringUnitMode = jsonMonitoringUnit.FlmMode;
            Port = jsonMonitoringUnit.FlmPort;
            MonitoringUnitPreferedCom = jsonMonitoringUnit.FlmPreferedCom;
            MonitoringUnitReceive = jsonMonitoringUnit.Flmreceive;
            MonitoringUnitRS485Address = jsonMonitoringUnit.FlmRS485Address;
            SerialNumber = jsonMonitoringUnit.FlmSerialNumber;
        }

        /// <summary>
        /// The voltage order comes first, then the base orders.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var result = new List<Order>() { new Order(OrderKind.voltage) };
                result.AddRange(base.PossibleOrders);
                return result;
            }
        }

        /// <summary>
        /// Only the voltage order is acted on. Any other kind, including the base orders listed
        /// above, is ignored here because base.DoCommand is not called.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (order.Kind == OrderKind.voltage)
            {
                GetVoltage();
            }
        }

        /// <summary>
        /// Looks up the FLMnn_voltage entry in VaryaSNMPData and queries it through the central
        /// unit above. The reading is logged as event_FOperationVoltage. When the entry is missing,
        /// a noEvent log and a file entry record that no event is assigned.
        /// </summary>
        private void GetVoltage()
        {
            try
            {
                var voltage = VaryaSNMPData.Where(x => x.Description == String.Format("FLM{0}_voltage", MonitoringUnitId.ToString("D2"))).FirstOrDefault();
                if (voltage != null)
                {
                    AppObject _parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
                    // Climbs ParentId links until a VaryaCentralUnit is found. Each step casts to
                    // SystemElem, so every ancestor below the central unit must be one, or the
                    // cast throws into the catch below.
                    while (!(_parent is VaryaCentralUnit))
                    {
                        _parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)_parent).ParentId);
                    }

                    if (_parent != null)
                    {
                        var name = Name + voltage.Description;
                        var response = ((VaryaCentralUnit)_parent).SendMessage(((VaryaCentralUnit)_parent).GetVariableDeviceStateByPattern(voltage.Description, this), name);
                        // Any error in the reply is thrown at once. There is no retry here, unlike
                        // in AskForFLMState.
                        if (response.HasError)
                            throw response.ErrorException;
                        if (response.Data != null && response.Data.Any())
                        {
                            var data = response.Data.FirstOrDefault();
                            if (data != null)
                            {
                                if (data.Data == null)
                                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                                if (!(data.Data is Integer32))
                                {
                                    var typeText = Translation.dictionary.Instance["UnknownDataType"];
                                    Type type = data.Data.GetType();
                                    if (type != null)
                                        typeText = type.Name;
                                    throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeText);
                                }
                                // The raw Integer32 is reported as millivolts. For example, 12000
                                // becomes the translated Voltage label followed by ": 12000 mV".
                                var voltage_mv = ((Integer32)data.Data).ToInt32();
                                var description = Translation.dictionary.Instance["Voltage"] + ": " + voltage_mv.ToString() + " mV";
                                var newLog = new DeviceLog(LogType.event_FOperationVoltage, this, Name, description, DateTime.Now, true);
                                SingletonBase<Kernel, KernelFactory>.Instance.AddLog(newLog);
                            }
                        }
                    }
                }
                else
                {
                    var newLog = new DeviceLog(LogType.noEvent, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, KernelFactory>.Instance.AddLog(newLog);
                    Utilities.LogsTools.AddLogToFile("VaryaExpander Voltage error " + Name + " " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                // Failures become a noEvent device log with the short exception message, and the
                // full message is written to the error file.
                var newLog = new DeviceLog(LogType.noEvent, this, Name, Translation.dictionary.Instance["Error"] + " " + VaryaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, KernelFactory>.Instance.AddLog(newLog);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Error on get voltage " + Name + " " + VaryaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// The base log types, followed by the synchronization, voltage, service, serial number,
        /// radio, reboot, damage, tamper and noEvent types this unit can report.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var result = new List<LogType>();
                result.AddRange(base.PossibleLogTypes);
                result.Add(LogType.event_block_synchronization_alert);
                result.Add(LogType.system_unsyncronize);
                result.Add(LogType.event_undervoltageon);
                result.Add(LogType.event_undervoltageoff);
                result.Add(LogType.system_syncronize);
                result.Add(LogType.event_FRfFailed);
                result.Add(LogType.event_FRfFailedRestore);
                result.Add(LogType.event_FSvideologmodeon);
                result.Add(LogType.event_FSvideologmodeoff);
                result.Add(LogType.event_block_sinchronization_normal);
                result.Add(LogType.event_FsnWrongalert);
                result.Add(LogType.event_FsnWrongRestore);
                result.Add(LogType.event_Fovervoltage);
                result.Add(LogType.event_Fundervoltage);
                result.Add(LogType.event_Fovervoltageoff);
                result.Add(LogType.event_Fundervoltageoff);
                result.Add(LogType.event_FOperationVoltage);
                result.Add(LogType.event_FReboot);
                result.Add(LogType.event_FRebooted);
                result.Add(LogType.event_damageson);
                result.Add(LogType.event_damagesoff);
                result.Add(LogType.event_FTamperOn);
                result.Add(LogType.event_FTamperOff);
                result.Add(LogType.noEvent);
                return result;
            }
        }

        /// <summary>
        /// Filters VaryaSNMPData down to the entries described as FLMnn_state for the current
        /// MonitoringUnitId. The explicit IObvariaElement.ObvariaOIDStates member returns this list
        /// too. A null VaryaSNMPData makes the foreach throw.
        /// </summary>
        public List<ObvariaOID> VaryaOIDStates()
        {
            var states = new List<ObvariaOID>();
            foreach (var item in VaryaSNMPData)
            {
                if (item.Description == String.Format("FLM{0}_state", MonitoringUnitId.ToString("D2")))
                {
                    states.Add(item);
                }
            }
            return states;
        }

        /// <summary>
        /// Not marked XmlIgnore. Neither constructor sets it, and GetVoltage and VaryaOIDStates
        /// both read it.
        /// </summary>
        public List<ObvariaOID> VaryaSNMPData { get; set; }

        /// <summary>
        /// The base states plus every state this unit can report, built as a new list on each read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var result = new List<State>();
                result.AddRange(base.PossibleStates);
                 result.Add(State.synchBlocked);
                 result.Add(State.wrongSerialNumber);
                  result.Add(State.overvoltage);
                result.Add(State.undervoltage);
                result.Add(State.restart);
                 result.Add(State.synchronized);
                 result.Add(State.service);
                 result.Add(State.transmitionError);
                 result.Add(State.damage);
                 result.Add(State.sabotage);
                  result.Add(State.tamper);
                  result.Add(State.flmError);
                return result;
            }
        }

        public string OID { get; set; }

        public string DeviceType { get; set; }
    }
}
