/*
 * Adds three lookups to the LogType enum: a category that splits application logs from device
 * logs, a display name taken from StaticTexts, and a display order. Category and Name are switch
 * tables, so a LogType without a case falls to DeviceLogs and to its enum identifier. SortedList
 * places the listed types first and then appends every remaining enum value, so no value is left
 * out.
 */
using System.Collections.Generic;
using System.Linq;
using Quasaren.Common.Static;

namespace Quasaren.Common.Enums.LogSystem
{
    public class LogTypeAdditional
    {
        /// <summary>
        /// возвращает категорию для типа лога
        /// </summary>
        /// <param name="logType"></param>
        /// <returns></returns>
        public static LogCategory Category(LogType logType)
        {
            // Only the types listed here are application logs. The camera, recording, alarm,
            // analog, disk and NBase types all return DeviceLogs.
            switch (logType)
            {
                case LogType.aplicationOn:
                case LogType.aplicationOff:
                case LogType.LocalUser:
                case LogType.LocalUserOut:
                case LogType.HardDrive:
                case LogType.LogingInError:
                case LogType.ConfigurationChanged:
                case LogType.serverStatus:
                case LogType.serverConfiguration:
                case LogType.RemoteUser:
                case LogType.firewall:
                case LogType.Panic:
                case LogType.fileSavingError:
                case LogType.ftpError:
                case LogType.emailError:
                case LogType.applicationNotEnoughDiskSpace:
                case LogType.CounterState:
                case LogType.StreamSupervisor:
                case LogType.EventScenarioConfig:
                case LogType.EventScenarioState:
                case LogType.Configuration_backup:
                case LogType.UserIsSleeping:
                case LogType.UserIsNotSleeping:
                case LogType.UserClickedBadButton:
                    return LogCategory.ApplicationLogs;
            }
            // This default catches every unlisted value, so a LogType with no case above is filed
            // as a device log.
            return LogCategory.DeviceLogs;
        }

        /// <summary>
        /// возвращает локализованное имя для типа лога
        /// </summary>
        /// <param name="logType"></param>
        /// <returns></returns>
        public static string Name(LogType logType)
        {
            // Most names come from StaticTexts. deviceLogRequest is the only case that returns a
            // fixed literal, and any type without a case returns its enum identifier through
            // ToString.
            switch (logType)
            {
                case LogType.aplicationOn:
                    return StaticTexts.text_LogAplicationOn;
                case LogType.aplicationOff:
                    return StaticTexts.text_LogAplicationOff;
                case LogType.LocalUser:
                    return StaticTexts.text_LogAplicationLoggedIn;
                case LogType.LocalUserOut:
                    return StaticTexts.text_LogAplicationOut;
                case LogType.LogingInError:
                    return StaticTexts.text_loggingError;
                case LogType.RemoteUser:
                    return StaticTexts.text_remoteConnection;
                case LogType.HardDrive:
                    return StaticTexts.text_LogHDWarning;
                case LogType.ConfigurationChanged:
                    return StaticTexts.text_configurationChanged;
                case LogType.Panic:
                    return StaticTexts.text_panic;
                case LogType.EventScenarioConfig:
                    return StaticTexts.text_eventScenarioConfig;
                case LogType.EventScenarioState:
                    return StaticTexts.text_scenarioState;
                case LogType.fileSavingError:
                    return StaticTexts.text_fileSavingError;
                case LogType.ftpError:
                    return StaticTexts.text_ftpError;
                case LogType.emailError:
                    return StaticTexts.text_emailError;
                case LogType.applicationNotEnoughDiskSpace:
                    return StaticTexts.text_toLowDiskSpace;
                case LogType.Configuration_backup:
                    return StaticTexts.text_backupConfiguration;
                #region recording
                // The two AVI export types have names here but no case in Category, so they count
                // as device logs.
                case LogType.AviExportBroken:
                    return StaticTexts.text_aviExportBroken;
                case LogType.AviExport:
                    return StaticTexts.text_aviExport;
                #endregion

                #region events
                case LogType.DeviceNetworkState:
                    return StaticTexts.text_networkState;
                case LogType.deviceInput:
                    return StaticTexts.text_inputStateChange;
                case LogType.deviceOutput:
                    return StaticTexts.text_outputStateChange;
                case LogType.deviceThermal:
                    return StaticTexts.text_thermal;
                case LogType.deviceLogRequest:
                    return "Device Request Log";
                case LogType.deviceNetworkLost:
                    return StaticTexts.text_networkConnectionLost;
                case LogType.devicePlayback:
                    return StaticTexts.text_playback;
                case LogType.RecordStatus:
                    return StaticTexts.text_recordingStatus;
                case LogType.deviceMotionDetection:
                    return StaticTexts.text_motionDetection;
                case LogType.deviceAnalyticDetection:
                    return StaticTexts.text_analyticDetection;
                case LogType.RemoteConnectionManagement:
                    return StaticTexts.text_RemoteConnectionManagement;
                case LogType.deviceComunicateDetection:
                    return StaticTexts.text_communicateDetection;
                case LogType.DeviceConfigurationChanged:
                    return StaticTexts.text_deviceConfigurationChanged;
                    #endregion

                #region alarm
                case LogType.AlarmDevicePartitionState:
                    return StaticTexts.text_partitionState;
                case LogType.alarmDeviceAlarm:
                    return StaticTexts.text_alarm;
                case LogType.alarmDeviceFault:
                    return StaticTexts.text_fault;
                case LogType.alarmDeviceZoneBypassChanged:
                    return StaticTexts.text_bypass;
                case LogType.alarmDeviceCommandOutput:
                    return StaticTexts.text_CommandOutputTriggered;
                #endregion

                #region server
                // All three server types are listed in Category, so these names belong to
                // application logs.
                case LogType.serverStatus:
                    return StaticTexts.text_serverStatusChanged;
                case LogType.serverConfiguration:
                    return StaticTexts.text_serverConfigurationChanged;
                case LogType.firewall:
                    return StaticTexts.text_firewall;
                #endregion

                #region camera(channel)
                case LogType.StreamStatus:
                    return StaticTexts.text_StreamStatus;
                case LogType.RecordConfiguration:
                    return StaticTexts.text_recordConfiguration;
                case LogType.RecordBaseError:
                    return StaticTexts.text_RecordBaseError;
                case LogType.deviceRecordAttachDirectory:
                    return StaticTexts.text_AttachedToExistRecords;
                case LogType.deviceCameraStreamLost:
                    return StaticTexts.text_LossOfStream;
                case LogType.devicecameraStreamLive:
                    return StaticTexts.text_DownloadingStream;
                    #endregion

                #region user
                // CameraSabotage sits with the user types here, but Category files it under
                // DeviceLogs, while the three types after it are ApplicationLogs.
                case LogType.CameraSabotage:
                    return StaticTexts.text_Sabotage;
                case LogType.UserIsSleeping:
                    return StaticTexts.text_userIsSleeping;
                case LogType.UserIsNotSleeping:
                    return StaticTexts.text_userIsNotSleeping;
                case LogType.UserClickedBadButton:
                    return StaticTexts.text_userClickedBadButton;
                #endregion
                // CounterState, StreamSupervisor and Configuration_backup are application logs in
                // Category. NBaseFileDeleted, DeleteAfterDaysChanged and AnalogVideoLost below are
                // device logs.
                case LogType.CounterState:
                    return StaticTexts.text_counters_CounterState;
                #region Stream Supervisor
                case LogType.StreamSupervisor:
                    return StaticTexts.text_streamSupervisors;
                #endregion
                #region NBase Manager
                case LogType.NBaseFileDeleted:
                    return StaticTexts.text_NBaseRecordDeleted;
                #endregion
                #region Disk manager
                case LogType.DeleteAfterDaysChanged:
                    return StaticTexts.text_DeleteAfterChanged;
                #endregion

                #region Analog
                case LogType.AnalogVideoLost:
                    return StaticTexts.text_AnalogVideoLost;
                #endregion
                default:
                    return logType.ToString();
            }
        }
        /// <summary>
        /// sorted list of log types vsd V_002 Outputs selection - all values
        /// </summary>
        public static List<LogType> SortedList
        {
            // Builds a new list on every read, so changes to the returned list do not affect later
            // reads, and each access allocates again.
            get
            {
                List<LogType> listLogs = new List<LogType>();
                // The first fifteen entries are all types that Category files under
                // ApplicationLogs.
                listLogs.Add(LogType.aplicationOn);
                listLogs.Add(LogType.aplicationOff);
                listLogs.Add(LogType.LocalUser);
                listLogs.Add(LogType.LocalUserOut);
                listLogs.Add(LogType.LogingInError);
                listLogs.Add(LogType.RemoteUser);
                listLogs.Add(LogType.HardDrive);
                listLogs.Add(LogType.Panic);
                listLogs.Add(LogType.ConfigurationChanged);
                listLogs.Add(LogType.EventScenarioConfig);
                listLogs.Add(LogType.EventScenarioState);
                listLogs.Add(LogType.fileSavingError);
                listLogs.Add(LogType.ftpError);
                listLogs.Add(LogType.emailError);
                listLogs.Add(LogType.applicationNotEnoughDiskSpace);
                #region device
                // From here on the list mixes categories: device and camera entries come next, and
                // the remaining application types (server, backup, user, counter, supervisor)
                // follow further down. The order is a display order, not a grouping by Category.
                listLogs.Add(LogType.deviceMotionDetection);
                listLogs.Add(LogType.deviceComunicateDetection);
                listLogs.Add(LogType.deviceInput);
                listLogs.Add(LogType.deviceOutput);
                listLogs.Add(LogType.deviceThermal);
                listLogs.Add(LogType.DeviceNetworkState);
                listLogs.Add(LogType.deviceNetworkLost);
                #endregion
                #region camera(channel)
                listLogs.Add(LogType.StreamStatus);
                listLogs.Add(LogType.devicecameraStreamLive);
                listLogs.Add(LogType.deviceCameraStreamLost);
                listLogs.Add(LogType.devicePlayback);
                listLogs.Add(LogType.RecordStatus);

                #region recording
                listLogs.Add(LogType.AviExport);
                listLogs.Add(LogType.AviExportBroken);
                #endregion recording

                #endregion
                // These four sit outside the camera region but are device logs as well.
                listLogs.Add(LogType.DeviceConfigurationChanged);
                listLogs.Add(LogType.RecordConfiguration);
                listLogs.Add(LogType.RecordBaseError);
                listLogs.Add(LogType.deviceRecordAttachDirectory);


                #region server
                listLogs.Add(LogType.serverStatus);
                listLogs.Add(LogType.serverConfiguration);
                listLogs.Add(LogType.firewall);
                #endregion

                #region alarm
                listLogs.Add(LogType.AlarmDevicePartitionState);
                listLogs.Add(LogType.alarmDeviceAlarm);
                listLogs.Add(LogType.alarmDeviceFault);
                listLogs.Add(LogType.alarmDeviceZoneBypassChanged);
                listLogs.Add(LogType.alarmDeviceCommandOutput);
                #endregion

                #region configuration backup
                listLogs.Add(LogType.Configuration_backup);
                #endregion

                #region user
                // CameraSabotage is a device log in Category, listed here with three
                // application-level user types.
                listLogs.Add(LogType.CameraSabotage);
                listLogs.Add(LogType.UserIsSleeping);
                listLogs.Add(LogType.UserIsNotSleeping);
                listLogs.Add(LogType.UserClickedBadButton);
                #endregion

                #region
                listLogs.Add(LogType.CounterState);
                #endregion
#region
                listLogs.Add(LogType.StreamSupervisor);
#endregion
                #region
                listLogs.Add(LogType.DeleteAfterDaysChanged);
                #endregion
                #region
                listLogs.Add(LogType.NBaseFileDeleted);
                #endregion
                #region Analog
                listLogs.Add(LogType.AnalogVideoLost);
                #endregion

                #region Device request log
                // deviceLogRequest is the last explicit entry; anything after it comes from the
                // loop below.
                listLogs.Add(LogType.deviceLogRequest);
                #endregion

                // Appends every enum value not already placed, in the order Enum.GetValues returns
                // them, which is sorted by underlying value. deviceAnalyticDetection and
                // RemoteConnectionManagement have names in Name but no explicit Add, so this loop
                // places them.
                foreach (LogType lt in System.Enum.GetValues(typeof(LogType)))
                {
                    // A value is appended only when no equal value is present, so the loop adds no
                    // duplicates. Each check scans the whole list, so the cost grows with list
                    // size times enum size.
                    if (listLogs.Cast<LogType>().Where(l => l == lt).Count() == 0) listLogs.Add(lt);
                }
                return listLogs;
            }
        }
    }
}
