/*
 * Represents a panel output whose on state comes over SNMP from the central unit at the root of
 * its object tree. AskForOutputState polls through that unit and returns the raw integer, retrying
 * network failures. RaiseStateChanged reads a state event and passes the value to SetOutputState.
 * SetOutputState goes through SetElemState, which updates the kernel state and logs only when the
 * state flips. Both paths identify the output by a name built from ParentDeviceType,
 * ParentDeviceNumber and Nb, and both keep State.connected in step with whether data arrived.
 */
using Lextm.SharpSnmpLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Utilities;
using Obvaria.Interfaces;
using Obvaria.Events;
using Obvaria.Configuration;
using System.Net.Sockets;
using Logs.Enum;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaOutput : Output, IObvariaIOR
    {
        /// <summary>
        /// Selects the event text that ObvariaHelper.GetEventDescription adds to both log messages
        /// in SetOutputState; it is 0 when the JSON had no event number.
        /// </summary>
        public int EventNumber { get; set; }

        public long ObvariaDeviceId { get; set; }

        public ObvariaElementType ObvariaElement { get; set; }

        public int AreaNumber { get; set; }

        public int Negation { get; set; }

        /// <summary>
        /// Neither constructor sets ParentDeviceType or ParentDeviceNumber, yet every SNMP name
        /// here is built from them, so they have to be assigned before polling or event matching.
        /// </summary>
        public string ParentDeviceType { get; set; }

        public long ParentDeviceNumber { get; set; }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // A new list on every get, with these five output types first and then whatever
                // Output lists.
                var logTypes = new List<LogType>()
                {
                    LogType.outputStateOn,
                    LogType.outputStateOff,
                    LogType.alarmReset,
                    LogType.detectorActivation,
                    LogType.alarm
                    };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        /// <summary>
        /// ObvariaOIDStates hands this list out directly, and nothing in this class fills it, so it
        /// is null until assigned.
        /// </summary>
        public List<ObvariaOID> ObvariaSNMPData { get; set; }

        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                // D2 pads to at least two digits: type "dev", parent 3 and Nb 7 give
                // "dev03_out07_raw", while Nb 123 gives "_out123_". AskForOutputState and
                // RaiseStateChanged rebuild the same string, so all three must stay identical.
                return new List<string>()
                {
                    String.Format("{0}{1}_out{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")),

                };
            }
        }

        internal override void DoCommand(Order order)
        {
            // do nothing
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
                    State.damage,
                };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        public List<ObvariaOID> ObvariaOIDStates()
        {
            // Returns the stored instance itself, or null if it was never set.
            return ObvariaSNMPData;
        }

        public string OID { get; set; }

        public event EventHandler<ObvariaStateEvent> OnStateChanged;
        public event EventHandler OnEventChanged;

        /// <summary>
        /// Compares val with HasActive(s). On a change it asks the kernel to set the state and logs
        /// only if SetState reports success; with no change it still calls SetState but writes no
        /// log. Example: output already on and val true gives a silent SetState, then val false
        /// sets it off and logs end with endText.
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

        /***
        * Logs
        * **/
        private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            // val picks the log: true writes the begin type and text, false writes the end ones,
            // both stamped with local time.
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

        /// <summary>
        /// Polls once and returns the raw integer, or null when the root is not a central unit, a
        /// non-network SNMP error occurs, or the reply is unusable. Only SocketException and
        /// SharpSnmpLib TimeoutException reach the caller.
        /// </summary>
        public int? AskForOutputState()
        {
            int? val = null;
            try
            {
                // Any root that is not an ObvariaCentralUnit leaves val null, and nothing is sent.
                var cu = AppObjects.Instance.FindRoot(this) as ObvariaCentralUnit;
                if (cu != null)
                {
                    var community = "";
                    List<Variable> list_to_ask = cu.GetVariableDeviceStateByPattern(String.Format("{0}{1}_out{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")), this);
                    int attempIndex = 0;
                    // attempIndex counts failed sends, and a success jumps it to MaxAttempts to
                    // end the loop. Were MaxAttempts 3, two network failures would each pause and
                    // retry, and the third would throw.
                    while (attempIndex < ObvariaHelper.MaxAttempts)
                    {
                        var resp = cu.SendMessage(list_to_ask, community);
                        if (resp.HasError)
                        {
                            attempIndex++;
                            // The ErrorException thrown on the last attempt leaves this method
                            // only as a SocketException or TimeoutException. Any other type is
                            // logged by the general catch, and null is returned.
                            if (resp.IsAnyNetworkException())
                            {
                                val = null;
                                if (attempIndex == ObvariaHelper.MaxAttempts)
                                    throw resp.ErrorException;
                                System.Threading.Thread.Sleep(cu.AskStateTimeoutInSecounds());
                                continue;
                            }
                            // Other SNMP errors are not retried: the output is marked disconnected
                            // and, after the same pause, null is returned.
                            val = null;
                            SetConnectedState(false);
                            System.Threading.Thread.Sleep(cu.AskStateTimeoutInSecounds());
                            return val;

                        }
                        // Connected is set before the payload is checked, so a bad payload below
                        // still flips it back to disconnected in the catch.
                        attempIndex = ObvariaHelper.MaxAttempts;
                        SetConnectedState(true);
                        if (resp.Data != null)
                        {
                            // Only the first returned variable is used; a null or empty Data list
                            // leaves val null.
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
                // val is still null here because it is assigned only after every check has passed.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria AskForFLUState " + Name + " ", ex);
            }
            return val;
        }

        public void SetOutputState(int val)
        {
            // Both the on and off texts carry the event description for EventNumber and this raw
            // value. SetElemState picks one by the boolean from Tools.IntToBool.
            SetElemState(this, State.on, Tools.IntToBool(val), LogType.outputStateOn, dictionary.Instance["Output on"] + " " + ObvariaHelper.GetEventDescription(EventNumber, val, ""), LogType.outputStateOff, dictionary.Instance["Output off"] + " " + ObvariaHelper.GetEventDescription(EventNumber, val, ""));
        }

        /// <summary>
        /// Only a request whose description equals this output's name is processed, and only a
        /// complete one changes states. Once matched, desc becomes name plus description, so the
        /// error log shows which object failed.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            var desc = Name;
            try
            {
                // A missing response is an error only for this output's own request; for any other
                // request it is ignored.
                if (e.Response == null && e.Request.Description == String.Format("{0}{1}_out{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")))
                {
                    throw new Exception(dictionary.Instance["NoData"]);
                }
                if (e.Request.Description == String.Format("{0}{1}_out{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")))
                {
                    desc = Name + e.Request.Description;
                    if (e.IsComplete)
                    {
                        // Connected is written only when not already active, so a steady link
                        // costs no kernel call per event; IsComplete is true at this point.
                        if (!HasActive(State.connected))
                        {
                            Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(e.IsComplete));
                        }
                        // An empty response changes nothing beyond connected.
                        var res = e.Response.FirstOrDefault();
                        if (res != null)
                        {
                            if (res.Data == null)
                            {
                                throw new Exception(dictionary.Instance["NoData"]);
                            }
                            // Integer32 and SNMP Null pass; any other type throws into the catch
                            // below.
                            if (!(res.Data is Integer32) && !(res.Data is Null))
                            {
                                string type = dictionary.Instance["UnknownDataType"];
                                Type dataType = res.Data.GetType();
                                if (dataType != null) type = dataType.Name;
                                throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " +
                                    dictionary.Instance["Received data type"] + ": " + type);
                            }
                            // An SNMP Null counts as 0.
                            int val = (res.Data is Null) ? 0 : ((Integer32)res.Data).ToInt32();
                            SetOutputState(val);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure above, including NoData and a wrong type, marks the output
                // disconnected and is logged with desc.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + desc + " ", ex);
            }
        }

        public void SetConnectedState(bool val)
        {
            Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
        }

        /// <summary>
        /// Returns true and leaves list as it was.
        /// </summary>
        public bool ConnectElement(ref IList<Variable> list)
        {
            return true;
        }

        public ObvariaOutput() : base() { }

        /// <summary>
        /// Null event or area numbers become 0 and Negation is copied, while the parent fields, OID
        /// and SNMP data stay unset.
        /// </summary>
        public ObvariaOutput(string name, long parentId, ObvariaJSONOutput jsonOutput) : base(name, jsonOutput.OutputNumber, parentId)
        {
            EventNumber = jsonOutput.EventNumber.HasValue ? jsonOutput.EventNumber.Value : 0;
            AreaNumber = jsonOutput.AreaNumber.HasValue ? jsonOutput.AreaNumber.Value : 0;
            Negation = jsonOutput.Negation;
        }
    }
}
