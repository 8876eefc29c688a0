/*
 * Converts Texecom panel data into NIS states and logs. Bulk setters apply one state across
 * partitions or zones according to a list of partition numbers. Every change goes through
 * SetState, which adds alarm, tamper or arming logs when the kernel accepts it. Extension methods
 * classify event-log entries, zone statuses and system statuses against fixed lists.
 */
using Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using IntegrationsCommunication.Texecom;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс-помощник преобразования состояний адаптера Texecom в состояния NIS
    /// </summary>
    public static class TexecomStatesHelper
    {
        /// <summary>
        /// Sets the state on every partition: true when its number is in partitionsNb, false
        /// otherwise. With partitionsNb [1, 3] and partitions 1, 2 and 3, partitions 1 and 3 get
        /// true and 2 gets false.
        /// </summary>
        public static void SetStateForPartitions(List<int> partitionsNb, List<TexecomPartition> allPartitions, State state)
        {
            foreach (TexecomPartition partition in allPartitions)
            {
                bool valueToSet = partitionsNb.Contains(partition.PartitionNb);
                SetState(partition, state, valueToSet);
            }
        }
        /// <summary>
        /// Lazily pairs each zone with whether any of its partitions appears in partitionsNb; a
        /// zone in partitions 2 and 4 checked against [4] is paired with true.
        /// </summary>
        private static IEnumerable<Tuple<TexecomZone, bool>> GetTupleZonesWithPartitions(List<int> partitionsNb, List<TexecomZone> allZones)
        {
            foreach (TexecomZone zone in allZones)
            {
                bool valueToSet = zone.Partitions.Intersect(partitionsNb).Count() > 0;
                yield return new Tuple<TexecomZone, bool>(zone, valueToSet);
            }
        }
        /// <summary>
        /// Every zone is written, so zones outside the listed partitions are cleared.
        /// </summary>
        public static void SetStateForZones(List<int> partitionsNb, List<TexecomZone> allZones, State state)
        {
            foreach (var tuple in GetTupleZonesWithPartitions(partitionsNb, allZones))
            {
                SetState(tuple.Item1, state, tuple.Item2);
            }
        }
        /// <summary>
        /// Only zones in a listed partition are cleared; the rest keep their current value.
        /// </summary>
        public static void DisableStateForZones(List<int> partitionsNb, List<TexecomZone> allZones, State state)
        {
            foreach (var tuple in GetTupleZonesWithPartitions(partitionsNb, allZones))
            {
                if (tuple.Item2)
                {
                    SetState(tuple.Item1, state, false);
                }
            }
        }
        /// <summary>
        /// Follow-up states and logs are produced only when Kernel.Instance.SetState returns true;
        /// otherwise the call has no further effect.
        /// </summary>
        public static void SetState(AppObject appObject, State state, bool valueToSet)
        {
            if (Kernel.Instance.SetState(appObject, state, valueToSet))
            {
                if (state == State.alarm && valueToSet)
                {
                    GenerateAlarm(appObject);
                }
                if (state == State.sabotage && valueToSet)
                {
                    GenerateSabotageAlarm(appObject);
                }
                // Both arming and disarming of a partition are logged.
                if (appObject is Partition && state == State.armed)
                {
                    GeneratePartitionArmedLog(appObject, valueToSet);
                }
            }
        }
        /// <summary>
        /// Also raises alarmProgram on the object. The message text comes from the translation
        /// dictionary and stays empty for objects that are neither zones nor partitions.
        /// </summary>
        private static void GenerateAlarm(AppObject appObject)
        {
            Kernel.Instance.SetState(appObject, State.alarmProgram, true);
            string PRIVATE_Prefix = "";
            if (appObject is TexecomZone)
                PRIVATE_Prefix = dictionary.Instance["Detector in alarm"];
            else if (appObject is TexecomPartition)
                PRIVATE_Prefix = dictionary.Instance["Partition in alarm"];
            //в кернел передавать LogReportedAlarm, чтобы не проигрывалась стандартная озвучка аларма НИС
            Kernel.Instance.AddLog(new Alarm(LogType.LogReportedAlarm, appObject, appObject.Name, PRIVATE_Prefix, DateTime.Now));
        }
        private static void GenerateSabotageAlarm(AppObject appObject)
        {
            Kernel.Instance.AddLog(new Alarm(LogType.LogTamper, appObject, appObject.Name, dictionary.Instance["Tamper"], DateTime.Now));
        }
        private static void GeneratePartitionArmedLog(AppObject appObject, bool armed)
        {
            LogType logType = armed ? LogType.LogPartitionArmed : LogType.LogPartitionDisarmed;
            // The log type's name is used as the translation key.
            string eventText = dictionary.Instance[logType.ToString()];
            Kernel.Instance.AddLog(new DeviceLog(logType, appObject, appObject.Name, eventText, DateTime.Now));
        }
        public static bool IsZoneAlarm(this EventLogData eventLogData)
        {
            // Entries from either the Inputs or the Zones group count, but only with one of the
            // zone alarm event types.
            return ((eventLogData.GroupType == TexecomGroupType.Inputs) || (eventLogData.GroupType == TexecomGroupType.Zones))
                    && ZoneAlarmEventTypes.Contains(eventLogData.EventType);
        }
        public static bool IsZoneBypassed(this EventLogData eventLogData)
        {
            return eventLogData.GroupType == TexecomGroupType.ZoneBypass;
        }
        public static bool IsZoneUnbypassed(this EventLogData eventLogData)
        {
            return eventLogData.GroupType == TexecomGroupType.ZoneUnbypass;
        }
        public static bool IsZoneSabotage(this EventLogData eventLogData)
        {
            // Shares the ZoneTAMPER group with IsSystemSabotage; the event type list decides which
            // of the two matches.
            return eventLogData.GroupType == TexecomGroupType.ZoneTAMPER && ZoneSabotageEventTypes.Contains(eventLogData.EventType);
        }
        public static bool IsZoneSabotageRestore(this EventLogData eventLogData)
        {
            // A restore is recognised by the Telecommunication group together with the zone sealed
            // event type.
            return (eventLogData.GroupType == TexecomGroupType.Telecommunication) && (eventLogData.EventType == TexecomEventType.EVENT_ZONE_SEALED);
        }
        public static bool IsSystemSabotage(this EventLogData eventLogData)
        {
            return eventLogData.GroupType == TexecomGroupType.ZoneTAMPER && SystemSabotageEventTypes.Contains(eventLogData.EventType);
        }
        public static bool IsAnyReportedAlarm(this EventLogData eventLogData)
        {
            // Matches any event in the listed groups unless its type is in the ignored list, so it
            // also covers entries the narrower checks match; this is why UpdateState tests it
            // last.
            return !ReportedAlarmIgnoredEventTypes.Contains(eventLogData.EventType) && ReportedAlarmGroupTypes.Contains(eventLogData.GroupType);
        }
        /// <summary>
        /// Each of these list properties builds a new list on every access.
        /// </summary>
        private static List<TexecomEventType> ZoneAlarmEventTypes => new List<TexecomEventType>()
        {
            TexecomEventType.EVENT_ZONE_INSTANT,
            TexecomEventType.EVENT_ZONE_FINAL_EXIT,
            TexecomEventType.EVENT_ZONE_ALARM,
            TexecomEventType.EVENT_ZONE_PRE_ALARM,
            TexecomEventType.EVENT_ZONE_DAY_ZONE,
            TexecomEventType.EVENT_ZONE_CONFIRMED_ALARM,
            TexecomEventType.EVENT_ZONE_ACCESS,
            TexecomEventType.EVENT_ZONE_INTERIOR_FOLLOWER,
            TexecomEventType.EVENT_ZONE_INTERIOR,
            TexecomEventType.EVENT_ZONE_PERIMETER_FOLLOWER,
            TexecomEventType.EVENT_ZONE_PERIMETER,
            TexecomEventType.EVENT_ZONE_DELAY2,
            TexecomEventType.EVENT_ZONE_DELAY1,
            TexecomEventType.EVENT_ZONE_PA_ALARM,
            TexecomEventType.EVENT_ZONE_FIRE_ALARM,
            TexecomEventType.EVENT_ZONE_PA_ZONE,
        };
        private static List<TexecomEventType> ZoneSabotageEventTypes => new List<TexecomEventType>()
        {
            TexecomEventType.EVENT_ZONE_SEALED,
            TexecomEventType.EVENT_ZONE_TAMPER,
        };
        private static List<TexecomEventType> SystemSabotageEventTypes => new List<TexecomEventType>()
        {
            TexecomEventType.EVENT_SYSTEM_CABINET_TAMPER,
            TexecomEventType.EVENT_SYSTEM_AUXILIARY_INPUT_SEALED,
            TexecomEventType.EVENT_SYSTEM_EXP1_TAMPER,
            TexecomEventType.EVENT_SYSTEM_EXP2_TAMPER,
        };
        private static List<TexecomGroupType> ReportedAlarmGroupTypes => new List<TexecomGroupType>()
        {
            TexecomGroupType.Inputs,
            TexecomGroupType.RemoteWirelessKeyfob,
            TexecomGroupType.Zones,
            TexecomGroupType.ZoneTAMPER,
        };
        private static List<TexecomEventType> ReportedAlarmIgnoredEventTypes => new List<TexecomEventType>()
        {
            TexecomEventType.EVENT_KEYPAD_KEY_MULTI_KEY,
            TexecomEventType.EVENT_KEYPAD_KEY_DOORBELL,
            TexecomEventType.EVENT_KEYPAD_KEY_BELL,
            TexecomEventType.EVENT_REMOTE_BUTTON_0,
        };
        /// <summary>
        /// Zone types in IgnoredZoneTypesForAlarm never report alarm. When all of the zone's
        /// partitions are armed, an unbypassed zone is in alarm if any status is OPEN, ALARM or
        /// FIRE_ALARM; otherwise only FIRE_ALARM counts. For example, an OPEN zone is in alarm
        /// while armed but not while disarmed.
        /// </summary>
        public static bool IsInAlarm(this ZoneStatus zoneStatus, bool allPartitionsAreArmed, TexecomZoneType zoneType)
        {
            if (IgnoredZoneTypesForAlarm.Contains(zoneType))
            {
                return false;
            }
            else if (allPartitionsAreArmed)
            {
                if (zoneStatus.IsBypassed)
                {
                    return false;
                }
                else
                {
                    return zoneStatus.Statuses.Exists(x => x == TexecomZoneStatus.OPEN ||
                                                           x == TexecomZoneStatus.ALARM ||
                                                           x == TexecomZoneStatus.FIRE_ALARM);
                }
            }
            else
            {
                return zoneStatus.Statuses.Exists(x => x == TexecomZoneStatus.FIRE_ALARM);
            }
        }
        private static List<TexecomZoneType> IgnoredZoneTypesForAlarm => new List<TexecomZoneType>()
        {
            TexecomZoneType.DelayA,
            TexecomZoneType.SealedContact,
            TexecomZoneType.Instant,
            TexecomZoneType.PanicButton,
            TexecomZoneType.PanicOneKeypress,
        };
        public static bool IsDamaged(this SystemStatus systemStatus)
        {
            // True when the system status holds at least one of the damage statuses listed below.
            return systemStatus.Status.Intersect(DamageSystemStatuses).Count() > 0;
        }
        private static List<TexecomSystemStatus> DamageSystemStatuses => new List<TexecomSystemStatus>()
        {
            TexecomSystemStatus.Tamper,
            TexecomSystemStatus.SirenTamper,
            TexecomSystemStatus.PanelTamper,
            TexecomSystemStatus.HardwareFault,
            TexecomSystemStatus.HardwareSirenFault,
            TexecomSystemStatus.HardwarePanelFault,
        };
    }
}
