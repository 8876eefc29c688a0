/*
 * Tracks the on state of a relay. AskForRelayState polls its raw value with retries, and
 * RaiseStateChanged feeds matching event values into SetRelayState. SetRelayState goes through
 * SetElemState, which writes the kernel state and logs relayOn or relayOff only when the state
 * flips. Both paths match on the name formed from ParentDeviceType, ParentDeviceNumber and Nb, and
 * both drive State.connected from whether the unit answered.
 */
using Lextm.SharpSnmpLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obvaria.Events;
using Obvaria.Interfaces;
using Utilities;
using Obvaria.Configuration;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Panel relay read over SNMP through its root central unit; it mirrors ObvariaOutput but uses
    /// "_rel" names and relay log types.
    /// </summary>
    [Serializable]
    public class ObvariaRelay : Output, IObvariaIOR
    {
        public int EventNumber { get; set; }

       public  long ObvariaDeviceId { get; set; }

        public ObvariaElementType ObvariaElement { get; set; }

        /// <summary>
        /// Neither constructor assigns ParentDeviceType or ParentDeviceNumber, so both must be set
        /// before polling or event matching can find this relay.
        /// </summary>
        public string ParentDeviceType { get; set; }

        public long ParentDeviceNumber { get; set; }

        public int AreaNumber { get; set; }

        public int Negation { get; set; }

        [XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                // A fresh list per get: these thirteen types come first, then the base Output
                // types.
                List<Logs.Enum.LogType> logTypes = new List<Logs.Enum.LogType>()
                                {
                    Logs.Enum.LogType.relayOn,
                   Logs.Enum.LogType.relayOff,
                    Logs.Enum.LogType.sabotage,
                    Logs.Enum.LogType.systemError,
                    Logs.Enum.LogType.alarmReset,
                    Logs.Enum.LogType.alarm,
                    Logs.Enum.LogType.emergency,
                    Logs.Enum.LogType.opened,
                    Logs.Enum.LogType.armed,
                    Logs.Enum.LogType.disarmed,
                    Logs.Enum.LogType.detectorActivation,
                    Logs.Enum.LogType.normal,
                    Logs.Enum.LogType.detectorDeactivation
                    };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        /// <summary>
        /// Handed out unchanged by ObvariaOIDStates; nothing here fills it, so it is null until
        /// assigned.
        /// </summary>
        public List<ObvariaOID> ObvariaSNMPData { get; set; }

        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                // Example: type "dev", parent 12 and Nb 4 give "dev12_rel04_raw". AskForRelayState
                // and RaiseStateChanged build the same string and must match it.
                return new List<string>()
                {
                    String.Format("{0}{1}_rel{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")),

                };
            }
        }


        /// <summary>
        /// Reading order.Kind means a null order throws; with no case labels, any other order is
        /// dropped.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            switch (order.Kind)
            {
            }
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                var orderList = new List<Order>();

                orderList.AddRange(base.PossibleOrders);

                return orderList;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var states = new List<State>()
                {
                    State.alarm,
                    State.damage,
                    State.sabotage,
                };

                states.AddRange(base.PossibleStates);

                return states;
            }
        }

        public string OID { get; set; }

        public event EventHandler<ObvariaStateEvent> OnStateChanged;
        public event EventHandler OnEventChanged;

        public List<ObvariaOID> ObvariaOIDStates()
        {
            return ObvariaSNMPData;
        }

        /// <summary>
        /// Works like ObvariaOutput's version. On a change against HasActive(s), the kernel sets
        /// the state, and a log follows only if SetState returned true; with no change, SetState is
        /// still called but nothing is logged. Example: relay off and val true sets it on and logs
        /// relayOn with beginText.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, Logs.Enum.LogType begin, string beginText, Logs.Enum.LogType end, string endText)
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

        /***
        * Logs
        * **/
        private void AddLog(AppObject ao, bool val, Logs.Enum.LogType begin, string beginText, Logs.Enum.LogType end, string endText)
        {
            // true logs the begin type and text, false logs the end ones, timed with DateTime.Now.
            if (val)
            {
                var log = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now, true);
                if (log != null)
                {
                    Kernel.Instance.AddLog(log);
                }
            }
            else
            {
                var log = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now, true);
                if (log != null)
                {
                    Kernel.Instance.AddLog(log);
                }
            }
        }

        public void SetRelayState(int val)
        {
            // Relay texts are plain translations with no event description, and Tools.IntToBool
            // decides which of the two SetElemState logs.
            SetElemState(this, State.on, Tools.IntToBool(val), Logs.Enum.LogType.relayOn, dictionary.Instance["Relay on"], Logs.Enum.LogType.relayOff, dictionary.Instance["Relay off"]);
        }

        /// <summary>
        /// Unmatched descriptions are ignored and incomplete events change nothing. desc is widened
        /// for the error log once a match is found.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            var desc = Name;
            try
            {
                // Unlike ObvariaOutput, a null response throws for every request, including those
                // for other objects, and so ends with this relay marked disconnected.
                if (e.Response == null)
                {
                    throw new Exception(dictionary.Instance["NoData"]);
                }
                if (e.Request.Description == String.Format("{0}{1}_rel{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")))
                {
                    desc = Name + e.Request.Description;
                    if (e.IsComplete)
                    {
                        if (!HasActive(State.connected))
                        {
                            // Connected is written only when not yet active; IsComplete is true
                            // here.
                            Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(e.IsComplete));
                        }
                        var res = e.Response.FirstOrDefault();
                        if (res != null)
                        {
                            if (res.Data == null)
                            {
                                throw new Exception(dictionary.Instance["NoData"]);
                            }
                            // Anything but Integer32 throws into the catch, which marks the relay
                            // disconnected and logs with desc.
                            if (!(res.Data is Integer32))
                            {
                                string type = dictionary.Instance["UnknownDataType"];
                                Type dataType = res.Data.GetType();
                                if (dataType != null) type = dataType.Name;
                                throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " +
                                    dictionary.Instance["Received data type"] + ": " + type);
                            }
                            int val = (res.Data is Null) ? 0 : ((Integer32)res.Data).ToInt32();

                            SetRelayState(val);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + desc + " ", ex);
            }
        }

        /// <summary>
        /// Polls once through the root central unit and returns the raw integer. It returns null if
        /// there is no ObvariaCentralUnit root, a non-network SNMP error occurs, or the reply is
        /// unusable. SocketException and SharpSnmpLib TimeoutException propagate, and other
        /// exceptions are logged here.
        /// </summary>
        public int? AskForRelayState()
        {
            int? val = null;
            try
            {
                var cu = AppObjects.Instance.FindRoot(this) as ObvariaCentralUnit;
                if (cu != null)
                {
                    var community = "";
                    // One variable list for this relay's name is built once and resent on each
                    // attempt.
                    List<Variable> list_to_ask = cu.GetVariableDeviceStateByPattern(String.Format("{0}{1}_rel{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")), this);
                    int attempIndex = 0;
                    // Each failed send raises attempIndex, and a success jumps it to MaxAttempts.
                    // Were MaxAttempts 2, one network failure would pause and retry, and a second
                    // would throw resp.ErrorException.
                    while (attempIndex < ObvariaHelper.MaxAttempts)
                    {
                        var resp = cu.SendMessage(list_to_ask, community);
                        if (resp.HasError)
                        {
                            attempIndex++;
                            // Only network failures are retried. The final ErrorException escapes
                            // only as a SocketException or TimeoutException; any other type is
                            // logged by the general catch, and null is returned.
                            if (resp.IsAnyNetworkException())
                            {
                                val = null;
                                if (attempIndex == ObvariaHelper.MaxAttempts)
                                    throw resp.ErrorException;
                                System.Threading.Thread.Sleep(cu.AskStateTimeoutInSecounds());
                                continue;
                            }
                            // Other SNMP errors end polling at once: the relay is marked
                            // disconnected, pauses for AskStateTimeoutInSecounds, and returns
                            // null.
                            val = null;
                            SetConnectedState(false);
                            System.Threading.Thread.Sleep(cu.AskStateTimeoutInSecounds());
                            return val;

                        }
                        attempIndex = ObvariaHelper.MaxAttempts;
                        // Connected is set before the payload is validated; a null or mistyped
                        // payload throws, and the catch sets it back to disconnected.
                        SetConnectedState(true);
                        if (resp.Data != null)
                        {
                            var res = resp.Data.FirstOrDefault();
                            if (res != null)
                            {
                                if (res.Data == null)
                                {
                                    throw new Exception(dictionary.Instance["NoData"]);
                                }
                                if (!(res.Data is Integer32))
                                {
                                    string type = dictionary.Instance["UnknownDataType"];
                                    Type dataType = res.Data.GetType();
                                    if (dataType != null) type = dataType.Name;
                                    throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " +
                                        dictionary.Instance["Received data type"] + ": " + type);
                                }
                                val = ((Integer32)res.Data).ToInt32();
                            }
                        }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw ex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException mex)
            {
                throw mex;
            }
            catch (Exception ex)
            {
                val = null;
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria AskForFLUState " + Name + " ", ex);
            }
            return val;
        }

        public void SetConnectedState(bool val)
        {
            Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
        }

        /// <summary>
        /// Always true; list is not modified.
        /// </summary>
        public bool ConnectElement(ref IList<Variable> list)
        {
            return true;
        }

        public ObvariaRelay() : base() { }

        /// <summary>
        /// RelayNumber goes to the Output base constructor, and null event or area numbers become
        /// 0. Parent fields, OID and SNMP data are left unset.
        /// </summary>
        public ObvariaRelay(string name, long parentId, ObvariaJSONRelay jsonOutput) : base(name, jsonOutput.RelayNumber, parentId)
        {
            EventNumber = jsonOutput.EventNumber.HasValue ? jsonOutput.EventNumber.Value : 0;
            AreaNumber = jsonOutput.AreaNumber.HasValue ? jsonOutput.AreaNumber.Value : 0;
            Negation = jsonOutput.Negation;
        }
    }
}
