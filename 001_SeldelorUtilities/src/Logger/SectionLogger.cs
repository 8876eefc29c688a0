/*
 * Writes log entries for one named section, gated per level by that section's LogSection switches.
 * Every public overload ends in AddLog. Plain text goes straight in, item lists are flattened by
 * LogInformations.GetDescription, and params arrays are copied to a list first.
 * Text-plus-exception calls pair a LoggerText with a full LoggerException. AddLog prefixes the
 * section and level, mirrors the line to Trace while a debugger is attached, and appends it to
 * log.txt through the injected IFileLogger.
 */
using Seldelor.Utilities.Logger.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Seldelor.Utilities.Logger
{
    public class SectionLogger : IItemsLogger
    {
        private string SectionName;
        private IFileLogger FileLogger;
        private LogSection Configuration;
        /// <summary>
        /// configuration must not be null: AddLog calls IsSet on it for every entry and would throw
        /// NullReferenceException.
        /// </summary>
        public SectionLogger(string sectionName, IFileLogger logger, LogSection configuration)
        {
            SectionName = sectionName;
            FileLogger = logger;
            Configuration = configuration;
        }

        public void Information(string text)
        {
            AddLog(LogsType.Information, text);
        }
        /// <summary>
        /// Here and in the Warning, Error and Debug list overloads, the description is built and
        /// the caller's list cleared before the level check, so a disabled level still empties the
        /// list.
        /// </summary>
        public void Information(List<ILoggableItem> informations)
        {
            string desc = LogInformations.GetDescription(informations);
            AddLog(LogsType.Information, desc);
        }
        public void Information(params ILoggableItem[] informations)
        {
            Information(informations.ToList());
        }
        /// <summary>
        /// Logs two lines in one entry, the text and then the exception via ExType.All; a null ex
        /// shows as "Exception is null".
        /// </summary>
        public void Information(string text, Exception ex)
        {
            List<ILoggableItem> logs = new List<ILoggableItem>
            {
                new LoggerText(text), new LoggerException(ex, ExType.All)
            };
            Information(logs);
        }
        public void Warning(string text)
        {
            AddLog(LogsType.Warning, text);
        }
        public void Warning(List<ILoggableItem> informations)
        {
            string desc = LogInformations.GetDescription(informations);
            AddLog(LogsType.Warning, desc);
        }
        public void Warning(params ILoggableItem[] informations)
        {
            Warning(informations.ToList());
        }
        public void Warning(string text, Exception ex)
        {
            List<ILoggableItem> logs = new List<ILoggableItem>
            {
                new LoggerText(text), new LoggerException(ex, ExType.All)
            };
            Warning(logs);
        }
        public void Error(string text)
        {
            AddLog(LogsType.Error, text);
        }
        public void Error(List<ILoggableItem> informations)
        {
            string desc = LogInformations.GetDescription(informations);
            AddLog(LogsType.Error, desc);
        }
        public void Error(params ILoggableItem[] informations)
        {
            Error(informations.ToList());
        }
        public void Error(string text, Exception ex)
        {
            List<ILoggableItem> logs = new List<ILoggableItem>
            {
                new LoggerText(text), new LoggerException(ex, ExType.All)
            };
            Error(logs);
        }
        /// <summary>
        /// The caller's file name without extension becomes the header and the member name the
        /// text: a call from Run in Worker.cs logs " Worker: Run" followed by the full exception.
        /// </summary>
        public void Error(Exception ex, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            List<ILoggableItem> logs = new List<ILoggableItem>
            {
                new LoggerText(Path.GetFileNameWithoutExtension(sourceFilePath), memberName), new LoggerException(ex, ExType.All)
            };
            Error(logs);
        }
        public void Debug(string text)
        {
            AddLog(LogsType.Debug, text);
        }
        public void Debug(List<ILoggableItem> informations)
        {
            string desc = LogInformations.GetDescription(informations);
            AddLog(LogsType.Debug, desc);
        }
        public void Debug(params ILoggableItem[] informations)
        {
            Debug(informations.ToList());
        }
        public void Debug(string text, Exception ex)
        {
            List<ILoggableItem> logs = new List<ILoggableItem>
            {
                new LoggerText(text), new LoggerException(ex, ExType.All)
            };
            Debug(logs);
        }

        /// <summary>
        /// Returns false when the level is off, and otherwise the file logger's result, which every
        /// public method discards. For section "Comm" and level Warning, text "x" becomes "[Comm]
        /// [Warning] x", with the enum printed by name.
        /// </summary>
        private bool AddLog(LogsType logType, string text)
        {
            if (Configuration.IsSet(logType))
            {
                string frameText = string.Format("[{0}] [{1}] {2}", SectionName, logType, text);
                // Trace output happens only with a debugger attached, and each such line is
                // prefixed with the process name.
                if (Debugger.IsAttached)
                {
                    Trace.WriteLine(processName + ": " + frameText);
                }

                return AddLogToFile(frameText);
            }

            return false;
        }
        /// <summary>
        /// Read once when the type is initialized and shared by all instances.
        /// </summary>
        private static readonly string processName = Process.GetCurrentProcess()?.ProcessName;

        /// <summary>
        /// Every section writes to the same log.txt unless a caller passes another name; FileLogger
        /// adds the timestamp.
        /// </summary>
        private bool AddLogToFile(string text, string filename = "log.txt", bool CreateFileIfNotExist = true)
        {
            return FileLogger.AddLog(text, filename, CreateFileIfNotExist);
        }
    }
}
