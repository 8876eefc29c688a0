/*
 * Models relays of a Varya unit in the same shape as VaryaOutput. The relay value arrives either
 * by polling in AskForRelayState or by a pushed ObvariaStateEvent in RaiseStateChanged, and it is
 * decoded from an Integer32 or SNMP Null reply. Only the pushed path writes the value to the
 * Kernel, through SetRelayState and SetElemState, which log on a real change. Both paths and
 * PossibleSNMPObjects build the same _rel variable name, and failures switch the connected state
 * off. The expander and central unit subclasses only reshape the log types and pass the rest to
 * the base.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Logs.Enum;
using Lextm.SharpSnmpLib;
using System.Net.Sockets;
using IntegrationsCommunication.SNMP;
using Lextm.SharpSnmpLib.Messaging;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaRelay : Output, IObvariaIOR, Varya.Interfaces.IVaryaElement, IUndeletableElement
    {
        public event EventHandler<ObvariaStateEvent> OnStateChanged;
        public event EventHandler OnEventChanged;
        /// <summary>
        /// Kept from JSON, 0 when missing; unlike in VaryaOutput, the relay log texts don't use it.
        /// </summary>
        public int EventNumber { get; set; }
        public long VaryaDeviceId { get; set; }

        // IObvariaElement under its Obvaria names, for the callers that reach this element through it.
        long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
        Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }
        public ObvariaElementType VaryaElement { get; set; }

        public string ParentDeviceType { get; set; }
        public long ParentDeviceNumber { get; set; }
        public int AreaNumber { get; set; }
        public int Negation { get; set; }
        public string OID { get; set; }

        /// <summary>
        /// The state change and its log go together: when s differs from val, a log goes out only
        /// if Kernel.SetState returns true; with no change, SetState is called again without a log.
        /// Example: relay on, val false, SetState true gives one RelayOff entry.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            if (HasActive(s) != val)
            {
                if (Kernel.Instance.SetState(ao, s, val))
                {
                    AddLog(ao, val, begin, beginText, end, endText);
                }
            }
            else
            {
                Kernel.Instance.SetState(ao, s, val);
            }
        }

        /// <summary>
        /// The begin pair is used for a true val and the end pair for false, each with the current
        /// local time and ao.Name.
        /// </summary>
        private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            DeviceLog dLog;
            if (val == true)
            {
                dLog = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now, true);
            }
            else
            {
                dLog = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now, true);
            }
            if (dLog != null)
            {
                Kernel.Instance.AddLog(dLog);
            }
        }

        /// <summary>
        /// Relay texts are fixed translations without the event description that outputs add, so
        /// all relays log the same On and Off wording.
        /// </summary>
        public void SetRelayState(int val)
        {
            SetElemState(this, State.on, val.IntToBool(), LogType.RelayOn, Translation.dictionary.Instance["Relay on"], LogType.RelayOff, Translation.dictionary.Instance["Relay off"]);
        }

        /// <summary>
        /// Acts only on complete events whose request description equals this relay's variable
        /// name; the null Response check comes first, so a null response for any variable marks the
        /// relay disconnected and logs an error.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            string name = this.Name;
            try
            {
                if (e.Response == null)
                {
                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                }
                // Name example: parent type X, parent 12, relay 5 give X12_rel05_raw;
                // ToString("D2") pads but does not cut, so 123 stays 123.
                if (e.Request.Description == $"{ParentDeviceType}{ParentDeviceNumber.ToString("D2")}_rel{Nb.ToString("D2")}_raw")
                {
                    name = this.Name + e.Request.Description;
                    if (e.IsComplete)
                    {
                        // Sets connected only when it is not active yet, so an already connected
                        // relay gets no repeat write.
                        if (!HasActive(State.connected))
                        {
                            Kernel.Instance.SetState(this, State.connected, e.IsComplete.BoolToInt());
                        }
                        var v = e.Response.FirstOrDefault();
                        if (v != null)
                        {
                            if (v.Data == null)
                            {
                                throw new Exception(Translation.dictionary.Instance["NoData"]);
                            }
                            if (!(v.Data is Integer32) && !(v.Data is Null))
                            {
                                string receivedType = Translation.dictionary.Instance["UnknownDataType"];
                                Type type = v.Data.GetType();
                                if (type != null)
                                {
                                    receivedType = type.Name;
                                }
                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + receivedType);
                            }
                            // Null reads as 0; any other value was checked above to be Integer32.
                            var value = (v.Data is Null) ? 0 : ((Integer32)v.Data).ToInt32();
                            SetRelayState(value);
                        }
                    }

                }
            }
            catch (Exception e1)
            {
                // A failed type or data check ends up here, marking the relay disconnected and
                // logging with the extended name once the description has matched.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + name + " ", e1);
            }
        }

        /// <summary>
        /// Polls the relay's value and returns it without setting the relay state; null means there
        /// is no central unit root, no variable in the reply, a non-network SNMP error, or a caught
        /// and logged failure.
        /// </summary>
        public int? AskForRelayState()
        {
            int? result = null;
            try
            {
                AppObject ao = AppObjects.Instance.FindRoot(this);
                if (ao != null && ao is VaryaCentralUnit)
                {
                    string msg = "";
                    List<Variable> variables = ((VaryaCentralUnit)ao).GetVariableDeviceStateByPattern($"{ParentDeviceType}{ParentDeviceNumber.ToString("D2")}_rel{Nb.ToString("D2")}_raw", this);
                    // The counter moves only on errors; success sets it to MaxAttempts, so a good
                    // reply ends the loop on its first pass.
                    for (int i = 0; i < VaryaHelper.MaxAttempts;)
                    {
                        SNMPResponse snmpResult = ((VaryaCentralUnit)ao).SendMessage(variables, msg);
                        if (snmpResult.HasError)
                        {
                            i++;
                            // Only network errors are retried, each after sleeping for
                            // AskStateTimeout; the error from the last attempt is rethrown, with
                            // no wait after it.
                            if (snmpResult.IsAnyNetworkException())
                            {
                                result = null;
                                if (i == VaryaHelper.MaxAttempts)
                                {
                                    throw snmpResult.ErrorException;
                                }
                                Thread.Sleep(((VaryaCentralUnit)ao).AskStateTimeout);
                            }
                            else
                            {
                                // A non-network SNMP error gives up at once, still waiting one
                                // AskStateTimeout after marking the relay disconnected.
                                result = null;
                                SetConnectedState(false);
                                Thread.Sleep(((VaryaCentralUnit)ao).AskStateTimeout);
                                return result;
                            }
                        }
                        else
                        {
                            i = VaryaHelper.MaxAttempts;
                            // Any good reply counts as connected, even one whose data is null or
                            // empty and leaves the result null.
                            SetConnectedState(true);
                            if (snmpResult.Data != null)
                            {
                                var v = snmpResult.Data.FirstOrDefault();
                                if (v != null)
                                {
                                    if (v.Data == null)
                                    {
                                        throw new Exception(Translation.dictionary.Instance["NoData"]);
                                    }
                                    if (!(v.Data is Integer32) && !(v.Data is Null))
                                    {
                                        string receivedType = Translation.dictionary.Instance["UnknownDataType"];
                                        Type type = v.Data.GetType();
                                        if (type != null)
                                        {
                                            receivedType = type.Name;
                                        }
                                        throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + receivedType);
                                    }
                                    var value = (v.Data is Null) ? 0 : ((Integer32)v.Data).ToInt32();
                                    result = value;
                                }
                            }
                        }
                    }
                }
            }
            catch (SocketException ex)
            {
                // These two exception types pass to the caller as they are, without a log entry
                // and without touching the connected state.
                throw ex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                // Other exceptions, including one thrown from the retry loop that is neither a
                // socket nor a timeout error, end as null with the relay marked disconnected.
                result = null;
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Varya AskForFLUState " + Name + " ", e);
            }
            return result;
        }

        public void SetConnectedState(bool val)
        {
            Kernel.Instance.SetState(this, State.connected, val.BoolToInt());
        }

        public VaryaRelay() { }
        /// <summary>
        /// RelayNumber is passed to Output as the relay's number; a missing EventNumber or
        /// AreaNumber becomes 0.
        /// </summary>
        public VaryaRelay(string name, long parentId, VaryaJSONRelay jsonOutput) : base(name, jsonOutput.RelayNumber, parentId)
        {
            EventNumber = jsonOutput.EventNumber.HasValue ? jsonOutput.EventNumber.Value : 0;
            AreaNumber = jsonOutput.AreaNumber.HasValue ? jsonOutput.AreaNumber.Value : 0;
            Negation = jsonOutput.Negation;
        }

        /// <summary>
        /// Lists thirteen relay log types before those of Output, in a new list on each read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> rezult = new List<LogType>();
                rezult.Add(LogType.RelayOn);
                rezult.Add(LogType.RelayOff);
                rezult.Add(LogType.Alarm);
                rezult.Add(LogType.RelayAlarm);
                rezult.Add(LogType.RelayFaultRebooted);
                rezult.Add(LogType.RelayTimeoutDetected);
                rezult.Add(LogType.RelayTimeoutRestored);
                rezult.Add(LogType.RelayPowerRestored);
                rezult.Add(LogType.RelayPowerFault);
                rezult.Add(LogType.RelayDamaged);
                rezult.Add(LogType.RelayDamageFixed);
                rezult.Add(LogType.RelaySabotage);
                rezult.Add(LogType.RelaySabotageRestore);
                rezult.AddRange(base.PossibleLogTypes);

                return rezult;
            }
        }

        public List<ObvariaOID> VaryaSNMPData { get; set; }
        /// <summary>
        /// The one variable name offered for this relay; it has to match the string tested in
        /// RaiseStateChanged and polled in AskForRelayState.
        /// </summary>
        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                var rezult = new List<string>();
                rezult.Add($"{ParentDeviceType}{ParentDeviceNumber.ToString("D2")}_rel{Nb.ToString("D2")}_raw");
                return rezult;
            }
        }

        internal override void DoCommand(Order order)
        {
            // Every order kind falls to the default case, so no order changes the relay.
            switch (order.Kind)
            {
                default:
                    break;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> rezult = new List<Order>();
                rezult.AddRange(base.PossibleOrders);

                return rezult;
            }
        }

        /// <summary>
        /// Adds alarm, damage and sabotage in front of Output's states.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> rezult = new List<State>();
                rezult.Add(State.alarm);
                rezult.Add(State.damage);
                rezult.Add(State.sabotage);
                rezult.AddRange(base.PossibleStates);
                return rezult;
            }
        }

        /// <summary>
        /// Hands back the VaryaSNMPData list itself, not a copy.
        /// </summary>
        public List<ObvariaOID> VaryaOIDStates()
        {
            return this.VaryaSNMPData;
        }
        public bool ConnectElement(ref IList<Variable> list)
        {
            return true;
        }
    }

    [Serializable]
    public class VaryaExpanderRelay : VaryaRelay
    {
        public VaryaExpanderRelay() { }
        public VaryaExpanderRelay(string name, long parentId, VaryaJSONRelay jsonRelay) : base(name, parentId, jsonRelay) { }

        /// <summary>
        /// Puts RelayOn, RelayOff, Alarm and RelayAlarm before VaryaRelay's list, which already
        /// holds these four, so each appears twice in the result.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> rezult = new List<LogType>();
                rezult.Add(LogType.RelayOn);
                rezult.Add(LogType.RelayOff);
                rezult.Add(LogType.Alarm);
                rezult.Add(LogType.RelayAlarm);
                rezult.AddRange(base.PossibleLogTypes);
                return rezult;
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
        }

        /// <summary>
        /// Falls through to VaryaRelay, where no order kind has a case.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            base.DoCommand(order);
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return base.PossibleStates;
            }
        }
    }

    [Serializable]
    public class VaryaCentralUnitRelay : VaryaRelay
    {
        public VaryaCentralUnitRelay() { }
        public VaryaCentralUnitRelay(string name, long parentId, VaryaJSONRelay jsonRelay) : base(name, parentId, jsonRelay) { }

        /// <summary>
        /// Puts the same four log types in front of VaryaRelay's list as VaryaExpanderRelay does,
        /// so they repeat here too; orders, commands and states come unchanged from the base.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> rezult = new List<LogType>();
                rezult.Add(LogType.RelayOn);
                rezult.Add(LogType.RelayOff);
                rezult.Add(LogType.Alarm);
                rezult.Add(LogType.RelayAlarm);
                rezult.AddRange(base.PossibleLogTypes);
                return rezult;
            }
        }

        [XmlIgnore]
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

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return base.PossibleStates;
            }
        }
    }


}
