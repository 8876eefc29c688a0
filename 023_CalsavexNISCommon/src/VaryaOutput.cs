/*
 * Models outputs of a Varya central unit whose state is read over SNMP and kept in the Kernel.
 * VaryaOutput gets its value in two ways: AskForOutputState polls through the root
 * VaryaCentralUnit with retries and returns the number, while RaiseStateChanged takes a pushed
 * ObvariaStateEvent and feeds the number into SetOutputState, which sets the on state and writes a
 * device log. Both paths and PossibleSNMPObjects build the same variable name from
 * ParentDeviceType, ParentDeviceNumber and Nb, and both report link health through
 * SetConnectedState. The IO device classes hold OID templates, and the hash variants record where
 * the placeholder parts are and zero them.
 */
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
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
    public class VaryaOutput : Output, IObvariaIOR, Varya.Interfaces.IVaryaElement, IUndeletableElement
    {
        public event EventHandler<ObvariaStateEvent> OnStateChanged;
        public event EventHandler OnEventChanged;
        public int EventNumber { get; set; }
        public long VaryaDeviceId { get; set; }

        // IObvariaElement under its Obvaria names, for the callers that reach this element through it.
        long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
        Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
        System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }
        public ObvariaElementType VaryaElement { get; set; }
        public string OID { get; set; }

        /// <summary>
        /// Logs only on a real change: when this element's current value of s already equals val,
        /// SetState is still called but nothing is logged; otherwise a log is added only if
        /// SetState returns true. Example: output off, val true, SetState true gives one OutputOn
        /// entry, and a second call with val true logs nothing. The change test reads HasActive on
        /// this element, not on ao, and the caller in this class passes this.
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
        /// Chooses the begin type and text when val is true and the end pair when it is false,
        /// stamped with local time from DateTime.Now.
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
        /// Polls the output's value from the unit and returns it, or null when the root is not a
        /// VaryaCentralUnit, the reply carries no variable, or an error was caught and logged. It
        /// does not call SetOutputState; the caller decides what to do with the number.
        /// </summary>
        public int? AskForOutputState()
        {
            int? result = null;
            try
            {
                AppObject ao = AppObjects.Instance.FindRoot(this);
                if (ao != null && ao is VaryaCentralUnit)
                {
                    string msg = "";
                    // The variable name is the parent type, then the parent number and the output
                    // number, each padded to two digits: type X, parent 3, output 7 give
                    // X03_out07_raw. RaiseStateChanged and PossibleSNMPObjects build the same
                    // string, so all three must change together.
                    List<Variable> variables = ((VaryaCentralUnit)ao).GetVariableDeviceStateByPattern($"{ParentDeviceType}{ParentDeviceNumber.ToString("D2")}_out{Nb.ToString("D2")}_raw",this);
                    // i grows only on a failed send; a successful reply sets it to MaxAttempts, so
                    // the loop ends after that pass.
                    for (int i = 0; i < VaryaHelper.MaxAttempts;)
                    {
                        SNMPResponse snmpResult = ((VaryaCentralUnit)ao).SendMessage(variables, msg);
                        if (snmpResult.HasError)
                        {
                            i++;
                            // Network failures are retried with a wait of AskStateTimeout between
                            // tries; with MaxAttempts of 3 that is fail, wait, fail, wait, fail,
                            // and the third error is then thrown without a final wait.
                            if (snmpResult.IsAnyNetworkException())
                            {
                                result = null;
                                if (i == VaryaHelper.MaxAttempts)
                                {
                                    // An error that is a SocketException or an SNMP
                                    // TimeoutException leaves the method through the rethrowing
                                    // catches below; any other type lands in the general catch and
                                    // becomes a logged null.
                                    throw snmpResult.ErrorException;
                                }
                                Thread.Sleep(((VaryaCentralUnit)ao).AskStateTimeout);
                            }
                            else
                            {
                                // Any other SNMP error ends polling at once: the output is marked
                                // disconnected, the method still waits one AskStateTimeout, and
                                // then it returns null.
                                result = null;
                                SetConnectedState(false);
                                Thread.Sleep(((VaryaCentralUnit)ao).AskStateTimeout);
                                return result;
                            }
                        }
                        else
                        {
                            i = VaryaHelper.MaxAttempts;
                            SetConnectedState(true);
                            // A reply whose data is null or an empty list still counts as
                            // connected and leaves the result null.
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
                                    // An SNMP Null value reads as 0, so a Null reply and an
                                    // explicit 0 give the same result.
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
                // Socket and SNMP timeout failures go to the caller without a log entry and
                // without changing the connected state.
                throw ex;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException ex)
            {
                throw ex;
            }
            catch (Exception e)
            {
                // Every other failure, the data checks above included, marks the output
                // disconnected and goes to the error log; result is still null here because it is
                // assigned only after the last check that can throw.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Varya AskForFLUState " + Name + " ", e);
            }
            return result;
        }

        /// <summary>
        /// Maps the polled or pushed number to the on state through IntToBool; both log texts are
        /// built on every call from EventNumber and val, although only one of them is used.
        /// </summary>
        public void SetOutputState(int val)
        {
            SetElemState(this, State.on, val.IntToBool(), LogType.OutputOn, Translation.dictionary.Instance["Output on"] + " " + VaryaHelper.GetEventDescription(this.EventNumber, val, ""), LogType.OutputOff, Translation.dictionary.Instance["Output off"] + " " + VaryaHelper.GetEventDescription(this.EventNumber, val, ""));
        }

        /// <summary>
        /// Handles a pushed reading for any variable and acts only when the request description
        /// equals this output's variable name and the event is complete. The null Response check
        /// runs before that name test, so a null response marks this output disconnected and logs
        /// an error even when the event was for another variable.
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
                if (e.Request.Description == $"{ParentDeviceType}{ParentDeviceNumber.ToString("D2")}_out{Nb.ToString("D2")}_raw")
                {
                    // The longer name is used only in the error log text below.
                    name = this.Name + e.Request.Description;
                    if (e.IsComplete)
                    {
                        // Connected is written only when it is not already active, using the
                        // converted IsComplete value, which is true on this branch.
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
                            var value = (v.Data is Null) ? 0 : ((Integer32)v.Data).ToInt32();
                            SetOutputState(value);
                        }
                    }

                }
            }
            catch (Exception e1)
            {
                // Errors from the type checks land here too; once the description has matched, the
                // logged name carries the variable name as well.
                SetConnectedState(false);
                LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + name + " ", e1);
            }
        }

        public void SetConnectedState(bool val)
        {
            Kernel.Instance.SetState(this, State.connected, val.BoolToInt());
        }

        public VaryaOutput() { }
        /// <summary>
        /// jsonOutput.OutputNumber goes to the base constructor as the output's number; a missing
        /// EventNumber or AreaNumber becomes 0, and a null jsonOutput throws before this body runs.
        /// </summary>
        public VaryaOutput(string name, long parentId, VaryaJSONOutput jsonOutput) : base(name, jsonOutput.OutputNumber, parentId)
        {
            EventNumber = jsonOutput.EventNumber.HasValue ? jsonOutput.EventNumber.Value : 0;
            AreaNumber = jsonOutput.AreaNumber.HasValue ? jsonOutput.AreaNumber.Value : 0;
            Negation = jsonOutput.Negation;
        }

        /// <summary>
        /// Builds a new list on every read: the five output log types first, then those of Output.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> rezult = new List<LogType>();
                rezult.Add(LogType.OutputOn);
                rezult.Add(LogType.OutputOff);
                rezult.Add(LogType.OutputDamaged);
                rezult.Add(LogType.OutputDamageFixed);
                rezult.Add(LogType.OutputTimeoutDetected);
                rezult.AddRange(base.PossibleLogTypes);

                return rezult;
            }
        }

        public List<ObvariaOID> VaryaSNMPData { get; set; }
        /// <summary>
        /// Holds the single variable name this output answers to, the same string that the poll and
        /// push paths build.
        /// </summary>
        [XmlIgnore]
        public List<string> PossibleSNMPObjects
        {
            get
            {
                var rezult = new List<string>();
                rezult.Add($"{ParentDeviceType}{ParentDeviceNumber.ToString("D2")}_out{Nb.ToString("D2")}_raw");
                return rezult;
            }
        }

        internal override void DoCommand(Order order)
        {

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
        /// Adds damage ahead of the states from Output; a new list is built on each read.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> rezult = new List<State>();
                rezult.Add(State.damage);
                rezult.AddRange(base.PossibleStates);
                return rezult;
            }
        }

        /// <summary>
        /// Returns the VaryaSNMPData list itself, so changes made through the result show up in the
        /// property and through ObvariaOIDStates.
        /// </summary>
        public List<ObvariaOID> VaryaOIDStates()
        {
            return this.VaryaSNMPData;
        }

        public string ParentDeviceType { get; set; }
        public long ParentDeviceNumber { get; set; }
        public int AreaNumber { get; set; }
        public int Negation { get; set; }
        public bool ConnectElement(ref IList<Variable> list)
        { return true; }
    }


    /// <summary>
    /// Plain record of an IO device output read from JSON, with no Kernel state; CompareTo returns
    /// 1 for any argument, so these never compare as equal or smaller.
    /// </summary>
    [Serializable]
    public class VaryaIODeviceOutput : IComparable
    {
        public string OID { get; set; }
        public int EventNumber { get; set; }
        public int AreaNumber { get; set; }
        public int Negation { get; set; }

        public VaryaIODeviceOutput() { }

        /// <summary>
        /// ObjectId becomes OID unchanged; missing event and area numbers default to 0.
        /// </summary>
        public VaryaIODeviceOutput(VaryaJSONOutputIODevice jsonIODevice)
        {
            OID = jsonIODevice.ObjectId;
            EventNumber = jsonIODevice.EventNumber.HasValue ? jsonIODevice.EventNumber.Value : 0;
            AreaNumber = jsonIODevice.AreaNumber.HasValue ? jsonIODevice.AreaNumber.Value : 0;
            Negation = jsonIODevice.Negation;
        }

        public int CompareTo(object obj)
        {
            return 1;
        }
    }

    [Serializable]
    public class VaryaIODeviceHashOutput : VaryaIODeviceOutput
    {
        public int DetectorPosition { get; set; }
        public int AreaPosition { get; set; }
        public int ValuePosition { get; set; }

        public VaryaIODeviceHashOutput() { }

        /// <summary>
        /// Positions are indexes of whole dot-separated parts, or -1 when a placeholder is absent:
        /// OID 1.3.#T.#A.#V gives detector 2, area 3 and value 4, and becomes 1.3.0.0.0. Each
        /// placeholder is replaced by a single character, so the part count and these indexes still
        /// fit the zeroed OID; Replace also changes a placeholder inside a longer part, which
        /// IndexOf does not count.
        /// </summary>
        public VaryaIODeviceHashOutput(VaryaJSONOutputIODevice jsonIODevice) :base(jsonIODevice)
        {
            List<string> OidParts = OID.Split('.').ToList();
            DetectorPosition = OidParts.IndexOf("#T");
            AreaPosition = OidParts.IndexOf("#A");
            ValuePosition = OidParts.IndexOf("#V");
            OID = OID.Replace("#T", "0");
            OID = OID.Replace("#A", "0");
            OID = OID.Replace("#V", "0");
        }
    }

    [Serializable]
    public class VaryaIODeviceHashInput : VaryaIODeviceInput
    {
        public int DetectorPosition { get; set; }
        public int AreaPosition { get; set; }
        public int ValuePosition { get; set; }

        public VaryaIODeviceHashInput() { }

        /// <summary>
        /// Same placeholder parsing and zeroing as VaryaIODeviceHashOutput, run on the OID as it
        /// stands after the base constructor.
        /// </summary>
        public VaryaIODeviceHashInput(VaryaJSONInputIODevice jsonIODevice) : base(jsonIODevice)
        {
            List<string> OidParts = OID.Split('.').ToList();
            DetectorPosition = OidParts.IndexOf("#T");
            AreaPosition = OidParts.IndexOf("#A");
            ValuePosition = OidParts.IndexOf("#V");
            OID = OID.Replace("#T", "0");
            OID = OID.Replace("#A", "0");
            OID = OID.Replace("#V", "0");
        }
    }

    /// <summary>
    /// Every override here returns the VaryaOutput result unchanged, so an expander output differs
    /// from VaryaOutput only by its type.
    /// </summary>
    [Serializable]
    public class VaryaExpanderOutput : VaryaOutput
    {
        public VaryaExpanderOutput() { }
        public VaryaExpanderOutput(string name, long parent, VaryaJSONOutput jsonIODevice) : base(name, parent, jsonIODevice) { }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                return base.PossibleLogTypes;
            }
        }

        internal override void DoCommand(Order order)
        {
            base.DoCommand(order);
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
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

    /// <summary>
    /// Like VaryaExpanderOutput, this adds nothing over VaryaOutput beyond its type.
    /// </summary>
    [Serializable]
    public class VaryaCentralUnitOutput : VaryaOutput
    {
        public VaryaCentralUnitOutput() { }
        public VaryaCentralUnitOutput(string name, long parent, VaryaJSONOutput jsonIODevice) : base(name, parent, jsonIODevice) { }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                return base.PossibleLogTypes;
            }
        }

        internal override void DoCommand(Order order)
        {
            base.DoCommand(order);
        }

        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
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
