/*
 * Models one alarm area of an SNMP-polled central unit and turns its packed integer state into
 * kernel states and logs. The detector, input, output and relay id lists are recomputed on each
 * read: the area finds its root ObvariaCentralUnit and filters that unit's collections by the
 * area's number. State arrives in two ways. RaiseStateChanged handles an event whose request is
 * named "areaNN_state". AskForAreaState asks the central unit directly and retries on network
 * errors. The value is decoded into ObvariaAreaState; RaiseStateChanged routes each flag through
 * SetElemState, which logs real transitions via AddLog. A failure in either path marks the area
 * disconnected through SetConnectedState.
 */
using System;
using Logs.Enum;
using Newtonsoft.Json;
using Calsavex.NIS.Common;
using Utilities;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib.Messaging;
using System.Net.Sockets;
using System.Threading;
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.States;
using IntegrationsCommunication.SNMP;
using Lextm.SharpSnmpLib;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
#region Class ObvariaArea

/// <summary>
/// Представляет собой класс для взаимодействия с областью объекта охраны "Анарья".
/// </summary>  
 [global::System.Serializable]
public class ObvariaArea : Partition, IObvariaElement, INotifyStateAndElement, IUndeletableElement
{

    /// <summary>
    /// Получает или задает тип области объекта охраны "Анарья".
    /// </summary>  
    public int AreaType { get; set; }
    /// <summary>
    /// Получает или задает признак активности области объекта охраны "Анарья".
    /// </summary>  
    public int IsEnabled { get; set; }
    /// <summary>
    /// Получает или задает сквозной порядковый номер области объекта охраны "Анарья".
    /// </summary>  
    public int AreaOrdinalNb { get; set; }
    /// <summary>
    /// Получает или задает описание области объекта охраны "Анарья".
    /// </summary>  
    public string Description { get; set; }

    /// <summary>
    /// Получает или задает идентификатор устройства объекта охраны "Анарья", которому принадлежит область.
    /// </summary>  
    public long ObvariaDeviceId { get; set; }

    /// <summary>
    /// Получает или задает элемент микропрограммного обеспечения объекта охраны "Анарья" (см. <see cref="ObvariaElementType">ObvariaElementType</see>).
    /// </summary>
    public ObvariaElementType ObvariaElement { get; set; }

    /// <summary>
    /// Получает список идентификаторов датчиков в этой области.
    /// </summary>
    [XmlIgnore]
    public IEnumerable<long> AllAreaDetectors
    {
        get
        {
            // An empty list is the result whenever the area is not under an ObvariaCentralUnit, so
            // callers get no ids rather than null.
            var returningList = new List<long>();
            // The root lookup runs on every read, so the result follows the current object tree
            // and is never cached.
            var root = AppObjects.Instance.FindRoot(this);
            if ((root != null) && (root is ObvariaCentralUnit))
            {
                // Detectors are matched on their PartitionNb, while the input, output and relay
                // lists below match on AreaNumber.
                returningList = (root as ObvariaCentralUnit).AllDetectors.Where(x => (x.PartitionNb == PartitionNb)).Select(x => x.Id).ToList();
            }
            return returningList;
        }
    }

    /// <summary>
    /// Получает список идентификаторов входов в этой области.
    /// </summary>
    [XmlIgnore]
    public IEnumerable<long> Inputs
    {
        get
        {
            var returningList = new List<long>();
            var root = AppObjects.Instance.FindRoot(this);
            if ((root != null) && (root is ObvariaCentralUnit))
            {
                // Same lookup as AllAreaDetectors, but inputs are matched by AreaNumber against
                // this area's PartitionNb.
                returningList = (root as ObvariaCentralUnit).AllInputs.Where(x => (x.AreaNumber == PartitionNb)).Select(x => x.Id).ToList();
            }
            return returningList;
        }
    }

    /// <summary>
    /// Получает список идентификаторов выходов в этой области.
    /// </summary>
    [XmlIgnore]
    public IEnumerable<long> Outputs
    {
        get
        {
            var returningList = new List<long>();
            var root = AppObjects.Instance.FindRoot(this);
            if ((root != null) && (root is ObvariaCentralUnit))
            {
                // Outputs are matched by AreaNumber, as for inputs.
                returningList = (root as ObvariaCentralUnit).AllOutputs.Where(x => (x.AreaNumber == PartitionNb)).Select(x => x.Id).ToList();
            }
            return returningList;
        }
    }

    /// <summary>
    /// Получает список идентификаторов реле в этой области.
    /// </summary>
    [XmlIgnore]
    public IEnumerable<long> Relays
    {
        get
        {
            var returningList = new List<long>();
            var root = AppObjects.Instance.FindRoot(this);
            if ((root != null) && (root is ObvariaCentralUnit))
            {
                // Relays are matched by AreaNumber, as for inputs.
                returningList = (root as ObvariaCentralUnit).AllRelays.Where(x => (x.AreaNumber == PartitionNb)).Select(x => x.Id).ToList();
            }
            return returningList;
        }
    }

    /// <summary>
    /// Задает состояния элемента.
    /// </summary>  
    /// <param name="ao"> <see cref="NIS.Kernel.AppObject">объекта</see>.</param>  
    /// <param name="s"> <see cref="NIS.Kernel.State">Состояние элемента</see>.</param>  
    /// <param name="val">Значение присвоение для состояния.</param>  
    public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText)
    {
        // A log is considered only when the requested value differs from what HasActive reports,
        // so repeated polls with an unchanged flag write no new log entry.
        if (HasActive(s) != val)
        {
            // Logging and the alarmProgram follow-up happen only if the kernel's SetState returns
            // true for this change.
            if (Kernel.Instance.SetState(ao, s, val))
            {
                AddLog(ao, val, begin, beginText, end, endText);
                // Raising alarm also sets alarmProgram on this area itself, even when ao is a
                // different object.
                if (s == State.alarm && val)
                {
                    Kernel.Instance.SetState(this, State.alarmProgram, val);
                }
            }
        }
        else
        {
            // When the flag already matches, SetState is still called, but nothing is logged.
            Kernel.Instance.SetState(ao, s, val);
        }
    }

    /// <summary>
    /// Добавляет лог.
    /// </summary>
    /// <param name="ao">Объект взаимодействия.</param>
    /// <param name="val">Дополнительный параметр.</param>
    /// <param name="begin">Лог участия начала действия.</param>
    /// <param name="beginText">Сообщение о начале действия.</param>
    /// <param name="end">Лог участия окончания действия.</param>
    /// <param name="endText">Сообщение об окончании действия.</param>
    private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText)
    {
        DeviceLog log;
        // val picks the pair: true uses begin and beginText, false uses end and endText, so one
        // call site supplies both ends of a transition.
        if (val)
        {
            if (begin == LogType.alarm)
            {
                // An alarm start is recorded as an Alarm object rather than a plain DeviceLog;
                // every entry is stamped with local DateTime.Now.
                log = new Alarm(begin, ao, ao.Name, beginText, DateTime.Now);
            }
            else
            {
                log = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now);
            }
        }
        else
        {
            log = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now);
        }
        if (log != null)
        {
            Kernel.Instance.AddLog(log);
        }
    }



    /// <summary>
    /// Выставляет состояния объекта охраны в зависимости от события с данными SNMP.
    /// </summary>
    /// <param name="e">Событие с данными.</param>
    public void RaiseStateChanged(ObvariaStateEvent e)
    {
        // Holds the text used to identify the failing object in the error log; it starts as the
        // area name and gains the request description once the request matches.
        string stateOidData = Name;
        try
        {
            // A missing response is raised as an exception so the catch block marks the area
            // disconnected and logs it.
            if (e.Response == null) throw new Exception(Translation.dictionary.Instance["NoData"]);
            // Only requests for this area's state are handled; PartitionNb is padded to two
            // digits, so area 3 expects "area03_state" and area 12 expects "area12_state".
            if (e.Request.Description == string.Format("area{0}_state", PartitionNb.ToString("D2")))
            {

                stateOidData = Name + e.Request.Description;
                // An incomplete event is ignored without touching the connected state.
                if (e.IsComplete)
                {
                    // Connected is set before the payload is checked; a bad payload later throws
                    // and the catch flips it back to disconnected.
                    Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(true));

                    // Only the first variable of the response is decoded; an empty response leaves
                    // every state but connected unchanged.
                    Variable respVar = e.Response.FirstOrDefault();
                    if (respVar != null)
                    {
                        if (respVar.Data == null) throw new Exception(Translation.dictionary.Instance["NoData"]);
                        // A payload other than Integer32 or SNMP Null throws, so the catch
                        // block marks the area disconnected.
                        if (!(respVar.Data is Integer32) && !(respVar.Data is Null))
                        {
                            string typeName = Translation.dictionary.Instance["UnknownDataType"];
                            Type type = respVar.Data.GetType();
                            if (type != null) typeName = type.Name;
                            throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " +
                                        Translation.dictionary.Instance["Expected data type"] + ": Integer32 " +
                                        Translation.dictionary.Instance["Received data type"] + ": " + typeName);
                        }
                        // An SNMP Null counts as 0.
                        var areaState = new ObvariaAreaState((respVar.Data is Null) ? 0 : (respVar.Data as Integer32).ToInt32());
                        if (areaState != null)
                        {
                            // Armed follows the decoded Armed flag directly, logging armed or
                            // disarmed on each change.
                            SetElemState(this, State.armed, areaState.Armed,
                                           LogType.partitionArmed, Translation.dictionary.Instance["Partition armed"],
                                           LogType.partitionDisarmed, Translation.dictionary.Instance["Partition disarmed"]);

                            // Alarm wins over violation: any FLF or input alarm, or movement while
                            // armed, raises alarm and clears violation. For example, Armed with
                            // Movement gives alarm, while Movement with the area disarmed falls to
                            // the else branch as a violation.
                            if (((areaState.FLFAlarm) || (areaState.InputAlarm) || ((areaState.Armed) && (areaState.Movement)))==true)
                            {
                                SetElemState(this,State.alarm, true, LogType.alarm, Translation.dictionary.Instance["Alarm"],
                                                   LogType.alarmEnds, Translation.dictionary.Instance["End of alarm"]);
                                SetElemState(this, State.violation, false, LogType.partitionViolated, Translation.dictionary.Instance["Alarm"],
                                                   LogType.partitionViolationEnds, Translation.dictionary.Instance["End of alarm"]);
                            }
                            else
                            {
                                // Without an alarm condition, alarm is cleared and violation
                                // simply mirrors Movement.
                                SetElemState(this, State.alarm, false, LogType.alarm, Translation.dictionary.Instance["Alarm"],
                                               LogType.alarmEnds, Translation.dictionary.Instance["End of alarm"]);
                                SetElemState(this, State.violation, areaState.Movement, LogType.partitionViolated, Translation.dictionary.Instance["Violation"],
                                                   LogType.partitionViolationEnds, Translation.dictionary.Instance["EndOfViolationInAlarm"]);
                            }
                            // Sabotage is active if any of the three sabotage flags is set.
                            if ((areaState.Sabotage) || (areaState.InputSabotage) || (areaState.MagnetSabotage))
                            {
                                SetElemState(this, State.sabotage, true,
                                               LogType.inputSabotage, Translation.dictionary.Instance["Sabotage"],
                                               LogType.startSabotage, Translation.dictionary.Instance["End of sabotage"]);
                            }
                            else
                            {
                                SetElemState(this, State.sabotage, false,
                                               LogType.inputSabotage, Translation.dictionary.Instance["Sabotage"],
                                               LogType.endSabotage, Translation.dictionary.Instance["End of sabotage"]);
                            }
                            // Tamper is driven only by the two FLF tamper flags, separately from
                            // sabotage.
                            if (areaState.FLFIrTamper || areaState.FLFTamper)
                            {
                                SetElemState(this, State.tamper, true,
                                               LogType.tamper, Translation.dictionary.Instance["Sabotage"],
                                               LogType.endSabotage, Translation.dictionary.Instance["End of sabotage"]);
                            }
                            else
                            {
                                SetElemState(this, State.tamper, false,
                                               LogType.tamper, Translation.dictionary.Instance["Sabotage"],
                                               LogType.endSabotage, Translation.dictionary.Instance["End of sabotage"]);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exception)
        {
            // Any failure above, including a wrong payload type, leaves the area marked
            // disconnected; the exception is logged with the identifying text and not rethrown.
            SetConnectedState(false);
            LogsTools.AddErrorToFileWithInnerExceptions("Obvaria RaiseStateChanged error " + stateOidData + " ", exception);
        }
    }



    /// <summary>
    /// Устанавливает состояние объекта.
    /// </summary>
    /// <param name="val">Значение состояния.</param>
    public void SetConnectedState(bool val)
    {
        // The bool is converted with Tools.BoolToInt before it reaches the kernel's connected
        // state.
        Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
    }

    /// <summary>
    /// Возвращает из данных SNMP объекты OID (см. <see cref="ObvariaOID">ObvariaOID</see>), относящиеся к состоянию этой области.
    /// </summary>
    /// <returns>Список объектов OID состояния области.</returns>
    public List<ObvariaOID> ObvariaOIDStates()
    {
        var returningList = new List<ObvariaOID>();
        // ObvariaSNMPData must be set before this call, since a null list throws here.
        foreach (ObvariaOID obvaria in ObvariaSNMPData)
        {
            // Matches by description using the same two-digit "areaNN_state" name as the event
            // handler, so several entries with that name are all returned.
            if (obvaria.Description == string.Format("area{0}_state", PartitionNb.ToString("D2")))
            {
                returningList.Add(obvaria);
            }
        }
        return returningList;
    }

    /// <summary>
    /// Source list for ObvariaOIDStates; unlike the computed id lists it carries no XmlIgnore
    /// attribute.
    /// </summary>
    public List<ObvariaOID> ObvariaSNMPData { get; set; }

    /// <summary>
    /// Обращается к объекту охраны "Анарья" по протоколу SNMP для получения состояний.
    /// </summary>
    /// <returns>Состояние или значение объекта.</returns>
    public ObvariaAreaState AskForAreaState()
    {
        // Stays null unless a successful response with an Integer32 first variable is decoded, so
        // null covers both "no answer" and "no data".
        ObvariaAreaState rez = null;
        try
        {
            var root = AppObjects.Instance.FindRoot(this);
            if ((root != null) && (root is ObvariaCentralUnit))
            {

                var community = string.Empty;
                // The request variables are built once by the central unit from the area's state
                // name and reused on every attempt.
                List<Variable> variables = (root as ObvariaCentralUnit).GetVariableDeviceStateByPattern(string.Format("area{0}_state", PartitionNb.ToString("D2")), this);
                int i = 0;
                // Up to ObvariaHelper.MaxAttempts sends are made; network errors consume attempts,
                // and other outcomes end the loop at once.
                while (i < ObvariaHelper.MaxAttempts)
                {
                    var snmpResponse = (root as ObvariaCentralUnit).SendMessage(variables, community);
                    if (snmpResponse.HasError)
                    {
                        ++i;
                        // Network errors are retried after sleeping AskStateZonesTimeout; on the
                        // last attempt the response's exception is thrown.
                        if (snmpResponse.IsAnyNetworkException())
                        {
                            rez = null;
                            if (i == ObvariaHelper.MaxAttempts)
                            {
                                // If this is a SocketException or the SNMP library's
                                // TimeoutException it reaches the caller through the rethrowing
                                // catch blocks below; any other type is logged by the general
                                // catch.
                                throw snmpResponse.ErrorException;
                            }
                            Thread.Sleep((root as ObvariaCentralUnit).AskStateZonesTimeout);
                            continue;
                        }
                        // A non-network error gives up immediately: the area is marked
                        // disconnected and, after one AskStateZonesTimeout pause, null is returned
                        // without a retry.
                        rez = null;
                        SetConnectedState(false);
                        Thread.Sleep((root as ObvariaCentralUnit).AskStateZonesTimeout);
                        return rez;
                    }
                    else i = ObvariaHelper.MaxAttempts;

                    // Reached only after a successful send; the preceding else set i to
                    // MaxAttempts, so the loop finishes after this pass.
                    SetConnectedState(true);
                    {
                        // A successful send with no data leaves the area connected but returns
                        // null.
                        if (snmpResponse.Data != null)
                        {
                            Variable respVar = snmpResponse.Data.FirstOrDefault();
                            if (respVar != null)
                            {
                                if (respVar.Data == null) throw new Exception(Translation.dictionary.Instance["NoData"]);
                                // Unlike RaiseStateChanged, an SNMP Null is not accepted here and
                                // fails as an unexpected type.
                                if (!(respVar.Data is Integer32))
                                {
                                    string typeName = Translation.dictionary.Instance["UnknownDataType"];
                                    Type type = respVar.Data.GetType();
                                    if (type != null) typeName = type.Name;
                                    throw new Exception(Translation.dictionary.Instance["UnexpectedDataType"] + ". " +
                                                Translation.dictionary.Instance["Expected data type"] + ": Integer32 " +
                                                Translation.dictionary.Instance["Received data type"] + ": " + typeName);
                                }
                                rez = new ObvariaAreaState((respVar.Data as Integer32).ToInt32());
                            }
                        }
                    }
                }
            }
        }
        catch (SocketException)
        {
            //Тайм-аут сокета
            throw;
        }
        catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
        {
            //Тайм-аут запроса
            throw;
        }
        catch (Exception e)
        {
            // Errors other than the two rethrown timeouts mark the area disconnected, get logged
            // with the area name and produce a null result.
            rez = null;
            SetConnectedState(false);
            LogsTools.AddErrorToFileWithInnerExceptions("Obvaria AskForAreaState " + Name + " ", e);
        }
        return rez;
    }

    /// <summary>
    /// Событие при изменении состояния объекта.
    /// </summary>      
    public event EventHandler<ObvariaStateEvent> OnStateChanged;
    /// <summary>
    /// Событие при изменении состояния объекта.
    /// </summary>      
    public event EventHandler OnEventChanged;

    /// <summary>
    /// Получает возможное состояние объекта.
    /// </summary>
    [XmlIgnore]
    public List<String> PossibleSNMPObjects
    {
        get
        {
            // The single SNMP object name this area answers to, e.g. "area07_state" for partition
            // 7.
            return new List<String>()
            {
                string.Format("area{0}_state", PartitionNb.ToString("D2"))
            };
        }
    }


    /// <summary>
    /// Получает возможность присутствия состояний области охраны.
    /// </summary>
    [XmlIgnore]
    public override IEnumerable<State> PossibleStates
    {
        get
        {
          // Violation, sabotage and tamper are added ahead of the inherited states, and the entry
          // delay, exit delay and not-ready states are dropped from the result.
          var returningStates = new List<State> { State.violation, State.sabotage, State.tamper };
            returningStates.AddRange(base.PossibleStates);
            returningStates.Remove(State.entryDelay);
            returningStates.Remove(State.exitDelay);
            returningStates.Remove(State.notReady);
            return returningStates;
        }
    }

    /// <summary>
    /// Получает возможность присутствия типов логов области охраны.
    /// </summary>
    public override IEnumerable<LogType> PossibleLogTypes
    {
        get
        {
            // Inherited log types come first, followed by the area-specific violation, sabotage,
            // input and tamper types.
            var returningTypes = new List<LogType>();
            returningTypes.AddRange(base.PossibleLogTypes);
            returningTypes.AddRange(new[] {
                LogType.partitionViolated, LogType.alarmEnds,
                LogType.partitionViolationEnds,
                LogType.inputSabotage, LogType.startSabotage,
                LogType.beginAlarmInInput, LogType.endAlarmInInput,
                LogType.beginViolationInInput, LogType.endViolationInInput,
                LogType.inputAlarmProgram,
                LogType.tamper, LogType.endSabotage
            });
            return returningTypes;
        }
    }

    /// <summary>
    /// Получает или задает OID объекта охраны "Анарья".
    /// </summary>    
    public string OID { get; set; }

    /// <inheritdoc/>
    public override IEnumerable<Order> PossibleOrders
    {
        get
        {
            // Orders are the inherited set unchanged.
            return base.PossibleOrders;
        }
    }

    /// <summary>
    /// Parameterless constructor, the form XmlSerializer needs to create instances.
    /// </summary>
    public ObvariaArea()
    {

    }



    public ObvariaArea(long parent, ObvariaJSONArea jsonArea) :
        base(jsonArea.Name, parent, jsonArea.AreaId)
    {
        // Checked after the base constructor has stored the JSON name, so an unnamed area gets the
        // translated word "Area" plus its id, e.g. AreaId 5 gives "<Area> 5".
        if (string.IsNullOrEmpty(this.Name)==true)
        {
            this.Name = Translation.dictionary.Instance["Area"] + " " + jsonArea.AreaId.ToString();
        }
        this.AreaType = jsonArea.Type;
        this.IsEnabled = jsonArea.IsEnabled;
        this.Description = jsonArea.Description;
        // The JSON "order" value goes to AreaOrdinalNb.
        this.AreaOrdinalNb = jsonArea.AreaNb;

    }
}

  #endregion
}
