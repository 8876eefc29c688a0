/*
 * Describes which log sections and severities are enabled and where log files go. Default builds a
 * starting configuration with only the System section on, and IsLogFlagSet answers per section and
 * severity.
 */
using System;
using System.Collections.Generic;
using Utilities.Enums;

namespace Utilities.Tools.Logs.Settings
{
    [Serializable]
    public class LogConfigutation
    {
        /// <summary>
        /// Off for a bare instance; Default turns it on.
        /// </summary>
        public bool DiagnosticOn = false;
        private LogFileConfiguration fileConfiguration;
        private List<LogSection> settingList = new List<LogSection>();

        public List<LogSection> SettingList
        {
            get { return settingList; }
            set { settingList = value; }
        }

        public LogFileConfiguration FileConfiguration
        {
            get { return fileConfiguration; }
            set { fileConfiguration = value; }
        }

        /// <summary>
        /// The first section whose LogType matches decides, and with no match the answer is false.
        /// On the default setup, System with Warning gives true and Communication with Information
        /// gives false.
        /// </summary>
        public bool IsLogFlagSet(LogSectionType deviceType, LogsType logtype)
        {
            foreach (LogSection item in SettingList)
            {
                if (item.LogType == deviceType)
                    return item.IsSet(logtype);
            }
            return false;
        }

        /// <summary>
        /// Path, when not null or empty, replaces the default log directory.
        /// </summary>
        public static LogConfigutation Default(string Path = "")
        {
            var configuration = new LogConfigutation();
            // DefaultConfiguration returns a new object on each read, so overriding logDirectory
            // here does not affect later defaults.
            configuration.FileConfiguration = LogFileConfiguration.DefaultConfiguration;
            if (!string.IsNullOrEmpty(Path))
                configuration.FileConfiguration.logDirectory = Path;
            configuration.DiagnosticOn = true;
            // System logs all three severities; Configuration, Communication, Polon and Video
            // start with all three off.
            configuration.SettingList.Add(new LogSection()
            {
                LogType = LogSectionType.System,
                ErrorLogOn = true,
                WarningLogOn = true,
                InformationLogOn = true
            });
            configuration.SettingList.Add(new LogSection()
            {
                LogType = LogSectionType.Configuration,
                ErrorLogOn = false,
                WarningLogOn = false,
                InformationLogOn = false
            });
            configuration.SettingList.Add(new LogSection()
            {
                LogType = LogSectionType.Communication,
                ErrorLogOn = false,
                WarningLogOn = false,
                InformationLogOn = false
            });
            configuration.SettingList.Add(new LogSection()
            {
                LogType = LogSectionType.Polon,
                ErrorLogOn = false,
                WarningLogOn = false,
                InformationLogOn = false
            });
            configuration.SettingList.Add(new LogSection()
            {
                LogType = LogSectionType.Video,
                ErrorLogOn = false,
                WarningLogOn = false,
                InformationLogOn = false
            });
            return configuration;
        }
    }

    /// <summary>
    /// File settings for logging, held in public fields so the JSON serializer writes them.
    /// </summary>
    [Serializable]
    public class LogFileConfiguration
    {
        public string logDirectory;
        public string logFile;
        public string logFolderName;
        public short logFileMaxSize;

        /// <summary>
        /// Places logs in a Log folder under the application base directory and returns a fresh
        /// instance on each read.
        /// </summary>
        public static LogFileConfiguration DefaultConfiguration
        {
            get
            {
                return new LogFileConfiguration()
                {
                    logDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"),
                    logFile = "Logs.txt",
                    logFolderName = "Logs",
                    logFileMaxSize = 50
                };
            }
        }
        /// <summary>
        /// Same as DefaultConfiguration except for the fixed logDirectory.
        /// </summary>
        public static LogFileConfiguration DefaultKN
        {
            get
            {
                return new LogFileConfiguration()
                {
                    logDirectory = "E:\\LogMainFolder",
                    logFile = "Logs.txt",
                    logFolderName = "Logs",
                    logFileMaxSize = 50
                };
            }
        }
    }
}
