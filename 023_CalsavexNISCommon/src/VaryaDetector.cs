/*
 * Models one detector whose state arrives as SNMP poll events. RaiseStateChanged accepts only the
 * response for its own FLAnn_state object and decodes the integer through ObvariaFLAState. It then
 * pushes each flag into an application state via SetElemState, which writes through Kernel and
 * logs only real transitions. Temperature and voltage are read on demand, when DoCommand gets the
 * matching order, by climbing the parent chain to the VaryaCentralUnit that sends the SNMP
 * request. Every OID is picked by a description built from DetectorNb, so VaryaSNMPData must be
 * assigned before any poll or order. GetLogicalParents places the detector under its sector and
 * area, or under its physical parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lextm.SharpSnmpLib;
using Obvaria.Events;
using Obvaria.Interfaces;
using Obvaria.States;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Detector element that is both serialized and polled; the explicit IObvariaElement members
    /// below forward to the Varya-named members, so callers using either interface see the same
    /// data.
    /// </summary>
    [Serializable]
    public class VaryaDetector : Detector, IObvariaElement, Varya.Interfaces.IVaryaElement, INotifyStateAndElement, IObvariaDevice, IUndeletableElement
    {
        #region Serializable fields

        /// <summary>
        /// Numeric model code copied from the JSON record; IsVaryaFLADetector compares it against a
        /// fixed list, and the result decides whether RaiseStateChanged maps the magnet flag to
        /// State.open.
        /// </summary>
        public int DetectorType { get; set; }
        /// <summary>
        /// Backing value for the explicit ObvariaDeviceId property, so writing either one changes
        /// both.
        /// </summary>
        public long VaryaDeviceId { get; set; }

        // IObvariaElement under its Obvaria names, for the callers that reach this element through it.
        long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
        Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }
        /// <summary>
        /// Also returned and set through the explicit ObvariaElement property.
        /// </summary>
        public Obvaria.Configuration.ObvariaElementType VaryaElement { get; set; }
        public string ParentDeviceType { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// Plain serialized value; no logic in this class reads it.
        /// </summary>
        public int ParentDeviceNumber { get; set; }
        /// <summary>
        /// Filled from jsonDetector.FlmId by the JSON constructor; it is a number, distinct from
        /// MonitoringUnitId, which is the object id used for lookups.
        /// </summary>
        public int MonitoringUnitNumber { get; set; }
        /// <summary>
        /// Id of the object whose synchronized and wrongSerialNumber states this detector mirrors
        /// on each poll; 0 means none, and both mirrored states are then cleared.
        /// </summary>
        public long MonitoringUnitId { get; set; }
        /// <summary>
        /// Non-zero makes GetLogicalParents search for a VaryaSector whose Nb equals this value,
        /// ahead of any PartitionNb match.
        /// </summary>
        public int SectorId { get; set; }
        /// <summary>
        /// Copied from the JSON record; note that PossibleStates removes State.bypass from the list
        /// offered for this element.
        /// </summary>
        public int Bypass { get; set; }

        #endregion

        #region Private functions

        /// <summary>
        /// Returns true only when MonitoringUnitId is non-zero, the object is found, and it has
        /// State.synchronized active; a missing object counts as not synchronized.
        /// </summary>
        private bool IsSynchronized()
        {
            bool hasActiveState = false;
            // Id 0 skips the lookup entirely and reports false.
            if (MonitoringUnitId == 0) return false;
            AppObject synchronizedObj = AppObjects.Instance.GetAppObjectById(MonitoringUnitId);
            if (synchronizedObj == null)
            {
                hasActiveState = false;
            }
            else
            {
                hasActiveState = synchronizedObj.HasActive(State.synchronized);
            }

            return hasActiveState;
        }

        /// <summary>
        /// Same lookup as IsSynchronized, but reading State.wrongSerialNumber on the monitoring
        /// unit object.
        /// </summary>
        private bool HasFlmWrongSerialNumberState()
        {
            bool hasActiveState = false;
            if (MonitoringUnitId == 0) return false;
            AppObject WrongSerialNumberObj = AppObjects.Instance.GetAppObjectById(MonitoringUnitId);
            if (WrongSerialNumberObj == null)
            {
                hasActiveState = false;
            }
            else
            {
                hasActiveState = WrongSerialNumberObj.HasActive(State.wrongSerialNumber);
            }

            return hasActiveState;
        }

        /// <summary>
        /// Writes state s to ao and logs only on a real change: the change test reads this
        /// element's own states, and every call in this file passes this as ao. A log is added only
        /// when Kernel.SetState returns true and showLog is set. When the state already equals val,
        /// SetState is still called, without a log. Example: armed is false and fla.Armed is true,
        /// so SetState runs; showLog is false for armed, so no log is written.
        /// </summary>
        public void SetElemState(AppObject ao, State s, bool val, Logs.Enum.LogType begin, string beginText, Logs.Enum.LogType end, string endText, bool showLog = true)
        {
            if (HasActive(s) != val)
            {
                if (Kernel.Instance.SetState(ao, s, val))
                {
                    if (showLog)
                    {
                        AddLog(ao, val, begin, beginText, end, endText);
                    }
                    // Raising alarm also raises alarmProgram on this element; clearing alarm
                    // leaves alarmProgram untouched.
                    if (s == State.alarm)
                    {
                        if (val)
                        {
                            Kernel.Instance.SetState(this, State.alarmProgram, val);
                        }
                    }
                }
            }
            else
            {
                Kernel.Instance.SetState(ao, s, val);
            }
        }


        /// <summary>
        /// A true val logs the begin type and text and a false val logs the end type and text. Only
        /// a begin type of Alarm produces an Alarm object; every other case is a plain DeviceLog
        /// stamped with local DateTime.Now.
        /// </summary>
        private void AddLog(AppObject ao, bool val, Logs.Enum.LogType begin, string beginText, Logs.Enum.LogType end,
        string endText)
        {
            DeviceLog log;

            if (val)
            {
                if (begin == Logs.Enum.LogType.Alarm) log = new Alarm(begin, ao, ao.Name, beginText, DateTime.Now, null);
                else log = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now, true);
            }
            else
            {
                log = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now, true);
            }

            if (log != null) Kernel.Instance.AddLog(log);
        }

        #endregion

        #region IObvariaElement Members

        /// <summary>
        /// Filters VaryaSNMPData down to this detector's state OID, matched by its description.
        /// DetectorNb is padded to two digits, e.g. 7 gives FLA07_state, while 123 stays
        /// FLA123_state. The result is empty when nothing matches, and VaryaSNMPData must already
        /// be assigned.
        /// </summary>
        public List<ObvariaOID> VaryaOIDStates()
        {
            List<ObvariaOID> lst = new List<ObvariaOID>();
            foreach (ObvariaOID id in VaryaSNMPData)
            {
                if (id.Description == string.Format("FLA{0}_state", DetectorNb.ToString("D2")))
                {
                    lst.Add(id);
                }
            }
            return lst;
        }

        /// <summary>
        /// Handles one poll result. Events whose request description is not this detector's state
        /// OID are ignored, and incomplete events are dropped. Any exception, including a null
        /// response or an unexpected data type, ends in the catch, which marks the element
        /// disconnected and writes the error to the log file.
        /// </summary>
        public void RaiseStateChanged(ObvariaStateEvent e)
        {
            // Used only in the error message; it gains the OID description once the event is
            // recognised as this detector's.
            string name = Name;
            try
            {
                if(e.Response == null)
                    throw new Exception(Translation.dictionary.Instance["NoData"]);

                if (e.Request.Description == string.Format("FLA{0}_state", DetectorNb.ToString("D2")))
                {
                    name = Name + e.Request.Description;
                    if (e.IsComplete)
                    {
                        // Connected is set before the payload is parsed; a parse failure further
                        // down flips it back to false in the catch.
                        Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
                        // Only the first variable binding is read; an empty response leaves every
                        // other state unchanged.
                        Variable entry = e.Response.FirstOrDefault();

                        if(entry != null)
                        {
                            if(entry.Data == null)
                                throw new Exception(Translation.dictionary.Instance["NoData"]);

                            // Integer32 and SNMP Null are the only accepted payloads here, whereas
                            // GetTemperature and GetVoltage reject Null.
                            if(!(entry.Data is Integer32) && !(entry.Data is Null))
                            {
                                string typeStr = Translation.dictionary.Instance["UnknownDataType"];
                                Type type = entry.Data.GetType();
                                if(type != null)
                                    typeStr = type.Name;

                                throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeStr);
                            }

                            // An SNMP Null counts as 0.
                            ObvariaFLAState fla = new ObvariaFLAState(entry.Data is Null ? 0 : ((Integer32)entry.Data).ToInt32());
                            if (fla != null)
                            {
                                // Armed changes are applied silently (showLog false), unlike the
                                // other states below.
                                SetElemState(this, State.armed, fla.Armed, Logs.Enum.LogType.Armed, Translation.dictionary.Instance["armed"], Logs.Enum.LogType.Disarmed, Translation.dictionary.Instance["uarmed"], false);

                                // Models whose DetectorType is in the IsVaryaFLADetector list skip
                                // the open/closed gate mapping entirely.
                                if (!IsVaryaFLADetector())
                                {
                                    SetElemState(this, State.open, fla.MagnetOpened, Logs.Enum.LogType.GateOpened, Translation.dictionary.Instance["Gate opened"], Logs.Enum.LogType.GateClosed, Translation.dictionary.Instance["Gate closed"]); 
                                }

                                // With the alarm flag set, alarm is raised and tamper, sabotage
                                // and violation are cleared. The Sabotage, MagnetSabotage, Tamper,
                                // Lost, OutOfRange and Movement flags are not consulted in this
                                // branch, and damage keeps its previous value.
                                if (fla.Alarm)
                                {
                                    SetElemState(this, State.tamper, false, Logs.Enum.LogType.Tamper, Translation.dictionary.Instance["Sabotage"], Logs.Enum.LogType.TamperEnd, Translation.dictionary.Instance["End of sabotage"]);
                                    // Raising alarm here also raises alarmProgram through
                                    // SetElemState.
                                    SetElemState(this, State.alarm, true, Logs.Enum.LogType.Alarm, Translation.dictionary.Instance["Alarm"], Logs.Enum.LogType.AlarmEnd, Translation.dictionary.Instance["End of alarm"]);
                                    SetElemState(this, State.sabotage, false, Logs.Enum.LogType.Sabotage, Translation.dictionary.Instance["Sabotage"], Logs.Enum.LogType.SabotageEnd, Translation.dictionary.Instance["End of sabotage"]);
                                    SetElemState(this, State.violation, false, Logs.Enum.LogType.Violation, Translation.dictionary.Instance["Violation"], Logs.Enum.LogType.ViolationEnd, Translation.dictionary.Instance["EndOfViolationInAlarm"]);
                                }
                                else
                                {
                                    // No alarm flag: alarm is cleared and each remaining state
                                    // follows its flags.
                                    SetElemState(this, State.alarm, false, Logs.Enum.LogType.Alarm, Translation.dictionary.Instance["Alarm"], Logs.Enum.LogType.AlarmEnd, Translation.dictionary.Instance["End of alarm"]);
                                    // A tamper flag raises both sabotage and tamper, so sabotage
                                    // stays active while any of the three flags is set.
                                    if (fla.Sabotage || fla.MagnetSabotage || fla.Tamper)
                                    {
                                        SetElemState(this, State.sabotage, true, Logs.Enum.LogType.Sabotage, Translation.dictionary.Instance["Sabotage"], Logs.Enum.LogType.SabotageEnd, Translation.dictionary.Instance["End of sabotage"]);
                                    }
                                    else
                                    {
                                        SetElemState(this, State.sabotage, false, Logs.Enum.LogType.Sabotage, Translation.dictionary.Instance["Sabotage"], Logs.Enum.LogType.SabotageEnd, Translation.dictionary.Instance["End of sabotage"]);
                                    }
                                    if(fla.Tamper)
                                    {
                                        SetElemState(this,State.tamper, true, Logs.Enum.LogType.Tamper, Translation.dictionary.Instance["Sabotage"], Logs.Enum.LogType.TamperEnd, Translation.dictionary.Instance["End of sabotage"]); 
                                    }
                                    else
                                    {
                                        SetElemState(this,State.tamper, false, Logs.Enum.LogType.Tamper, Translation.dictionary.Instance["Sabotage"], Logs.Enum.LogType.TamperEnd, Translation.dictionary.Instance["End of sabotage"]); 
                                    }
                                    // Damage is active while either Lost or OutOfRange is set,
                                    // e.g. Lost false and OutOfRange true still gives damage.
                                    if (fla.Lost || fla.OutOfRange)
                                    {
                                        SetElemState(this, State.damage, true, Logs.Enum.LogType.Damage, Translation.dictionary.Instance["Damage"], Logs.Enum.LogType.DamageEnd, Translation.dictionary.Instance["End of damage"]);
                                    }
                                    else
                                    {
                                        SetElemState(this, State.damage, false, Logs.Enum.LogType.Damage, Translation.dictionary.Instance["Damage"], Logs.Enum.LogType.DamageEnd, Translation.dictionary.Instance["End of damage"]);
                                    }
                                    // Violation tracks Movement directly; its end log uses the
                                    // plain end-of-violation text, not the in-alarm text used
                                    // above.
                                    SetElemState(this, State.violation, fla.Movement, Logs.Enum.LogType.Violation, Translation.dictionary.Instance["Violation"], Logs.Enum.LogType.ViolationEnd, Translation.dictionary.Instance["End of violation"]);
                                }

                                // Re-read from the monitoring unit object on every state poll, so
                                // this element changes only when its own OID reports, not when the
                                // monitoring unit changes.
                                if(IsSynchronized())   //on recup état synchro de FLM
                                {
                                    SetElemState(this, State.synchronized, true, Logs.Enum.LogType.Synchronized, Translation.dictionary.Instance["synchronized"], Logs.Enum.LogType.Unsynchronized, Translation.dictionary.Instance["unsynchronized"]);
                                }
                                else
                                {
                                    SetElemState(this, State.synchronized, false, Logs.Enum.LogType.Synchronized, Translation.dictionary.Instance["synchronized"], Logs.Enum.LogType.Unsynchronized, Translation.dictionary.Instance["unsynchronized"]);
                                }

                                // Same mirroring as synchronized: no monitoring unit, or one
                                // without the state, clears wrongSerialNumber here.
                                if (HasFlmWrongSerialNumberState())
                                {
                                    SetElemState(this, State.wrongSerialNumber, true, Logs.Enum.LogType.WrongSerialNumberFLM, Translation.dictionary.Instance["WrongSerialNumberFLM"], Logs.Enum.LogType.WrongSerialNumberFLMRestored, Translation.dictionary.Instance["WrongSerialNumberFLMRestored"]);
                                }
                                else
                                {
                                    SetElemState(this, State.wrongSerialNumber, false, Logs.Enum.LogType.WrongSerialNumberFLM, Translation.dictionary.Instance["WrongSerialNumberFLM"], Logs.Enum.LogType.WrongSerialNumberFLMRestored, Translation.dictionary.Instance["WrongSerialNumberFLMRestored"]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a data type error, is reported as a lost connection.
                SetConnectedState(false);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + name + " ", exception);
            }
        }

        /// <summary>
        /// Converts the flag with Tools.BoolToInt before handing it to Kernel, matching the
        /// connected write in RaiseStateChanged.
        /// </summary>
        public void SetConnectedState(bool val)
        {
            Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
        }

        #endregion


        #region Constructeur

        /// <summary>
        /// Public parameterless constructor, which XmlSerializer requires in order to create
        /// instances; all fields keep their defaults.
        /// </summary>
        public VaryaDetector()
        {

        }

        //FLM
        public VaryaDetector(string name, long parent,int nb)
            : base(name, parent, nb)
        {

        }

        /// <summary>
        /// jsonDetector.DetectorId goes to the base constructor as the number argument, and AreaId
        /// becomes PartitionNb. FlmId fills MonitoringUnitNumber, not MonitoringUnitId, so
        /// mirroring synchronized and wrongSerialNumber stays off until MonitoringUnitId is set. A
        /// null jsonDetector throws while the base arguments are evaluated.
        /// </summary>
        public VaryaDetector(string name, long parent, VaryaJSONDetector jsonDetector)
            : base(name, parent, jsonDetector.DetectorId)
        {
            DetectorType = jsonDetector.DetectorType;
            MonitoringUnitNumber = jsonDetector.FlmId;
            PartitionNb = jsonDetector.AreaId;
            SectorId = jsonDetector.SectorId;
            Bypass = jsonDetector.Bypass;
        }
        #endregion

        #region AppObject Members
        /// <summary>
        /// Computed on each read from DetectorNb and excluded from XML; DetectorNb 5 yields
        /// FLA05_state, FLA05_temperature and FLA05_voltage.
        /// </summary>
        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                return new List<string> { $"FLA{DetectorNb.ToString("D2")}_state", $"FLA{DetectorNb.ToString("D2")}_temperature", $"FLA{DetectorNb.ToString("D2")}_voltage" };
            }
        }

        /// <summary>
        /// The OID list searched by description in VaryaOIDStates, GetTemperature and GetVoltage;
        /// nothing here initialises it.
        /// </summary>
        public List<ObvariaOID> VaryaSNMPData { get; set; }

        /// <summary>
        /// Starts from the base list, removes the first bypass entry if present, then appends the
        /// detector-specific states; Add does not check for duplicates already in the base list.
        /// </summary>
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> ret = new List<State>();
                ret.AddRange(base.PossibleStates);
                ret.Remove(State.bypass);
                ret.Add(State.open);
                ret.Add(State.overvoltage);
                ret.Add(State.undervoltage);
                ret.Add(State.tamper);
                ret.Add(State.damage);
                ret.Add(State.synchronized);
                ret.Add(State.transmitionError);
                ret.Add(State.wrongSerialNumber);
                ret.Add(State.flmError);

                return ret;
            }
        }

        /// <summary>
        /// Temperature and voltage orders come first, ahead of the base orders; DoCommand handles
        /// only these two kinds.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                List<Order> ret = new List<Order>() { new Order(OrderKind.Temperature), new Order(OrderKind.voltage) };
                ret.AddRange(base.PossibleOrders);
                return ret;
            }
        }
        /// <summary>
        /// Runs the temperature order: finds this detector's temperature OID, asks the nearest
        /// VaryaCentralUnit ancestor to query it, and logs the value. A missing OID writes a No
        /// event assigned error to both the device log and the file. Any exception is caught and
        /// logged the same two ways, so nothing propagates to DoCommand.
        /// </summary>
        public void GetTemperature()
        {
            try
            {
                ObvariaOID vOID = VaryaSNMPData.Where(x => x.Description == $"FLA{DetectorNb.ToString("D2")}_temperature").FirstOrDefault();
                if (vOID != null)
                {
                    AppObject a = AppObjects.Instance.GetAppObjectById(ParentId);
                    // Climbs ParentId links, one AppObjects lookup per level, until the object
                    // found is a VaryaCentralUnit.
                    while (!(a is VaryaCentralUnit))
                        a = AppObjects.Instance.GetAppObjectById(((SystemElem)a).ParentId);

                    if (a != null)
                    {
                        string logName = Name + vOID.Description;
                        IntegrationsCommunication.SNMP.SNMPResponse res = ((VaryaCentralUnit)a).SendMessage(((VaryaCentralUnit)a).GetVariableDeviceStateByPattern(vOID.Description, this), logName);
                        // A transport error is rethrown so the catch below logs it.
                        if (res.HasError) throw res.ErrorException;
                        // A response with no data ends the order without any log entry.
                        if (res.Data != null && res.Data.Any())
                        {
                            Variable entry = res.Data.FirstOrDefault();
                            if(entry != null)
                            {
                                if(entry.Data == null)
                                    throw new System.Exception(Translation.dictionary.Instance["NoData"]);

                                if(!(entry.Data is Integer32))
                                {
                                    string typeStr = Translation.dictionary.Instance["UnknownDataType"];
                                    Type type = entry.Data.GetType();
                                    if(type != null)
                                        typeStr = type.Name;

                                    throw new System.Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeStr);
                                }

                                // The integer is shown unchanged with a fixed °C suffix, e.g. 23
                                // gives the translated label followed by 23°C.
                                int val = ((Integer32)entry.Data).ToInt32();
                                string log = Translation.dictionary.Instance["Temperature"] + ": " + val.ToString() + "°C";
                                DeviceLog varyaLog = new DeviceLog(Logs.Enum.LogType.GetTemperature, this, Name, log, DateTime.Now, true);
                                Kernel.Instance.AddLog(varyaLog);
                            }
                        }
                    }
                }
                else
                {
                    DeviceLog varyaLog = new DeviceLog(Logs.Enum.LogType.LogError, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    Kernel.Instance.AddLog(varyaLog);

                    Utilities.LogsTools.AddLogToFile("VaryaDetector Temperature error " + Name + " " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (System.Exception ex)
            {
                DeviceLog varyaLog = new DeviceLog(Logs.Enum.LogType.LogError, this, Name, Translation.dictionary.Instance["Error"] + " " + VaryaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                Kernel.Instance.AddLog(varyaLog);

                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Error on get temperature " + Name + " " + VaryaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }

        /// <summary>
        /// Other order kinds fall through without effect here.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            switch (order.Kind)
            {
                case OrderKind.Temperature:
                    GetTemperature();
                    break;
                case OrderKind.voltage:
                    GetVoltage();
                    break;
            }
        }

        /// <summary>
        /// Same flow as GetTemperature, reading the voltage OID and logging with GetVoltage; e.g.
        /// 3600 is shown as 3600 mV.
        /// </summary>
        private void GetVoltage()
        {
            try
            {
                ObvariaOID vOID = VaryaSNMPData.Where(x => x.Description == $"FLA{DetectorNb.ToString("D2")}_voltage").FirstOrDefault();
                if (vOID != null)
                {
                    AppObject a = AppObjects.Instance.GetAppObjectById(ParentId);
                    while (!(a is VaryaCentralUnit))
                        a = AppObjects.Instance.GetAppObjectById(((SystemElem)a).ParentId);

                    if (a != null)
                    {
                        string logName = Name + vOID.Description;
                        IntegrationsCommunication.SNMP.SNMPResponse res = ((VaryaCentralUnit)a).SendMessage(((VaryaCentralUnit)a).GetVariableDeviceStateByPattern(vOID.Description, this), logName);
                        if (res.HasError) throw res.ErrorException;
                        if (res.Data != null && res.Data.Any())
                        {
                            Variable entry = res.Data.FirstOrDefault();
                            if(entry != null)
                            {
                                if (entry.Data == null)
                                    throw new Exception(Translation.dictionary.Instance["NoData"]);

                                if(!(entry.Data is Integer32))
                                {
                                    string typeStr = Translation.dictionary.Instance["UnknownDataType"];
                                    Type type = entry.Data.GetType();
                                    if(type != null)
                                        typeStr = type.Name;

                                    throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " + Translation.dictionary.Instance["Expected data type"] + ": Integer32 " + Translation.dictionary.Instance["Received data type"] + ": " + typeStr);
                                }

                                int val = ((Integer32)entry.Data).ToInt32();
                                string log = Translation.dictionary.Instance["Voltage"] + ": " + val.ToString() + " mV";
                                DeviceLog varyaLog = new DeviceLog(Logs.Enum.LogType.GetVoltage, this, Name, log, DateTime.Now, true);
                                Kernel.Instance.AddLog(varyaLog);
                            }
                        }
                    }
                }
                else
                {
                    DeviceLog varyaLog = new DeviceLog(Logs.Enum.LogType.LogError, this, Name, Translation.dictionary.Instance["No event assigned"], DateTime.Now, true);
                    Kernel.Instance.AddLog(varyaLog);

                    Utilities.LogsTools.AddLogToFile("VaryaDetector Voltage error " + Name + " " + Translation.dictionary.Instance["No event assigned"]);
                }
            }
            catch (System.Exception ex)
            {
                DeviceLog varyaLog = new DeviceLog(Logs.Enum.LogType.LogError, this, Name, Translation.dictionary.Instance["Error"] + " " + VaryaHelper.GetShortExceptionMessage(ex), DateTime.Now, true);
                Kernel.Instance.AddLog(varyaLog);

                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Error on get voltage " + Name + " " + VaryaHelper.GetFullExceptionMessage(ex) + " ", ex);
            }
        }
        #endregion

        #region INotifyStateAndElement Members

        public event EventHandler<ObvariaStateEvent> OnStateChanged;

        public event EventHandler OnEventChanged;

        #endregion

        /// <summary>
        /// Returns the first element whose Id equals ParentId, or the shared s_emptyParents when
        /// none matches.
        /// </summary>
        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            AppObject elem = elements.Where(e => (e.Id == this.ParentId)).FirstOrDefault();

            if (elem == null)
            {
                return s_emptyParents;
            }

            return new AppObject[] { elem };
        }

        /// <summary>
        /// A non-zero SectorId wins: the sector is added, then the area whose PartitionNb equals
        /// the sector's AreaNb, and PartitionNb is overwritten with that area's value. Example:
        /// SectorId 3 with sector 3 in area 2 returns sector 3 and area 2 and sets PartitionNb to
        /// 2. A found sector without its area returns only the sector. When no sector or area
        /// match, or both numbers are 0, the physical parent is used.
        /// </summary>
        public override IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements)
        {
            List<AppObject> ret = new List<AppObject>();
            if (SectorId != 0)
            {
                VaryaSector sector = elements.Where(x => x is VaryaSector && ((VaryaSector)x).Nb == SectorId).Select(a => a as VaryaSector).FirstOrDefault();
                if (sector != null)
                {
                    ret.Add(sector);

                    VaryaArea ar = elements.Where(x => x is VaryaArea && ((VaryaArea)x).PartitionNb == sector.AreaNb).Select(x => x as VaryaArea).FirstOrDefault();
                    if (ar != null)
                    {
                        PartitionNb = ar.PartitionNb;
                        ret.Add(ar);
                    }
                }
                else
                {
                    ret.AddRange(GetParents(elements));
                }
            }
            else if (PartitionNb != 0)
            {
                AppObject b = elements.Where(x => x is VaryaArea && ((VaryaArea)x).PartitionNb == PartitionNb).FirstOrDefault();
                if (b != null)
                {
                    if (b is VaryaArea) 
                    {
                        ret.Add(b);
                    }
                }
                else
                {
                    ret.AddRange(GetParents(elements));
                }
            }
            else
            {
                ret.AddRange(GetParents(elements));
            }
            return ret;
        }

        /// <summary>
        /// True only when DetectorType equals one of the listed codes; RaiseStateChanged uses it to
        /// skip the gate open/closed mapping.
        /// </summary>
        public bool IsVaryaFLADetector()
        {
            bool val = false;
            if ((DetectorType == 30) || (DetectorType == 33) || (DetectorType == 38) || (DetectorType == 39) || (DetectorType == 65) || (DetectorType == 66) || (DetectorType == 67) || (DetectorType == 68) || (DetectorType == 69) || (DetectorType == 31))
            {
                val = true;
            }

            return val;
        }

        /// <summary>
        /// Declared logical parent type; it matches the area that GetLogicalParents and
        /// LogicalParentID resolve to.
        /// </summary>
        public override Type TypeofParent
        {
            get { return typeof(VaryaArea); }
        }

        /// <summary>
        /// Aliases PartitionNb; the setter narrows long to int, which in an unchecked context drops
        /// the high bits of values beyond the int range.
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
        /// The detector's own log types come first, then the base list is appended; duplicates
        /// between the two are kept.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> lst = new List<Logs.Enum.LogType>() {   Logs.Enum.LogType.AlarmEnd,
                                                                                Logs.Enum.LogType.UNDEFINED,
                                                                                Logs.Enum.LogType.WrongSerialNumberFLM,
                                                                                Logs.Enum.LogType.WrongSerialNumberFLMRestored,
                                                                                Logs.Enum.LogType.StandByModeRestored,
                                                                                Logs.Enum.LogType.StandByModeImplemented,
                                                                                Logs.Enum.LogType.ReconditionOfDevice,
                                                                                Logs.Enum.LogType.StartUpMsg,
                                                                                Logs.Enum.LogType.GateClosed,
                                                                                Logs.Enum.LogType.GateOpened,
                                                                                Logs.Enum.LogType.Tamper,
                                                                                Logs.Enum.LogType.TamperEnd,
                                                                                Logs.Enum.LogType.Violation,
                                                                                Logs.Enum.LogType.ViolationEnd,
                                                                                Logs.Enum.LogType.Damage,
                                                                                Logs.Enum.LogType.GetVoltage,
                                                                                Logs.Enum.LogType.DamageEnd,
                                                                                Logs.Enum.LogType.Unsynchronized,
                                                                                Logs.Enum.LogType.Synchronized,
                                                                                Logs.Enum.LogType.GetTemperature,
                                                                                Logs.Enum.LogType.SabotageEnd,
                                                                                Logs.Enum.LogType.Reset,
                                                                                Logs.Enum.LogType.LogError
                                                                            };

                lst.AddRange(base.PossibleLogTypes);

                return lst;
            }
        }

        /// <summary>
        /// SNMP
        /// </summary>
        public string OID { get; set; }
        /// <summary>
        /// Plain serialized string; RaiseStateChanged and IsVaryaFLADetector branch on
        /// DetectorType, not on this.
        /// </summary>
        public string DeviceType { get; set; }
    }
}
