/*
 * Turns a simulated state change into log records passed to Kernel.KernelFactory.Instance.AddLog.
 * GenerateAlarm picks a LogType from the state and the direction of the change. It writes Alarm
 * records for alarm, techAlarm and alarmProgram through AddAlarm, and ACLog records with a fixed
 * sample user for the access states. For the remaining states it writes a DeviceLog when a usable
 * type was chosen. SetProgramAlarmInChildren is the relay that detectors and zones use to pass
 * program alarms up to their parent.
 */
using System;
using System.Linq;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    public static class SimulatorAlarmHelper
    {
        public static void GenerateAlarm(AppObject appObject, State state, int val)
        {
            // Starts true; branches that have already written a different record set it false so
            // no DeviceLog is added on top.
            bool isDeviceLog = true;

            DateTime time = DateTime.Now; 

            string description = "";

            LogType type = default(LogType);

            // Active only when val equals the value BoolToInt gives for true; every other value
            // takes the inactive branch.
            bool isActive = (val == Tools.BoolToInt(true));

            if (isActive)
            {
                switch (state)
                {
                    case State.connected:
                        // No description is set here; the final block computes it from the type.
                        type = LogType.ACU_ONLINE;
                        break;
                    case State.alarm:
                        type = LogType.SIGNAL_ALARM;
                        description = Log.GetTypeDescription(type);
                        // AddAlarm sets isDeviceLog to false, so the final block adds nothing
                        // more.
                        AddAlarm(appObject, out isDeviceLog, time, description, type);
                        break;
                    case State.techAlarm:
                        type = LogType.TAMPER_ALARM;
                        description = Log.GetTypeDescription(type);
                        AddAlarm(appObject, out isDeviceLog, time, description, type);
                        break;
                    case State.alarmProgram:
                        type = LogType.SIGNAL_PROGRAM_ALARM;
                        description = Log.GetTypeDescription(type);
                        AddAlarm(appObject, out isDeviceLog, time, description, type);
                        break;
                    case State.openToLong:
                        type = LogType.SIGNAL_OPENED_TWICE;
                        break; 
                    case State.motion:
                        type = LogType.SIGNAL_MOTION;
                        break;
                    case State.sabotage:
                        type = LogType.SIGNAL_SABOTAGE_ALARM;
                        break;
                    case State.violation:
                        type = LogType.SIGNAL_VIOLATION;
                        break;
                    case State.damage:
                        type = LogType.DEVICE_FAILURE;
                        break;
                    case State.armed:
                        // For anything that is not a Partition, type stays at its default value,
                        // which the final check rejects, so no log is written.
                        if (appObject is Partition)
                            type = LogType.PARTITION_ARM;
                        break;
                    case State.locked:
                        type = LogType.PARTITION_LOCKED_BY_LICENSE;
                        break;
                    case State.bypass:
                        type = LogType.SIGNAL_BYPASS;
                        break;
                    case State.on:
                        {
                            // An object that is neither Input nor Output leaves type at default,
                            // so nothing is logged.
                            if (appObject is Input)
                                type = LogType.INPUT_ON;
                            else if (appObject is Output)
                                type = LogType.OUTPUT_ON;
                        }
                        break;
                    case State.openByExitButton:
                        type = LogType.UNLOCK_BY_EXIT_BUTTON;
                        break;
                    case State.accessGranted:
                        {
                            type = LogType.ACCESS_GRANTED;
                            description = Log.GetTypeDescription(type);
                            // Attaches card entries "1" to "10"; the denied case below uses "11"
                            // to "20".
                            System.Collections.Generic.List<string> cards = Enumerable.Range(1, 10).Select(x => x.ToString()).ToList();
                            string userName = "Alice Sample";
                            long userId = 16;
                            string cardNumber = "cardNumberA";
                            ACLog log = new ACLog(type, userId, userName, cardNumber, default(DateTime), appObject, appObject.Name, description, time);
                            log.CardInformation = cards;
                            Kernel.KernelFactory.Instance.AddLog(log);
                            // The ACLog is already added, so the generic DeviceLog is skipped.
                            isDeviceLog = false;
                        }
                        break;
                    case State.accessDenied:
                        {
                            type = LogType.ACCESS_DENIED;
                            description = Log.GetTypeDescription(type);
                            System.Collections.Generic.List<string> cards = Enumerable.Range(11, 10).Select(x => x.ToString()).ToList();
                            string userName = "Bob Sample";
                            long userId = 17;
                            string cardNumber = "cardNumberB";
                            ACLog log = new ACLog(type, userId, userName, cardNumber, default(DateTime), appObject, appObject.Name, description, time);
                            log.CardInformation = cards;
                            Kernel.KernelFactory.Instance.AddLog(log);
                            isDeviceLog = false;
                        }
                        break;
                }
            }
            else
            {
                // States without a case here, such as alarmProgram, motion or sabotage, leave type
                // at default, so clearing them writes no log.
                switch (state)
                {
                    case State.alarm:
                        type = LogType.SIGNAL_RESTORE_ALARM;
                        break;
                    case State.connected:
                        type = LogType.ACU_OFFLINE;
                        break;
                    case State.damage:
                        type = LogType.DEVICE_OK; 
                        break;
                    case State.bypass:
                        type = LogType.SIGNAL_NOT_BYPASS; 
                        break;
                    case State.techAlarm:
                        type = LogType.TAMPER_ALARM_TERMINATED;                     
                        break;
                    case State.locked:
                        type = LogType.PARTITION_UNLOCKED_BY_LICENSE;
                        break;
                    case State.on:
                        {
                            if (appObject is Input)
                                type = LogType.INPUT_OFF;
                            else if (appObject is Output)
                                type = LogType.OUTPUT_OFF;
                        }
                        break;
                    case State.armed:
                        if (appObject is Partition)
                            type = LogType.PARTITION_DISARM;
                        break;
                }
            }

            // Three conditions must all hold: a type was chosen, it is a named LogType member, and
            // no other record was already written.
            if (type != default(LogType) && Enum.IsDefined(typeof(LogType), type) && isDeviceLog)
            {
                // Recomputed here because several branches above set a type without a description.
                description = Log.GetTypeDescription(type);
                Kernel.KernelFactory.Instance.AddLog(new DeviceLog(type, appObject, appObject.Name, description, time, true));
            }
        }

        private static void AddAlarm(AppObject appObject, out bool isDeviceLog, DateTime time, string description, LogType logType)
        {            
            // Even when no Alarm is written for a zone, isDeviceLog is still cleared below, so a
            // zone alarm produces no record from GenerateAlarm at all.
            if (!(appObject is PPOZZoneSim)) //dla zony jeden alarm giwarantuje inny object
            {
                Kernel.KernelFactory.Instance.AddLog(new Alarm(logType, appObject, appObject.Name, description, time));
            }
            
            // As an out parameter it must be assigned on every path; it is always false.
            isDeviceLog = false;
        }

        /// <summary>
        /// Nothing happens when the parent id is not found or the parent does not implement
        /// IProgramAlarm. The Id passed up is the originating element's, not the parent's.
        /// </summary>
        public static void SetProgramAlarmInChildren(long Id, long ParentId, bool val)
        {
            AppObject parent = AppObjects.Instance.GetAppObjectById(ParentId);
            IProgramAlarm programAlarm = parent as IProgramAlarm;
            if (programAlarm != null)
            {
                programAlarm.SetProgramAlarm(Id, val);
            }
        }
    }
}
