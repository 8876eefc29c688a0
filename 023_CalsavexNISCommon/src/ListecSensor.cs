/*
 * Represents one sensor of a Listec central: it turns the 16-bit status and temperature registers
 * passed to SetElementState into kernel states and log entries, sorts temperature measurements
 * into bands in AddOrUpdateMeasure, and sends enable or disable commands back to the central over
 * Modbus. The decoded live and latched status objects are kept in fields, so a later temperature
 * frame re-reads the alarm flags of the last status frames. The two band trackers,
 * CurrentTemperatureState and CurrentIncreaseTemperatureState, use State.connected to mean no band
 * is held, and SetState and SetConnectedState reset them. Every state change goes through
 * Kernel.Instance.SetState, and the Set* helpers only write a log when that call returns true.
 * SetElementState evaluates alarms and temperatures only while IsConnected holds, and within this
 * class only a SENSOR_STATUS frame can set the connection to true.
 */
using System.Xml.Serialization;
using IntegrationsCommunication.Modbus;
using IntegrationsCommunication.Modbus.Commonn;
using Logs;
using Logs.Enum;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Helpers;

using Calsavex.NIS.Common.Listec;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Essential.MeasureData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Members that hold runtime data (measurements, decoded status, band trackers, trouble cache)
    /// carry XmlIgnore or NonSerialized, so only the configuration part of a sensor is written out
    /// and compared.
    /// </summary>
    [Serializable]
    public class ListecSensor : SimpleElemWithNb,IListecMeasurent
    {
        /// <summary>
        /// Last decoded SENSOR_STATUS register; it is set to null when the sensor is disconnected,
        /// and null reads as every flag false.
        /// </summary>
        [NonSerialized]
        private SensorStatus SensorStat;

        /// <summary>
        /// Last decoded SENSOR_STATUS_LATCHED register; its flags are ORed with the live ones, so a
        /// latched alarm stays active after the live bit has dropped.
        /// </summary>
        [NonSerialized]
        private SensorStatusLatched SensorStatLatched;


        /// <summary>
        /// Current measurements, updated in place by AddOrUpdateMeasure; it is created lazily there
        /// and cleared when the sensor goes from connected to disconnected.
        /// </summary>
        [XmlIgnore]
        public List<MeasureResult> ActualMeasureData { get; set; }
        /// <summary>
        /// Threshold sets used to place temperatures into bands; only ListecTemperatureSettings
        /// entries with InUse set take part in classification.
        /// </summary>
        public List<MeasureSettings> MeasureSettings { get; set; }
        /// <summary>
        /// Number of the zone under the same central; 0 means no zone, and then GetZone returns
        /// null and both threshold flags are taken as false.
        /// </summary>
        public int ZoneNb { get; set; }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public bool InRevisionMode
        {
            get
            {
                // True while the service state is active; SetRevision sets that state from the
                // revision bit of the live status.
                return HasActive(State.service);
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public bool IsEnabled
        {
            get
            {
                // Needs both conditions: a connected but bypassed sensor, or an unbypassed but
                // disconnected one, is reported as not enabled.
                return !HasActive(State.bypass)&& HasActive(State.connected);
            }
        }

        public int LineNb { get; set; }

       public string Address { get; set; }

        public override int MaxNb => 200;
        public override string DefaultNameDictionaryKey => "Sensor";

        /// <summary>
        /// Ensures MeasureSettings is never null on a new instance, because CompareMeasure,
        /// getMeasureSettings and MeasureSettingsInUse all read it.
        /// </summary>
        public ListecSensor()
        {
            if(MeasureSettings == null)
            {
                MeasureSettings = new List<MeasureSettings>();
            }
        }

        /// <summary>
        /// The display name is built from name and number, so name "Sensor" with nb 3 becomes
        /// "Sensor 3"; Nb is set again after the base call.
        /// </summary>
        public ListecSensor(string name, long parent, int zoneNb, int nb, int linenb) : base(name + " " + nb.ToString(), nb, parent)
        {
            ZoneNb = zoneNb;
            Nb = nb;
            LineNb = linenb;
            DeviceElementInformation = "";
            if (MeasureSettings == null)
            {
                MeasureSettings = new List<MeasureSettings>();
            }
        }

        /// <summary>
        /// Master switch for temperature banding: when false, getMeasureSettings returns null and
        /// AddOrUpdateMeasure neither sets nor clears band states.
        /// </summary>
        public bool TemperatureSettingsEnabled { get; set; }

        /// <summary>
        /// Lists the state combinations a sensor can show at the same time: first a fixed set of
        /// alarm and prealarm combinations, each combined with connected and a threshold-mode
        /// state, then the base class combinations that pass the filter below.
        /// </summary>
        public override IEnumerable<List<State>> GetPossiblePairState()
        {

            var listState = new List<List<State>>();
            listState.Add(new List<State>() { State.connected, State.maxAlarm, State.maxOnlyAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.maxAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.maxAlarm, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialAlarm, State.maxAlarm, State.maxOnlyAlarmThreshold});
            listState.Add(new List<State>() { State.connected, State.differentialAlarm, State.maxAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialAlarm, State.maxAlarm, State.alternativeAlarmThreshold});
            listState.Add(new List<State>() { State.connected, State.differentialAlarm, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialAlarm, State.maxOnlyAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.maxPrealarm, State.maxOnlyAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.maxPrealarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.maxPrealarm, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.maxOnlyAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.preAlarm,  State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialPreAlarm,  State.alternativeAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.maxOnlyAlarmThreshold });
            listState.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });

        // Base combinations are reused only when they hold neither maxAlarm nor maxPrealarm and no
        // temperature band state, so they add no combination that mixes those states.
        var list = base.GetPossiblePairState();
            var tempState = new List<State>();
            tempState.Add(State.maximum);
            tempState.Add(State.high);
            tempState.Add(State.medium);
            tempState.Add(State.low);
            tempState.Add(State.minimum);
            tempState.Add(State.maximumAlarmThreshold);
            tempState.Add(State.highAlarmThreshold);
            tempState.Add(State.mediumAlarmThreshold);
            tempState.Add(State.lowAlarmThreshold);
            tempState.Add(State.minimumAlarmThreshold);
            foreach (var state in list)
            {
                // tempState holds the ten band states used by GetTemperatureState and
                // GetTemperatureIncreaseState; any base combination that contains one of them is
                // dropped.
                if((!state.Contains(State.maxPrealarm) && !state.Contains(State.maxAlarm)) && (!state.Any(x => tempState.Contains(x))))
                {
                    listState.Add(state);
                }
            }
            // Writes the element type and the number of combinations to the console each time this
            // runs.
            System.Console.WriteLine(ElemType.ToString() + " " + listState.Count);
            return listState;
        }

        /// <summary>
        /// Returns a readable summary: the no-licence text comes first, then the not-connected
        /// text, otherwise "Connected, " followed by every other active state, each translated
        /// through the dictionary.
        /// </summary>
        public override string GetStringStates()
        {
            if (IsLicenseExpired)
            {
                return dictionary.Instance["noLicense"];
            }
            else
            {
                if (!IsConnected)
                {
                    return dictionary.Instance["Not connected"];
                }
                else
                {
                    var builder = new StringBuilder();
                    builder.AppendFormat("{0}, ", dictionary.Instance["Connected"]);
                    // States whose value maps to true through IntToBool are listed; connected is
                    // skipped because it is already the first entry.
                    foreach (var item in States.Where(x => x.Value.IntToBool()))
                    {
                        var state = item.Key.ToString();
                        if (item.Key != State.connected)
                        {
                            builder.AppendFormat("{0}, ", dictionary.Instance[state]);
                        }
                    }
                    // Each entry ends with ", ", so the last two characters are cut to remove the
                    // trailing separator, e.g. "Connected, damage, " becomes "Connected, damage".
                    var length = builder.Length;
                    if (length > 1)
                    {
                        builder.Remove(length - 2, 2);
                    }
                    return builder.ToString();
                }
            }
        }

        /// <summary>
        /// Acts only on a real change of the damage state: raising it writes a Damage log and
        /// clearing it writes an end-of-damage DeviceLog.
        /// </summary>
        private void SetDamage(bool val)
        {
            if (HasActive(State.damage) != val)
            {
                if (Kernel.Instance.SetState(this, State.damage, val))
                {
                    if (val)
                    {
                        Kernel.Instance.AddLog(new Damage(LogType.SensorDamage, this, Name, dictionary.Instance["Sensor damage"], DateTime.Now));
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(LogType.SensorDamageEnd, this, Name, dictionary.Instance["End of sensor damage"], DateTime.Now, true));
                    }
                }
            }
        }

        /// <summary>
        /// The input is the enabled bit, so bypass is its inverse: enabled true clears bypass and
        /// logs SensorBypassEnd, enabled false sets bypass and logs SensorBypassed.
        /// </summary>
        private void SetBypass(bool val)
        {
            if (HasActive(State.bypass) != !val)
            {
                if (Kernel.Instance.SetState(this, State.bypass, !val))
                {
                    var logType = val ? LogType.SensorBypassEnd : LogType.SensorBypassed;
                    Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now, true));
                }
            }
        }

        /// <summary>
        /// Compares with InRevisionMode, which reads the same service state that is written here,
        /// so repeated identical frames write no duplicate log.
        /// </summary>
        private void SetRevision(bool val)
        {
            if (InRevisionMode != val)
            {
                if (Kernel.Instance.SetState(this, State.service, val))
                {
                    var logType = val ? LogType.SensorServiceStart: LogType.SensorServiceEnd;
                    var logMessage = val ? dictionary.Instance["InspectionModeOn"] : dictionary.Instance["InspectionModeOff"];
                    Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, logMessage, System.DateTime.Now, true));
                }
            }
        }

        /// <summary>
        /// Raising a max alarm also sets alarmProgram and writes an Alarm entry, while clearing it
        /// writes a DeviceLog; alarmProgram is not cleared here.
        /// </summary>
        private void SetMaxAlarm(bool val)
        {
            if (HasActive(State.maxAlarm) != val)
            {
                if (Kernel.Instance.SetState(this, State.maxAlarm, val))
                {
                    var logType = val ? LogType.SensorMaxAlarm : LogType.SensorMaxAlarmEnd;
                    if (val)
                    {
                        Kernel.Instance.SetState(this, State.alarmProgram, true);
                        Kernel.Instance.AddLog(new Alarm(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now));
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now, true));
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as SetMaxAlarm for the differential alarm bit: raising it sets alarmProgram
        /// and writes an Alarm entry, clearing it writes a DeviceLog.
        /// </summary>
        private void SetAlgorithmAlarm(bool val)
        {
            if (HasActive(State.differentialAlarm) != val)
            {
                if (Kernel.Instance.SetState(this, State.differentialAlarm, val))
                {
                    var logType = val ? LogType.SensorAlgoritmicAlarm : LogType.SensorAlgoritmicAlarmEnd;
                    if (val)
                    {
                        Kernel.Instance.SetState(this, State.alarmProgram, true);
                        Kernel.Instance.AddLog(new Alarm(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now));
                    }
                    else
                    {
                        Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now, true));
                    }
                }
            }
        }
        /// <summary>
        /// Prealarms write a DeviceLog in both directions and do not touch alarmProgram.
        /// </summary>
        private void SetMaxPreAlarm(bool val)
        {
            if (HasActive(State.maxPrealarm) != val)
            {
                if (Kernel.Instance.SetState(this, State.maxPrealarm, val))
                {
                    var logType = val ? LogType.SensorMaxPrealarm : LogType.SensorMaxPrealarmEnd;
                    Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now, true));
                }
            }
        }

        /// <summary>
        /// When connected is cleared, any band still held is switched off first and its tracker
        /// goes back to State.connected, so no temperature band stays active on a disconnected
        /// sensor; the requested state is then passed to the base.
        /// </summary>
        public override bool SetState(State state, int val)
        {
            if(state == State.connected && val == 0 && CurrentTemperatureState != State.connected)
            {
                base.SetState(CurrentTemperatureState, 0);
                CurrentTemperatureState = State.connected;
            }
            if (state == State.connected && val == 0 && CurrentIncreaseTemperatureState != State.connected)
            {
                base.SetState(CurrentIncreaseTemperatureState, 0);
                CurrentIncreaseTemperatureState = State.connected;
            }
            return base.SetState(state, val);
        }

        /// <summary>
        /// Differential prealarm counterpart of SetMaxPreAlarm, with DeviceLog entries only and no
        /// alarmProgram.
        /// </summary>
        private void SetAlgorithmPreAlarm(bool val)
        {
            if (HasActive(State.differentialPreAlarm) != val)
            {
                if (Kernel.Instance.SetState(this, State.differentialPreAlarm, val))
                {
                    var logType = val ? LogType.SensorAlgoritmicPrealarm : LogType.SensorAlgoritmicPrealarmEnd;
                    Kernel.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), System.DateTime.Now, true));
                }
            }
        }
        public ListecElementType ElemType => ListecElementType.Sensor;

        /// <summary>
        /// Recognises the eight SENSOR_TEMP tags; SetElementState uses it to skip damage decoding
        /// for these frames and to route them to measurement handling.
        /// </summary>
        bool IsTemperatureData(ListecCommandTag tag)
        {
            var result = false;
            switch (tag)
            {
                    case ListecCommandTag.SENSOR_TEMP_0:
                    case ListecCommandTag.SENSOR_TEMP_1:
                    case ListecCommandTag.SENSOR_TEMP_2:
                    case ListecCommandTag.SENSOR_TEMP_3:
                    case ListecCommandTag.SENSOR_TEMP_4:
                    case ListecCommandTag.SENSOR_TEMP_5:
                    case ListecCommandTag.SENSOR_TEMP_6:
                    case ListecCommandTag.SENSOR_TEMP_7:
                    result = true;
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps only SENSOR_TEMP_0 to SENSOR_TEMP_4 to a measurement type and unit; other tags
        /// return Unknown with an empty unit, and SetElementState then stores no measurement.
        /// </summary>
        public ListecTemperatureType GetTemperatureType(ListecCommandTag t, ref string unit)
        {
            unit = "";
            var result = ListecTemperatureType.Unknown;
            switch (t)
            {
                case ListecCommandTag.SENSOR_TEMP_0:
                    result = ListecTemperatureType.LastMeasuredTemperature;
                    unit = "°C";
                    break;
                case ListecCommandTag.SENSOR_TEMP_1:
                    result = ListecTemperatureType.ReferenceTemperature;
                    unit = "°C";
                    break;
                case ListecCommandTag.SENSOR_TEMP_2:
                    result = ListecTemperatureType.DifferenceTemperature;
                    unit = "°K";
                    break;
                case ListecCommandTag.SENSOR_TEMP_3:
                    result = ListecTemperatureType.MaxTemperature;
                    unit = "°C";
                    break;
                case ListecCommandTag.SENSOR_TEMP_4:
                    result = ListecTemperatureType.MaxDifferenceTemperature;
                    unit = "°K";
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Copies the zone's alternative and max-only flags into the sensor's own states, changing
        /// a state only when it differs; with no zone both states end up false.
        /// </summary>
        void SetAlternativeOrMaxOnly()
        {
            var zone = GetZone();
            var hasAlternative = false;
            var hasMaxOnly = false;
            if (zone != null)
            {
                hasAlternative = zone.HasAlternativeThreshold;
                hasMaxOnly = zone.HasMaxOnly;
            }
            if (HasActive(State.alternativeAlarmThreshold) != hasAlternative)
            {
                Kernel.Instance.SetState(this, State.alternativeAlarmThreshold, hasAlternative);
            }
            if (HasActive(State.maxOnlyAlarmThreshold) != hasMaxOnly)
            {
                Kernel.Instance.SetState(this, State.maxOnlyAlarmThreshold, hasMaxOnly);
            }
        }

        /// <summary>
        /// Entry point for each register read: data is the raw 16-bit value and command tells what
        /// it holds. It returns true on success and false after any exception, which also marks the
        /// sensor disconnected.
        /// </summary>
        public bool SetElementState(ushort data, ListecCommandTag command)
        {
            try
            {
                bool sensorHasMaxAlarm = false;
                bool sensorHasAlgorithmalAlarm = false;
                bool sensorHasMaxPreAlarm = false;
                bool sensorHasAlgorithmalPreAlarm = false;
                bool sensorHasDamage = false;
                if (command == ListecCommandTag.SENSOR_STATUS)
                {
                    // The configured bit of the live status sets the connected state before
                    // anything else, so the IsConnected check below sees this frame's value.
                    SensorStat = new SensorStatus(data);
                    SetConnectedState(SensorStat.SensorConfigured);
                    if(SensorStat != null)
                    {
                        SetRevision(SensorStat.SensorInRevisionMode);
                        // The enabled bit is passed on, and SetBypass inverts it into the bypass
                        // state.
                        SetBypass(SensorStat.SensorEnabled);
                    }
                }
                else if (command == ListecCommandTag.SENSOR_STATUS_LATCHED) {
                    SensorStatLatched = new SensorStatusLatched(data);
                }
                // Alarm flags are rebuilt on every frame while connected, including temperature
                // frames, using whatever status objects are stored.
                if (IsConnected)
                {
                    // Threshold mode is refreshed before the alarms so the zone's current
                    // alternative or max-only setting is in place when alarm states change.
                    SetAlternativeOrMaxOnly();
                    // Each flag is live OR latched, and a missing status object counts as false;
                    // e.g. a live bit of 0 with a latched bit of 1 keeps the max alarm active.
                    sensorHasMaxAlarm = (SensorStat != null ? SensorStat.SensorMaxAlarm : false) || (SensorStatLatched != null ? SensorStatLatched.SensorMaxAlarm : false);
                    var sensorHasAlarm = (SensorStat != null ? SensorStat.SensorAlarm : false) || (SensorStatLatched != null ? SensorStatLatched.SensorAlarm : false);
                    sensorHasAlgorithmalAlarm = (SensorStat != null ? SensorStat.SensorAlgorithmSpecificAlarm : false) || (SensorStatLatched != null ? SensorStatLatched.SensorAlgorithmSpecificAlarm : false);

                    SetMaxAlarm(sensorHasMaxAlarm);                    
                    SetAlgorithmAlarm(sensorHasAlgorithmalAlarm);
                    sensorHasMaxPreAlarm = (SensorStat != null ? SensorStat.SensorMaxPreAlarm : false) || (SensorStatLatched != null ? SensorStatLatched.SensorMaxPreAlarm : false);
                    var sensorHasPreAlarm = (SensorStat != null ? SensorStat.SensorPreAlarm : false) || (SensorStatLatched != null ? SensorStatLatched.SensorPreAlarm : false);
                    sensorHasAlgorithmalPreAlarm = (SensorStat != null ? SensorStat.SensorAlgorithmSpecificPreAlarm : false) || (SensorStatLatched != null ? SensorStatLatched.SensorAlgorithmSpecificPreAlarm : false);
                    sensorHasDamage = (SensorStat != null ? SensorStat.SensorFault : false) || (SensorStatLatched != null ? SensorStatLatched.SensorFault : false);
                    SetMaxPreAlarm(sensorHasMaxPreAlarm);
                    SetAlgorithmPreAlarm(sensorHasAlgorithmalPreAlarm);
                    SetDamage(sensorHasDamage);
                    // The damage list is derived from the raw register of a status frame, live
                    // or latched; temperature frames are skipped. Each damage is set or cleared
                    // on the server according to its own active flag.
                    var listOfDamage = ListecTools.GetDamageDescription(data, this);
                    if (listOfDamage != null && !IsTemperatureData(command))
                    {
                        foreach (var damage in listOfDamage)
                        {
                            if (damage.IsDamageActive)
                            {
                                troubleCahe.setTroubleOnServer(damage.Description);
                            }
                            else
                            {
                                troubleCahe.unsetTroubleOnServer(damage.Description);
                            }
                        }
                    }

                    if (IsTemperatureData(command))
                    {
                        // The register is read as a signed 16-bit value in tenths, e.g. 0x00EB
                        // gives 235 and then 23.5, and 0xFFF6 gives -10 and then -1.0.
                        double value = (Int16)data;
                        // The ListecTools.TemperatureWarning value is passed through unscaled so
                        // it stays recognisable downstream.
                        if((Int16)data == ListecTools.TemperatureWarning)
                        {
                            value = ListecTools.TemperatureWarning;
                        }
                        else
                        {
                            value = value * 0.1;
                        }
                        var unit = "";
                        // unit is filled by GetTemperatureType together with the type, so both
                        // always come from the same tag.
                        var tempType = GetTemperatureType(command, ref unit);
                        if(tempType != ListecTemperatureType.Unknown)
                        {
                            var measure = new ListecMeasureResult(tempType);
                            measure.Unit = unit;
                            measure.Value = value;
                            // The measurement goes to the kernel rather than into
                            // ActualMeasureData directly.
                            Kernel.Instance.SetMeasure(this, measure);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure during decoding marks the sensor disconnected, which also clears
                // troubles and the stored status, and then writes the exception to the error file.
                SetConnectedState(false);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " " + ElemType.ToString() + " Error: ", ex);

            }
            return false;
        }

        /// <summary>
        /// Finds the threshold set for a measurement type. Current and difference temperatures must
        /// also match the alternative flag, while other types take the first entry of that type;
        /// the result is null when settings are disabled, missing or unmatched.
        /// </summary>
        ListecTemperatureSettings getMeasureSettings(ListecTemperatureType type, bool alter)
        {
            ListecTemperatureSettings result = null;
            if (MeasureSettings != null && TemperatureSettingsEnabled)
            {
                // Only these two types have separate normal and alternative threshold sets.
                if (type == ListecTemperatureType.LastMeasuredTemperature || type == ListecTemperatureType.DifferenceTemperature)
                {
                    var settings = MeasureSettings.Where(x => (x is ListecTemperatureSettings) && (x as ListecTemperatureSettings).Type == type && (x as ListecTemperatureSettings).IsAlternative == alter).FirstOrDefault() as ListecTemperatureSettings;
                    if (settings != null)
                    {
                        result = settings;
                    }
                }
                else
                {
                    // Other types ignore IsAlternative; FirstOrDefault returns the first matching
                    // entry in list order.
                    var settings = MeasureSettings.Where(x => (x is ListecTemperatureSettings) && (x as ListecTemperatureSettings).Type == type).FirstOrDefault() as ListecTemperatureSettings;
                    if (settings != null)
                    {
                        result = settings;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Going disconnected clears troubles on the server before the base call, then drops both
        /// stored status objects so later frames cannot reuse stale alarm bits.
        /// </summary>
        public override bool SetConnectedState(bool value)
        {
            if (!value)
            {
                troubleCahe?.clearOnServer();
            }
            var result = base.SetConnectedState(value);
            if (!value)
            {
                this.SensorStat = null;
                this.SensorStatLatched = null;
                if (result)
                {
                    // Measurements are cleared only when the base call returns true; otherwise
                    // ActualMeasureData is left as it is.
                    ActualMeasureData?.Clear();
                }
            }
            return result;
        }

        /// <summary>
        /// A null newList or one of a different length counts as different. Otherwise the
        /// entries are compared in order.
        /// </summary>
        private int CompareMeasure(List<MeasureSettings> newList)
        {
            var result = 0;
            // When the own list is null the result is 0, so any newList counts as equal.
            if (MeasureSettings != null)
            {
                if (newList == null || newList.Count != MeasureSettings.Count)
                {
                    return 1;
                }
                // Entries are compared by position, so the same settings in a different order
                // count as different.
                for (var i = 0; i < MeasureSettings.Count; i++)
                {
                    if (MeasureSettings[i].CompareTo(newList[i]) != 0)
                    {
                        return 1;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 1 when the other sensor differs in element type, parent, number or measure
        /// settings; otherwise, and for objects that are not a ListecSensor, the base comparison
        /// decides.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if(obj is ListecSensor)
            {
                var temp = obj as ListecSensor;
                if(temp.ElemType != this.ElemType || temp.ParentId != this.ParentId || temp.Nb != this.Nb || CompareMeasure(temp.MeasureSettings) != 0)
                {
                    return 1;
                }
            }
            return base.CompareTo(obj);
        }

        /// <summary>
        /// Copies numbering and location fields from another sensor after the base copy; measure
        /// settings are not copied here.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            if (anotherAppObject is ListecSensor)
            {
                var newSensor = anotherAppObject as ListecSensor;
                Nb = newSensor.Nb;
                ZoneNb = newSensor.ZoneNb;
                Address = newSensor.Address;
                LineNb = newSensor.LineNb;
                // Device information is taken over only when this sensor has none yet, so existing
                // text is never overwritten.
                if(string.IsNullOrEmpty(DeviceElementInformation))
                {
                    DeviceElementInformation += newSensor.DeviceElementInformation;
                }
            }
        }

        /// <summary>
        /// Two Listec sensors count as the same element when their numbers match; parent and zone
        /// are not checked.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            if(objectToCompare is ListecSensor)
            {
                var listecSensor = objectToCompare as ListecSensor;
                return listecSensor.Nb == this.Nb;
            }
            return base.IsTheSame(objectToCompare);
        }

        /// <summary>
        /// Extends the base list with the log types that the methods of this class write, including
        /// every temperature and temperature-increase band transition.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var types = new List<LogType>();
                types.AddRange(base.PossibleLogTypes);
                types.Add(LogType.ServerAdded);
                types.Add(LogType.ServerRemoved);
                types.Add(LogType.CommunicationError);
                types.Add(LogType.SensorServiceStart);
                types.Add(LogType.SensorServiceEnd);
                types.Add(LogType.SensorMaxPrealarm);
                types.Add(LogType.SensorMaxPrealarmEnd);
                types.Add(LogType.SensorMaxAlarm);
                types.Add(LogType.SensorMaxAlarmEnd);
                types.Add(LogType.SensorAlgoritmicPrealarm);
                types.Add(LogType.SensorAlgoritmicPrealarmEnd);
                types.Add(LogType.SensorAlgoritmicAlarm);
                types.Add(LogType.SensorAlgoritmicAlarmEnd);
                types.Add(LogType.SensorBypassed);
                types.Add(LogType.SensorBypassEnd);
                types.Add(LogType.SensorDamage);
                types.Add(LogType.SensorDamageEnd);
                types.Add(LogType.SensorMeasurement);
                types.Add(LogType.SensorTemperatureMaximum);
                types.Add(LogType.SensorTemperatureHigh);
                types.Add(LogType.SensorTemperatureMediumEnd);
                types.Add(LogType.SensorTemperatureMedium);
                types.Add(LogType.SensorTemperatureLowEnd);
                types.Add(LogType.SensorTemperatureLow);
                types.Add(LogType.SensorTemperatureMinimumEnd);
                types.Add(LogType.SensorTemperatureMinimum);
                types.Add(LogType.SensorTemperatureIncreaseMaximum);
                types.Add(LogType.SensorTemperatureIncreaseHigh);
                types.Add(LogType.SensorTemperatureIncreaseMediumEnd);
                types.Add(LogType.SensorTemperatureIncreaseMedium);
                types.Add(LogType.SensorTemperatureIncreaseLowEnd);
                types.Add(LogType.SensorTemperatureIncreaseLow);
                types.Add(LogType.SensorTemperatureIncreaseMinimumEnd);
                types.Add(LogType.SensorTemperatureIncreaseMinimum);
                return types;
            }
        }

        /// <summary>
        /// Band currently held for the measured temperature; State.connected here means no band,
        /// and the next reading only seeds it without writing a log.
        /// </summary>
        [XmlIgnore][IgnorePropertyOnComparasion]
        public State CurrentTemperatureState { get; set; }

        /// <summary>
        /// Band currently held for the temperature difference, with the same State.connected
        /// convention.
        /// </summary>
        [XmlIgnore][IgnorePropertyOnComparasion]
        public State CurrentIncreaseTemperatureState { get; set; }

        /// <summary>
        /// Checks the bands from the bottom up across the in-use current-temperature settings that
        /// have the given alternative flag. Example with Min 0, Low 10, High 40, Max 60: 45 is not
        /// below 0 or 10 and not at or below 40 but is at or below 60, so the result is high, while
        /// 61 gives maximum. Min and Low are strict bounds, High and Max are inclusive, and the
        /// first true check wins.
        /// </summary>
        State GetTemperatureState(double value, bool alter)
        {
            if (MeasureSettingsInUse.Any(x => value < x.Min && (x as ListecTemperatureSettings).Type == ListecTemperatureType.LastMeasuredTemperature && (x as ListecTemperatureSettings).IsAlternative == alter))
            {
                return State.minimum;
            }

            if (MeasureSettingsInUse.Any(x => value < x.Low && (x as ListecTemperatureSettings).Type == ListecTemperatureType.LastMeasuredTemperature && (x as ListecTemperatureSettings).IsAlternative == alter))
            {
                return State.low;
            }

            if (MeasureSettingsInUse.Any(x => value <= x.High && (x as ListecTemperatureSettings).Type == ListecTemperatureType.LastMeasuredTemperature && (x as ListecTemperatureSettings).IsAlternative == alter))
            {
                return State.medium;
            }



            if (MeasureSettingsInUse.Any(x => value <= x.Max && (x as ListecTemperatureSettings).Type == ListecTemperatureType.LastMeasuredTemperature && (x as ListecTemperatureSettings).IsAlternative == alter))
            {
                return State.high;
            }
            return State.maximum;
        }

        /// <summary>
        /// Same ladder as GetTemperatureState, but over the difference-temperature settings and
        /// returning the threshold band states, so the two trackers never share a state value.
        /// </summary>
        State GetTemperatureIncreaseState(double value, bool alter)
        {
            if (MeasureSettingsInUse.Any(x => value < x.Min && (x as ListecTemperatureSettings).Type == ListecTemperatureType.DifferenceTemperature && (x as ListecTemperatureSettings).IsAlternative == alter))
            {
                return State.minimumAlarmThreshold;
            }

            if (MeasureSettingsInUse.Any(x => value < x.Low && (x as ListecTemperatureSettings).Type == ListecTemperatureType.DifferenceTemperature && (x as ListecTemperatureSettings).IsAlternative == alter))
            {
                return State.lowAlarmThreshold;
            }

            if (MeasureSettingsInUse.Any(x => value <= x.High && (x as ListecTemperatureSettings).Type == ListecTemperatureType.DifferenceTemperature && (x as ListecTemperatureSettings).IsAlternative == alter))
            {
                return State.mediumAlarmThreshold;
            }



            if (MeasureSettingsInUse.Any(x => value <= x.Max && (x as ListecTemperatureSettings).Type == ListecTemperatureType.DifferenceTemperature && (x as ListecTemperatureSettings).IsAlternative == alter))
            {
                return State.highAlarmThreshold;
            }
            return State.maximumAlarmThreshold;
        }

        /// <summary>
        /// Chooses the log for a band change. Moving up from minimum, low or medium into the next
        /// band logs that band's End type, e.g. minimum to low gives SensorTemperatureMinimumEnd.
        /// Any other arrival logs the target band, so high to medium logs SensorTemperatureMedium,
        /// and the increase bands follow the same pattern.
        /// </summary>
        DeviceLog GetTemperatureStateChangedLog(State stateFrom, State stateTo)
        {
            LogType type;
            string preparedMessage;
            switch (stateTo)
            {
                case State.minimum:
                    type = LogType.SensorTemperatureMinimum;
                    preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureMinimum);
                    break;
                case State.low:
                    if (stateFrom == State.minimum)
                    {
                        type = LogType.SensorTemperatureMinimumEnd;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureMinimumEnd);
                    }
                    else
                    {
                        type = LogType.SensorTemperatureLow;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureLow);
                    }
                    break;
                case State.medium:
                    if (stateFrom == State.low)
                    {
                        type = LogType.SensorTemperatureLowEnd;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureLowEnd);
                    }
                    else
                    {
                        type = LogType.SensorTemperatureMedium;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureMedium);
                    }
                    break;
                case State.high:
                    if (stateFrom == State.medium)
                    {
                        type = LogType.SensorTemperatureMediumEnd;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureMediumEnd);
                    }
                    else
                    {
                        type = LogType.SensorTemperatureHigh;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureHigh);
                    }
                    break;
                case State.minimumAlarmThreshold:
                    type = LogType.SensorTemperatureIncreaseMinimum;
                    preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureIncreaseMinimum);
                    break;
                case State.lowAlarmThreshold:
                    if (stateFrom == State.minimumAlarmThreshold)
                    {
                        type = LogType.SensorTemperatureIncreaseMinimumEnd;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureIncreaseMinimumEnd);
                    }
                    else
                    {
                        type = LogType.SensorTemperatureIncreaseLow;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureIncreaseLow);
                    }
                    break;
                case State.mediumAlarmThreshold:
                    if (stateFrom == State.lowAlarmThreshold)
                    {
                        type = LogType.SensorTemperatureIncreaseLowEnd;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureIncreaseLowEnd);
                    }
                    else
                    {
                        type = LogType.SensorTemperatureIncreaseMedium;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureIncreaseMedium);
                    }
                    break;
                case State.highAlarmThreshold:
                    if (stateFrom == State.mediumAlarmThreshold)
                    {
                        type = LogType.SensorTemperatureIncreaseMediumEnd;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureIncreaseMediumEnd);
                    }
                    else
                    {
                        type = LogType.SensorTemperatureIncreaseHigh;
                        preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureIncreaseHigh);
                    }
                    break;
                case State.maximumAlarmThreshold:
                    type = LogType.SensorTemperatureIncreaseMaximum;
                    preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureIncreaseMaximum);
                    break;
                // Reached for State.maximum and for any state not listed above, so all of these
                // log SensorTemperatureMaximum.
                default:
                    type = LogType.SensorTemperatureMaximum;
                    preparedMessage = Log.GetTypeDescription(LogType.SensorTemperatureMaximum);
                    break;
            }
            return new DeviceLog(type, this, Name, preparedMessage, DateTime.Now, true);
        }

        /// <summary>
        /// Adds the sensor's service, alarm, bypass, damage, threshold-mode and all ten band states
        /// to the base states.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var list = new List<State>();
                list.AddRange(base.PossibleStates);
                list.Add(State.service);
                list.Add(State.maxAlarm);
                list.Add(State.maxPrealarm);
                list.Add(State.differentialAlarm);
                list.Add(State.differentialPreAlarm);
                list.Add(State.bypass);
                list.Add(State.damage);
                list.Add(State.alternativeAlarmThreshold);
                list.Add(State.maxOnlyAlarmThreshold);
                list.Add(State.maximum);
                list.Add(State.high);
                list.Add(State.medium);
                list.Add(State.low);
                list.Add(State.minimum);
                list.Add(State.maximumAlarmThreshold);
                list.Add(State.highAlarmThreshold);
                list.Add(State.mediumAlarmThreshold);
                list.Add(State.lowAlarmThreshold);
                list.Add(State.minimumAlarmThreshold);
                return list;
            }
        }

        /// <summary>
        /// Only block and unblock orders are offered, matching the two cases DoCommand handles.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order>
                    {
                        new Order(OrderKind.blockElement),
                        new Order(OrderKind.unblockElement)
                    };
            }
        }

        /// <summary>
        /// Sends one SensorCommand value to this sensor's slot on the central. Modbus errors are
        /// logged to file and as a CommunicationError entry; any other exception is logged as a
        /// ServerRemoved entry. Nothing is sent when no central or no SENSOR_COMMAND entry is
        /// found.
        /// </summary>
        void SetSensorCommand(SensorCommand cmd, string commandName)
        {
            try
            {
                var parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
                // Walks up the parent chain by ParentId until it reaches a ListecCentral, so a
                // sensor can sit below intermediate elements such as lines or zones.
                while (!(parent is ListecCentral))
                {
                    parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById((parent as SystemElem).ParentId);
                }
                if (parent != null)
                {
                    var centr = parent as ListecCentral;
                    if (centr != null)
                    {
                        var command = centr.GetCommandByTag(ListecCommandTag.SENSOR_COMMAND);
                        if (command != null)
                        {
                            var err = default(CommunicationModbusExceptionCode);
                            // One register per sensor, counted from 1: with a start address of
                            // 100, sensor Nb 5 is written at 104.
                            centr.WriteRegisters(command.Command, (ushort)(command.StartRegisterAddress + (Nb - 1)), new ushort[] { (ushort)cmd }, ref err);
                            // A non-default exception code is turned into a ModbusSlaveException
                            // so the first catch handles it and logs it as a communication error.
                            if (err != default(CommunicationModbusExceptionCode))
                            {
                                throw new ModbusSlaveException(dictionary.Instance["CommandError"] + " " + commandName + " " + err.ToString());
                            }
                        }
                    }
                }
            }
            catch (ModbusSlaveException ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " SetSensorCommand " + cmd.ToString() + " error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.CommunicationError, this, Name, Log.GetTypeDescription(LogType.CommunicationError) + " " + dictionary.Instance["CommandError"] + " " + commandName, DateTime.Now, true));
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " SetSensorCommand " + cmd.ToString() + " error: ", ex);
                Kernel.Instance.AddLog(new DeviceLog(LogType.ServerRemoved, this, Name, Log.GetTypeDescription(LogType.ServerRemoved) + " " + dictionary.Instance["CommandError"] + " " + commandName, DateTime.Now, true));
            }
        }

        /// <summary>
        /// Maps block to DisableSensor and unblock to EnableSensor; a null order or any other kind
        /// does nothing.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            if (order != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement:
                        SetSensorCommand(SensorCommand.DisableSensor, order.ToString());
                        return;
                    case OrderKind.unblockElement:
                        SetSensorCommand(SensorCommand.EnableSensor, order.ToString());
                        return;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces both measurement lists with those of another object only if it implements
        /// IMeasurment; otherwise nothing changes.
        /// </summary>
        public void SetMeasureChanged(AppObject appObjectWithAcualValue)
        {
            var measurment = appObjectWithAcualValue as IMeasurment;
            if (measurment != null)
            {
                ActualMeasureData = measurment.ActualMeasureData;
                MeasureSettings = measurment.MeasureSettings;
            }
        }

        /// <summary>
        /// Recomputed on each access, keeping only in-use Listec temperature settings; the
        /// classifiers rely on every entry being a ListecTemperatureSettings when they cast.
        /// </summary>
        [XmlIgnore] [IgnorePropertyOnComparasion]
        List<MeasureSettings> MeasureSettingsInUse
        {
            get
            {
                return MeasureSettings.Where(x => (x is ListecTemperatureSettings) && (x as ListecTemperatureSettings).InUse).ToList();
            }
        }


        /// <summary>
        /// A single possible damage, read from device status, is declared for this element type; a
        /// new list is built on each read.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public List<ListecPossibleDamage> PossibleDamages
        {
            get
            {
                return new List<ListecPossibleDamage>()
                {
                    new ListecPossibleDamage(12, "Sensor damage", ListecDamageStatusSource.DeviceStatus)
                };
            }
        }

        /// <summary>
        /// Created on first access by ListecTools and then reused; SetConnectedState uses the
        /// null-conditional form and clears it on disconnect.
        /// </summary>
        [XmlIgnore] [IgnorePropertyOnComparasion]
        public BaseTroubleCache troubleCahe
        {
            get
            {
                if (_troubleCahe == null)
                {
                    _troubleCahe = ListecTools.GenerateTroubleCache(this);
                }
                return _troubleCahe;
            }
        }

        #region IListecElementTrouble


        private BaseTroubleCache _troubleCahe;

        /// <summary>
        /// Resolves the zone through the root element, which must be a ListecCentral; it returns
        /// the first child zone whose Nb equals ZoneNb, or null.
        /// </summary>
        private ListecZone GetZone()
        {
            ListecZone zone = null;
            if(ZoneNb != 0)
            {
                var root = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.FindRoot(this);
                if(root != null)
                {
                    var listecCentral = root as ListecCentral;
                    if(listecCentral != null)
                    {
                        zone = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetChildren<ListecZone>(listecCentral).Where(x => x.Nb == ZoneNb).FirstOrDefault();
                    }
                }
            }
            return zone;
        }

        /// <summary>
        /// Stores or updates one measurement and, for current and difference temperatures, moves
        /// the matching band tracker. It returns true on success; on an exception it empties
        /// ActualMeasureData and returns false.
        /// </summary>
        public bool AddOrUpdateMeasure(MeasureResult data)
        {
            try
            {
                var hasAlternative = false;
                var hasMaxOnly = false;
                var zone = GetZone();
                if (zone != null)
                {
                    hasAlternative = zone.HasAlternativeThreshold;
                    hasMaxOnly = zone.HasMaxOnly;
                }


                // The list can be null after deserialisation because it is ignored by XML, so it
                // is created here before the lookup.
                if (ActualMeasureData == null)
                {
                    ActualMeasureData = new List<MeasureResult>();
                }
                // An existing entry is matched with IsSimilar and updated in place, so each kind
                // of measurement appears at most once in the list.
                var existMeasure = ActualMeasureData.Where(x => x is ListecMeasureResult && (x as ListecMeasureResult).IsSimilar(data)).FirstOrDefault();
                if (existMeasure != null)
                {
                    var existingResult = existMeasure as ListecMeasureResult;
                    if (existingResult != null)
                    {
                        // Settings are refreshed on each update because the zone's alternative
                        // flag may have changed; other types carry no settings.
                        if (existingResult.TemperatureType == ListecTemperatureType.LastMeasuredTemperature || existingResult.TemperatureType == ListecTemperatureType.DifferenceTemperature)
                        {

                            existMeasure.Settings = getMeasureSettings(existingResult.TemperatureType, hasAlternative);
                        }
                        else
                        {
                            existMeasure.Settings = null;
                        }
                    }
                    // Only the value is copied from the new data; the stored entry object itself
                    // is kept.
                    existMeasure.Value = data.Value;
                }
                else
                {
                    var newMeasure = data as ListecMeasureResult;
                    if (newMeasure != null)
                    {
                        if (newMeasure.TemperatureType == ListecTemperatureType.LastMeasuredTemperature || newMeasure.TemperatureType == ListecTemperatureType.DifferenceTemperature)
                        {
                            data.Settings = getMeasureSettings(newMeasure.TemperatureType, hasAlternative);
                        }
                        else
                        {
                            data.Settings = null;
                        }
                    }
                    ActualMeasureData.Add(data);
                }

                // Band evaluation uses the incoming data value whether it updated an entry or was
                // added.
                var listecData = data as ListecMeasureResult;
                if (listecData != null)
                {
                    if (listecData.TemperatureType == ListecTemperatureType.LastMeasuredTemperature || listecData.TemperatureType == ListecTemperatureType.DifferenceTemperature)
                    {
                        if (listecData.TemperatureType == ListecTemperatureType.LastMeasuredTemperature)
                        {
                            // Banding runs only when settings are enabled and an in-use
                            // current-temperature set exists for the active alternative flag.
                            if (MeasureSettingsInUse != null && TemperatureSettingsEnabled && MeasureSettingsInUse.Any(x => (x as ListecTemperatureSettings).Type == ListecTemperatureType.LastMeasuredTemperature && (x as ListecTemperatureSettings).IsAlternative == hasAlternative))
                            {
                                if (MeasureSettingsInUse.Count > 0)
                                {
                                    // On the first reading after a reset the tracker is seeded
                                    // with the computed band, so no change log is written and the
                                    // band is only switched on below.
                                    if (CurrentTemperatureState == State.connected)
                                    {
                                        CurrentTemperatureState = GetTemperatureState(data.Value, hasAlternative);
                                    }
                                    var state = GetTemperatureState(data.Value, hasAlternative);
                                    // On a band change the old state is switched off before the
                                    // log is written and the tracker moves, so only one band state
                                    // is active at a time.
                                    if (CurrentTemperatureState != state)
                                    {
                                        Kernel.Instance.SetState(this, CurrentTemperatureState, false);
                                        Kernel.Instance.AddLog(GetTemperatureStateChangedLog(CurrentTemperatureState, state));
                                        CurrentTemperatureState = state;
                                    }
                                    // Switches the current band on if it is not active yet, which
                                    // covers the first reading and a band cleared elsewhere.
                                    if (!HasActive(CurrentTemperatureState))
                                    {
                                        Kernel.Instance.SetState(this, CurrentTemperatureState, true);
                                    }
                                }
                            }
                            else
                            {
                                // With settings enabled but no matching set, such as after a
                                // switch to alternative thresholds that has none, the held band is
                                // cleared and the tracker reset.
                                if (TemperatureSettingsEnabled && CurrentTemperatureState != State.connected && HasActive(CurrentTemperatureState))
                                {
                                    Kernel.Instance.SetState(this, CurrentTemperatureState, false);
                                    CurrentTemperatureState = State.connected;
                                }
                            }
                        }
                        // Same sequence for the temperature difference, using the increase tracker
                        // and the threshold band states.
                        if (listecData.TemperatureType == ListecTemperatureType.DifferenceTemperature)
                        {
                            if (MeasureSettingsInUse != null && TemperatureSettingsEnabled && MeasureSettingsInUse.Any(x => (x as ListecTemperatureSettings).Type == ListecTemperatureType.DifferenceTemperature && (x as ListecTemperatureSettings).IsAlternative == hasAlternative))
                            {
                                if (MeasureSettingsInUse.Count > 0)
                                {
                                    if (CurrentIncreaseTemperatureState == State.connected)
                                    {
                                        CurrentIncreaseTemperatureState = GetTemperatureIncreaseState(data.Value, hasAlternative);
                                    }
                                    var state = GetTemperatureIncreaseState(data.Value, hasAlternative);
                                    if (CurrentIncreaseTemperatureState != state)
                                    {
                                        Kernel.Instance.SetState(this, CurrentIncreaseTemperatureState, false);
                                        Kernel.Instance.AddLog(GetTemperatureStateChangedLog(CurrentIncreaseTemperatureState, state));
                                        CurrentIncreaseTemperatureState = state;
                                    }
                                    if (!HasActive(CurrentIncreaseTemperatureState))
                                    {
                                        Kernel.Instance.SetState(this, CurrentIncreaseTemperatureState, true);
                                    }
                                }
                            }
                            else
                            {
                                if (TemperatureSettingsEnabled && CurrentIncreaseTemperatureState != State.connected && HasActive(CurrentIncreaseTemperatureState))
                                {
                                    Kernel.Instance.SetState(this, CurrentIncreaseTemperatureState, false);
                                    CurrentIncreaseTemperatureState = State.connected;
                                }
                            }
                        }
                    }
                }



                return true;
            }
            catch(Exception e)
            {
                // The list is replaced by an empty one, so every stored measurement is dropped
                // after a failure.
                ActualMeasureData = new List<MeasureResult>();
                LogsTools.AddErrorToFileWithInnerExceptions("AddOrUpdateMeasure Listec " + ElemType.ToString(), e);
            }
            return false;
        }
        #endregion
    }
}
