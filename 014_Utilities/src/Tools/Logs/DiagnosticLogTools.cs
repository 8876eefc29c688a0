/*
 * A singleton diagnostic logger, configured once in its constructor from a file under the
 * application base directory. If that file is missing, configuration is null and AddLog and
 * AddSeparator do nothing. Otherwise a line is written only when diagnostics are on and the flag
 * for its section and log type is set. The load result is reported through the LogMessage alias.
 */
namespace Utilities.Tools.Logs
{
    using System;
    using System.IO;
    using Utilities.Tools.Logs.Settings;
    using Enums;

    using LogMessage = LogsTools;

    public class DiagnosticLogTools : AdvancedLogsTools
    {
        private const LogsType TorlarenDevLogLevel = Enums.LogsType.Information;

        public static DiagnosticLogTools Instance { get; } = new DiagnosticLogTools();

        protected string ConfigurationFilePath =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogConfiguration", "DiagnosticLog.nconfig");

        private bool IsOn => configuration != null;

        /// <summary>
        /// Starts as the default configuration, which stays in place if an exception escapes before
        /// it is replaced.
        /// </summary>
        protected LogConfigutation configuration = LogConfigutation.Default("");

        protected DiagnosticLogTools()
        {
            try
            {
                if (File.Exists(ConfigurationFilePath))
                {
                    configuration = ConfigurationSerializer.LoadConfiguration(ConfigurationFilePath);
                    // A successful load points the inherited engine at the configured directory
                    // and file name. A null result leaves configuration null, so logging stays
                    // off.
                    if (configuration != null)
                    {
                        LogDirectory = configuration.FileConfiguration.logDirectory;
                        LogFileName = configuration.FileConfiguration.logFile;

                        LogMessage.AddLog("Diagnostic logging: ON", Enums.LogSectionType.System,  TorlarenDevLogLevel);
                    }
                    else
                    {
                        LogMessage.AddLog("Diagnostic logging: OFF - configuration error", Enums.LogSectionType.System, Enums.LogsType.Error);
                    }
                }
                else
                {
                    configuration = null;
                }

                if (IsOn)
                {
                    // Runs only when a configuration was loaded, and creates the configured log
                    // directory.
                    ConfigurationSerializer.CreateDirectories(configuration.FileConfiguration.logDirectory);
                }
            }
            catch (Exception)
            {
                LogMessage.AddLog("Diagnostic logging: OFF - some other error", Enums.LogSectionType.System, Enums.LogsType.Error);
            }
        }

        /// <summary>
        /// The constructor is the only place that reads this file, so this instance keeps its
        /// current settings.
        /// </summary>
        public void CreateConfigurationFile()
        {
            ConfigurationSerializer.SaveConfigurationFile(LogConfigutation.Default(""), ConfigurationFilePath);
        }

        public void AddLog(LogSectionType sectionType, LogsType logType, params string[] data)
        {
            // With no configuration, ?. and ?? give false, so IsLogFlagSet is never called on
            // null.
            bool isDiagnosticOn = configuration?.DiagnosticOn ?? false;
            
            if (isDiagnosticOn && configuration.IsLogFlagSet(sectionType, logType))
            {
                // For System and Error with data "a", the line is "[System][Error] a ".
                string logPrefix = $"[{sectionType}][{logType}] ";
                AddLog(logPrefix, data);
            }
        }

        public void AddSeparator(LogSectionType sectionType, LogsType logType, int length = 70, char separatorChar = '*')
        {
            bool isDiagnosticOn = configuration?.DiagnosticOn ?? false;
            
            if (isDiagnosticOn && configuration.IsLogFlagSet(sectionType, logType))
            {
                base.AddSeparator(length, separatorChar);
            }
        }
    }
}
