/*
 * Models one area (partition) of a device polled over SNMP, and turns its area state value into
 * kernel states and logs. The OID description "areaNN_state", built from PartitionNb padded to two
 * digits, is the key shared by PossibleSNMPObjects, VaryaOIDStates, RaiseStateChanged and
 * AskForAreaState. RaiseStateChanged handles pushed responses: it decodes the first Integer32 into
 * an ObvariaAreaState and passes its flags to SetElemState, which changes state and writes begin
 * or end logs only on a real transition. AskForAreaState polls the root VaryaCentralUnit itself,
 * retrying network errors, and returns the decoded state to the caller. Detector, input, output
 * and relay membership is also found by walking up to that root and filtering by partition number.
 */
using Logs;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using Obvaria.States;
using System.Xml.Serialization;
using IntegrationsCommunication.SNMP;
using System.Threading;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A class that represents area in Varepy
    /// </summary>
    [Serializable]
    public class VaryaArea : Partition, IObvariaElement, Varya.Interfaces.IVaryaElement, INotifyStateAndElement, IUndeletableElement
    {
        /// <summary>
        /// OID where alarm type is stored
        /// </summary>
        public string OID { get; set; }
        /// <summary>
        /// Type of area
        /// </summary>
        public int AreaType { get; set; }
        /// <summary>
        /// Is area active or not
        /// </summary>
        public int IsEnabled { get; set; }
        /// <summary>
        /// The order number of area on device
        /// </summary>
        public int AreaOrdinalNb { get; set; }
        /// <summary>
        /// Description of area
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Id of device
        /// </summary>
        public long VaryaDeviceId { get; set; }

        // IObvariaElement under its Obvaria names, for the callers that reach this element through it.
        long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
        Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
        /// <summary>
        /// Hands back the same filtered list that VaryaOIDStates builds, so callers using the
        /// interface see only this area's state OIDs.
        /// </summary>
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }

        /// <summary>
        /// Type of Varya element
        /// </summary>
        public ObvariaElementType VaryaElement { get; set; }

        /// <summary>
        /// SNMP data that has changed, only this data will be called for data change
        /// </summary>
        public List<ObvariaOID> VaryaSNMPData { get; set; }

        /// <summary>
        /// All OIDs for Varya element
        /// </summary>
        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            // A new list is built on every read; for example PartitionNb 3 gives "area03_state"
            // and PartitionNb 12 gives "area12_state".
            get
            {
                //it is a list because also for variaNIS it can be more than one possible value for one element type
                List<string> list = new List<string>
                {
                    string.Format("area{0}_state", PartitionNb.ToString("D2"))
                };

                return list;
            }

        }

        /// <summary>
        /// Returns all detectors that belongs to area
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> AllAreaDetectors
        {
            get
            {
                // Starts empty, so if there is no root or the root is not a VaryaCentralUnit the
                // caller gets an empty sequence rather than null.
                List<long> list = new List<long>();
                AppObject topParent = AppObjects.Instance.FindRoot(this);
                if (topParent != null && topParent is VaryaCentralUnit)
                {
                    // Detectors are matched on their PartitionNb, while inputs, outputs and relays
                    // below are matched on AreaNumber; ToList evaluates the result at once, so
                    // each read walks the tree again.
                    list = ((VaryaCentralUnit)topParent).AllDetectors.Where(x => x.PartitionNb == PartitionNb).Select(x => x.Id).ToList();
                }
                return list;
            }
        }
        /// <summary>
        /// Returns all inputs that belongs to area
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> Inputs
        {
            get
            {
                List<long> list = new List<long>();
                AppObject topParent = AppObjects.Instance.FindRoot(this);
                if (topParent != null && topParent is VaryaCentralUnit)
                {
                    // Only inputs whose AreaNumber equals this area's PartitionNb are kept, and
                    // their Ids are returned.
                    list = ((VaryaCentralUnit)topParent).AllInputs.Where(x => x.AreaNumber == PartitionNb).Select(x => x.Id).ToList();
                }
                return list;
            }
        }
        /// <summary>
        /// Returns all outputs that belongs to area
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> Outputs
        {
            get
            {
                List<long> list = new List<long>();
                AppObject topParent = AppObjects.Instance.FindRoot(this);
                if (topParent != null && topParent is VaryaCentralUnit)
                {
                    // Same lookup as Inputs, applied to the root's outputs.
                    list = ((VaryaCentralUnit)topParent).AllOutputs.Where(x => x.AreaNumber == PartitionNb).Select(x => x.Id).ToList();
                }
                return list;
            }
        }
        /// <summary>
        /// Returns all relays that belongs to area
        /// </summary>
        [XmlIgnore]
        public IEnumerable<long> Relays
        {
            get
            {
                List<long> list = new List<long>();
                AppObject topParent = AppObjects.Instance.FindRoot(this);
                if (topParent != null && topParent is VaryaCentralUnit)
                {
                    // Same lookup as Inputs, applied to the root's relays.
                    list = ((VaryaCentralUnit)topParent).AllRelays.Where(x => x.AreaNumber == PartitionNb).Select(x => x.Id).ToList();
                }
                return list;
            }
        }

        /// <summary>
        /// Set element state
        /// </summary>
        /// <param name="ao">Element for state change</param>
        /// <param name="s">State </param>
        /// <param name="val">Change state value</param>
        /// <param name="begin">Begin log</param>
        /// <param name="beginText">Text of  begin log</param>
        /// <param name="end">End log</param>
        /// <param name="endText">Text of  end log</param>
        public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            // HasActive is checked on this area while the state is set on ao; every call in this
            // class passes this as ao, so the test compares against the area's own current state.
            if (HasActive(s) != val)
            {
                // A log is written only when the kernel reports that it applied the change, so
                // repeated identical device values never produce duplicate begin or end logs.
                if (Kernel.Instance.SetState(ao, s, val))
                {
                    AddLog(ao, val, begin, beginText, end, endText);
                    if (s == State.alarm)
                    {
                        // Only the rising edge of alarm also sets alarmProgram on this area;
                        // turning alarm off here leaves alarmProgram as it is.
                        if (val) // true
                            Kernel.Instance.SetState(this, State.alarmProgram, val);
                    }
                }
            }
            else //if there is no state change redraw icon
                Kernel.Instance.SetState(ao, s, val);
        }

        /// <summary>
        /// Sets to current model log message for incoming change
        /// </summary>
        /// <param name="ao">Element for state change</param>
        /// <param name="val">Change state value</param>
        /// <param name="begin">Begin log</param>
        /// <param name="beginText">Text of  begin log</param>
        /// <param name="end">End log</param>
        /// <param name="endText">Text of  end log</param>
        private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText)
        {
            // Picks the log by direction: a true value uses the begin type and text, a false value
            // uses the end type and text.
            DeviceLog log = null;
            if (val)
            {
                if (begin == LogType.alarm)
                {
                    // A begin type of alarm creates an Alarm object, while every other begin type,
                    // and every end log, becomes a plain DeviceLog.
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
                Kernel.Instance.AddLog(log);

            }
        }
        /// <summary>
        /// All OIDs that contain VaryaStateCode in its value
        /// </summary>
        /// <returns></returns>
        public List<ObvariaOID> VaryaOIDStates()
        {
            // Keeps only entries whose Description matches exactly; with PartitionNb 5, only
            // "area05_state" entries survive, and the result is empty if none match.
            List<ObvariaOID> list = new List<ObvariaOID>();
            foreach (var v in VaryaSNMPData)
            {
                if (v.Description == string.Format("area{0}_state", PartitionNb.ToString("D2")))
                {
                    list.Add(v);
                }
            }
            return list;
        }

        /// <summary>
        /// Event that indicate if state changed
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ObvariaStateEvent> OnStateChanged;

        /// <summary>
        /// NonSerialized keeps subscribed handlers out of the serialized area, matching
        /// OnStateChanged.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler OnEventChanged;
        /// <summary>
        /// Method that raises event when state of device has changed
        /// </summary>
        /// <param name="e"></param>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            // desc starts as the area name and gains the OID description once the request matches,
            // so the error log written in the catch names the OID that failed.
            string desc = Name;
            try
            {
                // A missing response is routed through the catch, which marks the area
                // disconnected and logs the error.
                if (e.Response == null)
                    throw new Exception(Translation.dictionary.Instance["NoData"]);

                // Events for other OIDs are ignored without any state change.
                if (e.Request.Description == string.Format("area{0}_state", PartitionNb.ToString("D2")))
                {
                    desc = Name + e.Request.Description;
                    // Incomplete events are skipped and leave the connected state untouched.
                    if (e.IsComplete)
                    {
                        // Connected is set before parsing; if parsing then throws, the catch sets
                        // it back to false.
                        Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                        // Only the first returned variable is read; an empty response leaves every
                        // state as it was.
                        var state = e.Response.FirstOrDefault();
                        if (state != null)
                        {
                            if (state.Data == null)
                                throw new Exception(Translation.dictionary.Instance["NoData"]);
                            // Any data type other than Integer32 raises an error that names the
                            // received type, or a translated placeholder if GetType yields
                            // nothing.
                            if (!(state.Data is Lextm.SharpSnmpLib.Integer32))
                            {
                                string typeName = Translation.dictionary.Instance["UnknownDataType"];
                                var type = state.Data.GetType();
                                if (type != null)
                                    typeName = type.Name;
                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeName);
                            }
                            ObvariaAreaState areaState = new ObvariaAreaState((state.Data is Lextm.SharpSnmpLib.Null) ? 0 : ((Lextm.SharpSnmpLib.Integer32)state.Data).ToInt32());
                            if (areaState != null)
                            {
                                // Armed follows the device flag directly, logging armed or
                                // disarmed on each change.
                                SetElemState(this, State.armed, areaState.Armed, LogType.armed, Translation.dictionary.Instance["Partition armed"], LogType.disarmed, Translation.dictionary.Instance["Partition disarmed"]);
                                // Movement counts as an alarm only while armed; for example Armed
                                // true with Movement true sets alarm and clears violation, while
                                // Armed false with Movement true clears alarm and sets violation.
                                if (areaState.FLFAlarm || areaState.InputAlarm || (areaState.Armed && areaState.Movement))
                                {
                                    SetElemState(this, State.alarm, true, LogType.alarm, Translation.dictionary.Instance["Alarm"], LogType.endAlarm, Translation.dictionary.Instance["End of alarm"]);
                                    SetElemState(this, State.violation, false, LogType.violation, Translation.dictionary.Instance["Alarm"], LogType.endOfViolation, Translation.dictionary.Instance["End of alarm"]);
                                }
                                else
                                {
                                    SetElemState(this, State.alarm, false, LogType.alarm, Translation.dictionary.Instance["Alarm"], LogType.endAlarm, Translation.dictionary.Instance["End of alarm"]);
                                    SetElemState(this, State.violation, areaState.Movement, LogType.violation, Translation.dictionary.Instance["Violation"], LogType.endOfViolation, Translation.dictionary.Instance["EndOfViolationInAlarm"]);
                                }
                                // Any one of the three sabotage flags sets sabotage; sabotage
                                // clears only when all three are false.
                                if (areaState.Sabotage || areaState.InputSabotage || areaState.MagnetSabotage)
                                    SetElemState(this, State.sabotage, true, LogType.sabotage, Translation.dictionary.Instance["Sabotage"], LogType.endSabotage, Translation.dictionary.Instance["End of sabotage"]);
                                else
                                    SetElemState(this, State.sabotage, false, LogType.sabotage, Translation.dictionary.Instance["Sabotage"], LogType.endSabotage, Translation.dictionary.Instance["End of sabotage"]);

                                // Tamper is driven only by the two FLF tamper flags and is kept
                                // separate from sabotage, although both log with the same
                                // translated texts.
                                if (areaState.FLFIrTamper || areaState.FLFTamper)
                                    SetElemState(this, State.tamper, true, LogType.tamper, Translation.dictionary.Instance["Sabotage"], LogType.tamperClosed, Translation.dictionary.Instance["End of sabotage"]);
                                else
                                    SetElemState(this, State.tamper, false, LogType.tamper, Translation.dictionary.Instance["Sabotage"], LogType.tamperClosed, Translation.dictionary.Instance["End of sabotage"]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a missing response or an unexpected data type, ends
                // here: the area is marked disconnected and the exception is logged rather than
                // passed on to whoever raised the event.
                SetConnectedState(false);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + desc + " ", ex);
            }
        }

        /// <summary>
        /// Sets area connected state
        /// </summary>
        /// <param name="val">State value</param>
        public void SetConnectedState(bool val)
        {
            Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
        }

        /// <summary>
        /// Gets area state information
        /// </summary>
        public ObvariaAreaState AskForAreaState()
        {
            // Blocks the calling thread, including sleeps between attempts. It returns null when
            // there is no VaryaCentralUnit root, after a non-network error, or when the response
            // carries no data.
            ObvariaAreaState returnState = null;
            try
            {
                AppObject topParent = AppObjects.Instance.FindRoot(this);
                if (topParent != null && topParent is VaryaCentralUnit)
                {
                    string desc = "";
                    // The variable list is built once and reused for every attempt.
                    List<Lextm.SharpSnmpLib.Variable> oidPool = ((VaryaCentralUnit)topParent).GetVariableDeviceStateByPattern(string.Format("area{0}_state", PartitionNb.ToString("D2")), this);

                    // The counter advances only inside the body: errors increment it, and success
                    // jumps it to MaxAttempts.
                    for (int attempt = 0; attempt < VaryaHelper.MaxAttempts;)
                    {
                        SNMPResponse response = ((VaryaCentralUnit)topParent).SendMessage(oidPool, desc);

                        if (response.HasError)
                        {
                            attempt++;
                            // Network errors are retried after AskStateTimeout. For example, with
                            // MaxAttempts 3 the sequence is fail, sleep, fail, sleep, fail, then
                            // the last error is thrown, and connected is not changed along the
                            // way.
                            if (response.IsAnyNetworkException())
                            {
                                returnState = null;
                                if (attempt == VaryaHelper.MaxAttempts)
                                {
                                    throw response.ErrorException;
                                }
                                Thread.Sleep(((VaryaCentralUnit)topParent).AskStateTimeout);
                                continue;// try again SNMP ask for state 
                            }

                            // A non-network error gets no retry: the area is marked disconnected,
                            // the thread still sleeps once, and null is returned.
                            returnState = null;

                            SetConnectedState(false);
                            Thread.Sleep(((VaryaCentralUnit)topParent).AskStateTimeout);
                            return returnState;
                        }

                        // Ends the loop after this pass; connected is set before the data is
                        // checked, so an empty reply still leaves the area connected while
                        // returning null.
                        attempt = VaryaHelper.MaxAttempts;//no error exit loop
                        SetConnectedState(true);

                        if (response.Data != null)
                        {
                            //just the first element in list, all data is written in first element in list in message received from device
                            var state = response.Data.FirstOrDefault();
                            if (state != null)
                            {
                                // These type checks throw into the general catch below, which
                                // turns them into a null result and a disconnected area.
                                if (state.Data == null)
                                    throw new Exception(Translation.dictionary.Instance["NoData"]);
                                if (!(state.Data is Lextm.SharpSnmpLib.Integer32))
                                {
                                    string typeName = Translation.dictionary.Instance["UnknownDataType"];
                                    var type = state.Data.GetType();
                                    if (type != null)
                                        typeName = type.Name;
                                    throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeName);
                                }
                                // Unlike RaiseStateChanged, this only decodes the state and
                                // returns it; no kernel states or logs change here.
                                returnState = new ObvariaAreaState(((Lextm.SharpSnmpLib.Integer32)state.Data).ToInt32());
                            }
                        }
                    }
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Socket errors and SNMP timeouts, including the final network error thrown from
                // the retry loop, reach the caller without being logged or changing the connected
                // state; any other exception type is caught below.
                throw ex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                returnState = null;
                SetConnectedState(false);
                // Every other failure is logged with the area name and yields null with the area
                // marked disconnected.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Varya AskForAreaState " + Name + " ", ex);
            }
            return returnState;
        }
        /// <summary>
        /// AreaState constructor
        /// </summary>
        public VaryaArea()
        {
        }

        /// <summary>
        /// AreaState constructor for json 
        /// </summary>
        public VaryaArea(long parent, VaryaJSONArea jsonArea) : base(jsonArea.Name, parent, jsonArea.AreaId)
        {
            // The base receives the JSON name, the parent id and AreaId; an empty name falls back
            // to the translated word for area plus AreaId, so AreaId 4 becomes that word followed
            // by " 4".
            if (String.IsNullOrEmpty(Name))
                Name = Translation.dictionary.Instance["Area"] + " " + jsonArea.AreaId.ToString();
            AreaType = jsonArea.Type;
            IsEnabled = jsonArea.IsEnabled;
            Description = jsonArea.Description;
            // AreaNb, not AreaId, becomes AreaOrdinalNb.
            AreaOrdinalNb = jsonArea.AreaNb;
        }


        /// <summary>
        /// All states that can be assigned to Varya area element 
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Violation, sabotage and tamper, the extra states RaiseStateChanged sets, come
                // first, followed by everything the base partition offers.
                List<State> list = new List<State> { State.violation, State.sabotage, State.tamper };

                list.AddRange(base.PossibleStates);
                // Remove drops the first matching entry; these three states are never produced by
                // the area state handling in this class.
                list.Remove(State.entryDelay); // not for VarioNIS
                list.Remove(State.exitDelay); // not for VarioNIS
                list.Remove(State.notReady); // not for VarioNIS
                return list;
            }
        }
        
        /// <summary>
        /// All log types that can be assigned to Varepy area element 
        /// </summary>
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> list = new List<LogType>();
                // The base types come first; the additions cover the violation, alarm-end,
                // sabotage and tamper logs written by RaiseStateChanged, plus alarm confirmation
                // and alarm program types.
                list.AddRange(base.PossibleLogTypes);
                list.Add(LogType.violation);
                list.Add(LogType.endAlarm);
                list.Add(LogType.endOfViolation);
                list.Add(LogType.sabotage);
                list.Add(LogType.endSabotage);
                list.Add(LogType.confirmAlarm);
                list.Add(LogType.cancelAlarm);
                list.Add(LogType.alarmProgram);
                list.Add(LogType.endOfAlarmProgram);
                list.Add(LogType.activeAlarmProgram);
                list.Add(LogType.tamper);
                list.Add(LogType.tamperClosed);
                return list;
            }
        }
        /// <summary>
        /// Returns the base partition's orders unchanged; this area type adds none of its own.
        /// </summary>
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Now, there are no orders for Varepy and Varioval
                return base.PossibleOrders;
            }
        }


    }
}
