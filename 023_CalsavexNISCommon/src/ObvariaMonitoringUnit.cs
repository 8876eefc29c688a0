/*
 * Represents one monitoring unit (FLM) under an ObvariaCentralUnit and turns SNMP readings about
 * it into Kernel states and device logs. The unit never sends anything itself: it finds its
 * central unit in the object tree and asks it to send requests built from names such as
 * FLM07_state or FLM07_voltage, where the number is MonitoringUnitId padded to two digits. State
 * arrives either by polling through AskForFLMState or pushed through RaiseStateChanged.
 * RaiseStateChanged decodes an ObvariaFLMState and passes each flag to SetElemState, which writes
 * the state and logs only changes. A voltage order, handled by DoCommand, reads one value and logs
 * it.
 */
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using Obvaria.States;
using IntegrationsCommunication.SNMP;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;
using Logs;
using Logs.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Jednostka monitorujaca, element systemu Obvaria
    /// </summary>
    [Serializable]
    public class ObvariaMonitoringUnit : SystemElem, IObvariaElement, INotifyStateAndElement, IObvariaDevice, IObvariaNetworkDevice, IUndeletableElement
    {
        /// <summary>
        /// Identyfikator jednostki monitorujacej
        /// </summary>
        public int MonitoringUnitId { get; set; }
        /// <summary>
        /// Numer jednostki monitorujacej
        /// </summary>
        public int FluNumber { get; set; }
        /// <summary>
        /// Numer seryjny
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Identyfikator urzadzenia systemu Obvaria
        /// </summary>
        public long ObvariaDeviceId { get; set; }
        /// <summary>
        /// Typ elementu
        /// </summary>
        public ObvariaElementType ObvariaElement { get; set; }
        /// <summary>
        /// Ip urzadzenia
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// Port urzadzenia
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// Adres RS485
        /// </summary>
        public int MonitoringUnitRS485Address { get; set; }
        /// <summary>
        /// Numer portu komunikacyjnego
        /// </summary>
        public int MonitoringUnitPreferedCom { get; set; }
        /// <summary>
        /// Tryb pracy
        /// </summary>
        public int MonitoringUnitMode { get; set; }
        /// <summary>
        /// Odbiór radiowy
        /// </summary>
        public int MonitoringUnitReceive { get; set; }
        /// <summary>
        /// Obejscie
        /// </summary>
        public int MonitoringUnitBypass { get; set; }
        /// <summary>
        /// Właściwośc tylko do odczytu
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> AllFLMDetectors
        {
            // Asks AppObjects for the root of this element; outside an ObvariaCentralUnit tree the
            // result stays an empty list. Detectors are matched by comparing their
            // MonitoringUnitId with this element's Id, not with the MonitoringUnitId property.
            get
            {
                var result = new List<long>();
                var root = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.FindRoot(this);
                if (root != null)
                {
                    if (root is ObvariaCentralUnit unit)
                    {
                        result = unit.AllDetectors.Where(x => x.MonitoringUnitId == this.Id).Select(x => x.Id).ToList();
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Ustawia element stanu
        /// </summary>
        /// <param name="ao"></param>
        /// <param name="s"></param>
        /// <param name="val"></param>
        /// <param name="begin"></param>
        /// <param name="beginText"></param>
        /// <param name="end"></param>
        /// <param name="endText"></param>
        public void SetElemState(AppObject ao, State s, bool val, LogType begin,
                    string beginText, LogType end, string endText)
        {
            // When the element already reports s as val, the state is still passed to Kernel but
            // nothing is logged. Repeated readings of the same flag therefore add no log entries;
            // only a change produces a begin or end log.
            if (HasActive(s) == val)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val);
                return;
            }

            // The log is written only when Kernel.SetState reports that it applied the change.
            if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, s, val))
            {
                AddLog(ao, val, begin, beginText, end, endText);
            }
        }

        /// <summary>
        /// Dodaje wiadomośc do logów
        /// </summary>
        /// <param name="ao"></param>
        /// <param name="val"></param>
        /// <param name="begin"></param>
        /// <param name="beginText"></param>
        /// <param name="end"></param>
        /// <param name="endText"></param>
        private void AddLog(AppObject ao, bool val, LogType begin,
            string beginText, LogType end, string endText)
        {
            DeviceLog log;

            // A true value logs the begin type and text, false the end type and text; both carry
            // the current time and the element's name.
            if (val)
            {
                log = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now, true);
            }

            else
            {
                log = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now, true);
            }

            if (log != null)
            {
                // Hands the entry to Kernel, the same log sink GetVoltage uses.
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
            }
        }

        /// <summary>
        /// Pobiera stan JM
        /// </summary>
        /// <returns></returns>
        public ObvariaFLMState AskForFLMState()
        {
            // Starts from a default state object. It is returned unchanged when the root is not an
            // ObvariaCentralUnit, or when decoding fails before any network error has occurred.
            var result = new ObvariaFLMState();

            try
            {
                var root = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.FindRoot(this);
                if (root is ObvariaCentralUnit unit)
                {
                    // This empty name is passed to SendMessage with every request of this poll.
                    string name = "";
                    // For MonitoringUnitId 7 the pattern is FLM07_state; an id with three digits
                    // keeps all of them, so 123 gives FLM123_state.
                    var variables = unit.GetVariableDeviceStateByPattern(string.Format("FLM{0}_state", MonitoringUnitId.ToString("D2")), this);

                    var i = 0;
                    // Up to ObvariaHelper.MaxAttempts requests are sent, and only network failures
                    // lead to another attempt.
                    while (i < ObvariaHelper.MaxAttempts)
                    {
                        var response = unit.SendMessage(variables, name);

                        if (response.HasError)
                        {
                            i++;
                            // A network failure sets the result to null and waits before retrying.
                            // On the last allowed attempt its exception is rethrown: socket and
                            // SNMP timeout exceptions then leave this method, and any other type
                            // is caught and logged by the general handler.
                            if (response.IsAnyNetworkException())
                            {
                                result = null;
                                if (i == ObvariaHelper.MaxAttempts)
                                {
                                    throw response.ErrorException;
                                }

                                System.Threading.Thread.Sleep(unit.AskStateTimeoutInSecounds());
                            }
                            else
                            {
                                // Any other error marks the unit disconnected, waits the same
                                // timeout and returns null at once without retrying.
                                result = null;
                                SetConnectedState(false);

                                System.Threading.Thread.Sleep(unit.AskStateTimeoutInSecounds());
                                return result;
                            }
                        }
                        else
                        {
                            // Setting the counter to the limit ends the loop after this pass, so a
                            // successful reply is handled only once.
                            i = ObvariaHelper.MaxAttempts;
                            SetConnectedState(true);

                            if (response.Data != null)
                            {
                                var data = response.Data.FirstOrDefault();
                                if (data != null)
                                {
                                    // Missing or non-Integer32 data is thrown here and caught by
                                    // the general handler below. That handler marks the unit
                                    // disconnected, and the method returns whatever result held at
                                    // that point.
                                    if (data.Data == null)
                                    {
                                        throw new Exception(Translation.dictionary.Instance["NoData"]);
                                    }
                                    else if (data.Data is Integer32 == false && !(data.Data is Null))
                                    {
                                        string typeName = Translation.dictionary.Instance["UnknownDataType"];
                                        var type = data.Data.GetType();
                                        if (type != null)
                                        {
                                            typeName = type.Name;
                                        }

                                        throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeName);
                                    }

                                    // An SNMP Null value decodes as the integer 0.
                                    result = new ObvariaFLMState(((data.Data is Null) ? 0 : ((Integer32)data.Data).ToInt32()));
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Socket errors pass to the caller without any change to the connected state.
                throw ex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex)
            {
                // SNMP timeouts pass to the caller the same way.
                throw ex;
            }
            catch (Exception ex)
            {
                // Every other failure marks the unit disconnected and is written to the error file
                // instead of being thrown.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria AskForFLUState " + Name + " ", ex);
            }

            return result;
        }

        /// <summary>
        /// Właściwość tylko do odczytu
        /// </summary>
        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                // Lists the two SNMP names this unit uses, both derived from MonitoringUnitId; for
                // id 3 they are FLM03_state and FLM03_voltage.
                List<string> list = new List<string>
                {
                    string.Format("FLM{0}_state", MonitoringUnitId.ToString("D2")),
                    string.Format("FLM{0}_voltage", MonitoringUnitId.ToString("D2"))
                };

                return list;
            }
        }
        /// <summary>
        /// Konstruktor
        /// </summary>
        public ObvariaMonitoringUnit()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="jsonMonitoringUnit"></param>
        public ObvariaMonitoringUnit(string name, long parent, ObvariaJSONMonitoringUnit jsonMonitoringUnit) : base(name, parent)
        {
            // Copies the FLM settings from JSON, leaving FluNumber, ObvariaSNMPData and the other
            // properties unset. A null FlmIP makes ToString throw.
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
        /// Właściwość tylko do odczytu
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // The voltage order comes first, followed by the base orders.
                var result = new List<Order>() { new Order(OrderKind.voltage) };
                result.AddRange(base.PossibleOrders);
                return result;
            }
        }

        /// <summary>
        /// Wykonuje polecenie
        /// </summary>
        /// <param name="order"></param>
        internal override void DoCommand(Order order)
        {
            // Only the voltage order is acted on. base.DoCommand is not called, so any other order
            // does nothing here.
            if (order.Kind == OrderKind.voltage)
            {
                GetVoltage();
            }
        }

        /// <summary>
        /// Pobiera napięcie
        /// </summary>
        private void GetVoltage()
        {
            try
            {
                // Finds the OID whose Description is this unit's voltage name. If ObvariaSNMPData
                // is null, Where throws and the catch below logs it.
                var oid = ObvariaSNMPData.Where(x => x.Description == string.Format("FLM{0}_voltage", MonitoringUnitId.ToString("D2"))).FirstOrDefault();
                if (oid != null)
                {
                    // Walks up through parent ids until it reaches an ObvariaCentralUnit. The loop
                    // has no other exit, so a chain without one can leave only through an
                    // exception, which the catch below logs.
                    AppObject parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
                    while (parent as ObvariaCentralUnit == null)
                    {
                        parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)parent).ParentId);
                    }
                    if (parent != null)
                    {
                        // The name sent with the request is the element's name followed by the OID
                        // description.
                        string name = this.Name + oid.Description;
                        var response = ((ObvariaCentralUnit)parent).SendMessage(((ObvariaCentralUnit)parent).GetVariableDeviceStateByPattern(oid.Description, this), name);
                        // A failed request is rethrown so that the catch below records it as an
                        // invalid command.
                        if (response.HasError)
                        {
                            throw response.ErrorException;
                        }
                        else if (response.Data != null && response.Data.Any())
                        {
                            var data = response.Data.FirstOrDefault();
                            if (data != null)
                            {
                                if (data.Data == null)
                                {
                                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                                }
                                else if (!(data.Data is Integer32))
                                {
                                    string typeName = Translation.dictionary.Instance["UnknownDataType"];
                                    var type = data.Data.GetType();
                                    if (type != null)
                                    {
                                        typeName = type.Name;
                                    }

                                    throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeName);
                                }
                                else
                                {
                                    // The integer is logged as millivolts; a reply of 12000 is
                                    // logged as the translated Voltage label followed by ": 12000
                                    // mV".
                                    int value = ((Integer32)data.Data).ToInt32();
                                    string msg = Translation.dictionary.Instance["Voltage"] + ": " + value.ToString() + " mV";
                                    DeviceLog log = new DeviceLog(LogType.voltageLevelWasChecked, this, this.Name, msg, DateTime.Now, true);
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a voltage OID the order is logged as an invalid command, both as a
                    // device log and in the text log file.
                    var log = new DeviceLog(LogType.logInvalidComand, this, this.Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                    LogsTools.AddLogToFile("ObvariaExpander Voltage error " + Name + " " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged twice: a short message in the device log, and the full
                // message with inner exceptions in the error file.
                var log = new DeviceLog(LogType.logInvalidComand, this, this.Name, Translation.dictionary.Instance["Error"] + " " + ObvariaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                LogsTools.AddErrorToFileWithInnerExceptions("Error on get voltage " + Name + " " + ObvariaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// Właściwośc tylko do odczytu
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Base log types, followed by the types this unit can raise, including those
                // written through SetElemState and GetVoltage.
                List<LogType> list = new List<LogType>();
                list.AddRange(base.PossibleLogTypes);
                list.Add(LogType.synchBlockedBegin);
                list.Add(LogType.unsynchronized);
                list.Add(LogType.obvariaDeviceAlarm);
                list.Add(LogType.obvariaDeviceAlarmEnd);
                list.Add(LogType.synchronized);
                list.Add(LogType.transmitionError);
                list.Add(LogType.transmitionRestored);
                list.Add(LogType.obvariaServiceStart);
                list.Add(LogType.obvariaServiceEnd);
                list.Add(LogType.synchBlockedEnd);
                list.Add(LogType.wrongSerialNumber);
                list.Add(LogType.wrongSerialNumberRestored);
                list.Add(LogType.overvoltage);
                list.Add(LogType.undervoltage);
                list.Add(LogType.overvoltageBeginEnd);
                list.Add(LogType.undervoltageBeginEnd);
                list.Add(LogType.voltageLevelWasChecked);
                list.Add(LogType.restartBegin);
                list.Add(LogType.restartEnd);
                list.Add(LogType.obvariaDamageBegin);
                list.Add(LogType.obvariaDamageEnd);
                list.Add(LogType.tamperBegin);
                list.Add(LogType.tamperEnd);
                list.Add(LogType.logInvalidComand);
                return list;
            }
        }

        /// <summary>
        /// Zwraca informację o stanie
        /// </summary>
        /// <returns></returns>
        public List<ObvariaOID> ObvariaOIDStates()
        {
            // Collects every OID whose Description matches this unit's state name. Duplicates are
            // all returned, no match gives an empty list, and a null ObvariaSNMPData makes the
            // foreach throw.
            var states = new List<ObvariaOID>();

            foreach (var obvariaComand in ObvariaSNMPData)
            {
                if (obvariaComand.Description == string.Format("FLM{0}_state", MonitoringUnitId.ToString("D2")))
                {
                    states.Add(obvariaComand);
                }
            }

            return states;
        }

        /// <summary>
        /// Dane SNMP
        /// </summary>
        public List<ObvariaOID> ObvariaSNMPData { get; set; }

        /// <summary>
        /// Właściwość tylko do odczytu
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Base states plus the states this unit reports, most of them set by
                // RaiseStateChanged.
                List<State> list = new List<State>();
                list.AddRange(base.PossibleStates);
                list.Add(State.synchBlocked);
                list.Add(State.wrongSerialNumber);
                list.Add(State.overvoltage);
                list.Add(State.undervoltage);
                list.Add(State.restart);
                list.Add(State.synchronized);
                list.Add(State.service);
                list.Add(State.transmitionError);
                list.Add(State.damage);
                list.Add(State.sabotage);
                list.Add(State.tamper);
                list.Add(State.flmError);
                return list;
            }
        }

        /// <summary>
        /// Wartość OID
        /// </summary>
        public string OID { get; set; }

        /// <summary>
        /// Typ urzadzenia
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// Funkcja zmiany stanu
        /// </summary>
        public event EventHandler<ObvariaStateEvent> OnStateChanged;

        /// <summary>
        /// Funkcja zmiany zdarzenia
        /// </summary>
        public event EventHandler OnEventChanged;

        /// <summary>
        /// Ustawia stan
        /// </summary>
        /// <param name="val"></param>
        public void SetConnectedState(bool val)
        {
            // Writes the connected state straight to Kernel as the integer from Tools.BoolToInt,
            // without a log entry. SetElemState, by contrast, logs each change.
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
        }

        /// <summary>
        /// Obsługa zmiany stanu jednostki
        /// </summary>
        /// <param name="e"></param>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            // Keeps the element's name for the error log; for a mode request the request
            // description is appended.
            string name = Name;
            try
            {
                // A missing response is treated as an error, so the catch marks the unit
                // disconnected.
                if (e.Response == null)
                {
                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                }

                // A mode reply only confirms the link. A complete one marks the unit connected,
                // and an incomplete one ends the call with no state change.
                if (e.Request.Description == string.Format("FLM{0}_mode", MonitoringUnitId.ToString("D2"))
                    )
                {
                    name = Name + e.Request.Description;

                    if (e.IsComplete)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                    }
                    else
                        return;
                }

                // Only complete state replies are decoded; replies with any other description pass
                // through without effect.
                if (e.Request.Description == string.Format("FLM{0}_state", MonitoringUnitId.ToString("D2")) && e.IsComplete)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                    // Only the first variable in the response is read; an empty response leaves
                    // every state except connected unchanged.
                    var data = e.Response.FirstOrDefault();
                    if (data != null)
                    {
                        if (data.Data == null)
                        {
                            throw new Exception(Translation.dictionary.Instance["NoData"]);
                        }
                        else if (data.Data is Integer32 == false && !(data.Data is Null))
                        {
                            string typeName = Translation.dictionary.Instance["UnknownDataType"];
                            var type = data.Data.GetType();
                            if (type != null)
                            {
                                typeName = type.Name;
                            }

                            throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeName);
                        }

                        // Null decodes as 0, the same rule AskForFLMState uses.
                        var result = new ObvariaFLMState(((data.Data is Null) ? 0 : ((Integer32)data.Data).ToInt32()));
                        if (result != null)
                        {
                            // Blocked synchronisation forces synchBlocked on, synchronized off and
                            // damage on, whatever the Unsynchronized flag says.
                            if (result.SynchDisabled)
                            {
                                SetElemState(this, State.synchBlocked, result.SynchDisabled, LogType.synchBlockedBegin,
                                    Translation.dictionary.Instance["Synchronization blocked"], LogType.synchBlockedEnd, Translation.dictionary.Instance["Synchronization in normal"]);

                                SetElemState(this, State.synchronized, false, LogType.synchronized,
                                    Translation.dictionary.Instance["synchronized"], LogType.unsynchronized, Translation.dictionary.Instance["unsynchronized"]);

                                SetElemState(this, State.damage, true, LogType.obvariaDamageBegin, Translation.dictionary.Instance["Damage"],
                                    LogType.obvariaDamageEnd, Translation.dictionary.Instance["End of damage"]);
                            }
                            else
                            {
                                SetElemState(this, State.synchBlocked, false, LogType.synchBlockedBegin,
                                    Translation.dictionary.Instance["Synchronization blocked"], LogType.synchBlockedEnd, Translation.dictionary.Instance["Synchronization in normal"]);

                                // With synchronisation allowed, damage follows the Unsynchronized
                                // flag. When it is set, synchronized goes off and damage on;
                                // otherwise synchronized goes on and damage off.
                                if (result.Unsynchronized)
                                {
                                    // For synchronized the begin log type is synchronized and the
                                    // end type is unsynchronized, so switching it off logs
                                    // unsynchronized.
                                    SetElemState(this, State.synchronized, false, LogType.synchronized,
                                        Translation.dictionary.Instance["synchronized"], LogType.unsynchronized, Translation.dictionary.Instance["unsynchronized"]);
                                    SetElemState(this, State.damage, true, LogType.obvariaDamageBegin, Translation.dictionary.Instance["Damage"],
                                        LogType.obvariaDamageEnd, Translation.dictionary.Instance["End of damage"]);
                                }
                                else
                                {
                                    SetElemState(this, State.synchronized, true, LogType.synchronized,
                                        Translation.dictionary.Instance["synchronized"], LogType.unsynchronized, Translation.dictionary.Instance["unsynchronized"]);
                                    SetElemState(this, State.damage, false, LogType.obvariaDamageBegin, Translation.dictionary.Instance["Damage"],
                                        LogType.obvariaDamageEnd, Translation.dictionary.Instance["End of damage"]);
                                }
                            }
                            // Each remaining flag maps one to one onto a state, with its own begin
                            // and end log.
                            SetElemState(this, State.service, result.SyncServiceMode, LogType.obvariaServiceStart,
                                    Translation.dictionary.Instance["Service"], LogType.obvariaServiceEnd, Translation.dictionary.Instance["End of service"]);

                            SetElemState(this, State.overvoltage, result.Overvoltage, LogType.overvoltage,
                                 Translation.dictionary.Instance["Overvoltage"], LogType.overvoltageBeginEnd, Translation.dictionary.Instance["End of overvoltage"]);

                            SetElemState(this, State.undervoltage, result.Undervoltage, LogType.undervoltage,
                                 Translation.dictionary.Instance["Undervoltage"], LogType.undervoltageBeginEnd, Translation.dictionary.Instance["End of Undervoltage"]);

                            SetElemState(this, State.wrongSerialNumber, result.SnMismatch, LogType.wrongSerialNumber,
                                 Translation.dictionary.Instance["WrongSerialNumber"], LogType.wrongSerialNumberRestored, Translation.dictionary.Instance["WrongSerialNumberRestored"]);

                            SetElemState(this, State.restart, result.Restarted, LogType.restartBegin,
                                 Translation.dictionary.Instance["Restart"], LogType.restartEnd, Translation.dictionary.Instance["Restarted"]);

                            SetElemState(this, State.transmitionError, result.RadioError, LogType.transmitionError,
                                 Translation.dictionary.Instance["Transmittion error"], LogType.transmitionRestored, Translation.dictionary.Instance["Transmition restored"]);

                            // Tamper is on when any of AccTamper, IrTamper or RfJamm is set, and
                            // off only when all three are clear.
                            if (result.AccTamper || result.IrTamper || result.RfJamm)
                            {
                                SetElemState(this, State.tamper, true, LogType.tamperBegin,
                                    Translation.dictionary.Instance["Sabotage"], LogType.tamperEnd, Translation.dictionary.Instance["End of sabotage"]);
                            }
                            else
                            {
                                SetElemState(this, State.tamper, false, LogType.tamperBegin,
                                    Translation.dictionary.Instance["Sabotage"], LogType.tamperEnd, Translation.dictionary.Instance["End of sabotage"]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any decoding or state error marks the unit disconnected and is written to the
                // error file, so a bad reply never reaches the caller as an exception.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + name + " ", ex);
            }
    }
}
}
