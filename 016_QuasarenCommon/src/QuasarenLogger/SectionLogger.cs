/*
 * Writes log lines for one named section, filtered by that section's LogSection flags. Each level
 * has overloads for plain text, a list of loggable items, a params array, and text with an
 * exception. All of them reduce to one string and go through AddLog. AddLog checks the flag,
 * formats the line, echoes it to Trace when a debugger is attached, and hands it to the shared
 * IFileLogger. LogInformations turns an item list into that string and empties the list afterward.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Seldelor.Utilities.Logger;
using System.IO;

namespace Quasaren.Common.QuasarenLogger
{
    public class SectionLogger : IItemsLogger
    {
        private string SectionName;
        IFileLogger FileLogger;

        public LogSection Configuration { get; private set; }

        public SectionLogger(string sectionName, IFileLogger logger, LogSection configuration)
        {
            SectionName = sectionName;
            FileLogger = logger;
            Configuration = configuration;
        }

        /// <summary>
        /// Read once per process and used only as the prefix of Trace output.
        /// </summary>
        private static readonly string processName = Process.GetCurrentProcess()?.ProcessName;

        #region Information

        public void Information(string text)
        {
            AddLog(LogsType.Information, text);
        }
        /// <summary>
        /// GetDescription empties the caller's list before the entry is written.
        /// </summary>
        public void Information(List<ILoggableItem> informations)
        {
            string text = LogInformations.GetDescription(informations);
            AddLog(LogsType.Information, text);
        }
        public void Information(params ILoggableItem[] informations) => Information(informations.ToList());
        /// <summary>
        /// Logs the text and the exception as two items at Information level, with the exception
        /// wrapped using ExType.All.
        /// </summary>
        public void Information(string text, Exception ex)
        {
            var list = new List<ILoggableItem>
                {
                    new LoggerText(text),
                    new LoggerException(ex, ExType.All)
                };
            Information(list);
        }
        #endregion // Information

        #region Warning

        public void Warning(string text)
        {
            AddLog(LogsType.Warning, text);
        }

        public void Warning(List<ILoggableItem> informations)
        {
            string text = LogInformations.GetDescription(informations);
            AddLog(LogsType.Warning, text);
        }
        public void Warning(params ILoggableItem[] informations) => Warning(informations.ToList());
        public void Warning(string text, Exception ex)
        {
            var list = new List<ILoggableItem>
                {
                    new LoggerText(text),
                    new LoggerException(ex, ExType.All)
                };
            Warning(list);
        }
        #endregion // Warning

        #region Error

        public void Error(string text)
        {
            AddLog(LogsType.Error, text);
        }

        public void Error(List<ILoggableItem> informations)
        {
            string text = LogInformations.GetDescription(informations);
            AddLog(LogsType.Error, text);
        }
        public void Error(params ILoggableItem[] informations) => Error(informations.ToList());
        public void Error(string text, Exception ex)
        {
            var list = new List<ILoggableItem>
                {
                    new LoggerText(text),
                    new LoggerException(ex, ExType.All)
                };
            Error(list);
        }
        /// <summary>
        /// The compiler fills in the caller's source path and member name. Only the file name
        /// without extension is kept, so a call from a method Start in Recorder.cs logs "Recorder"
        /// and "Start" together with the exception.
        /// </summary>
        public void Error(Exception ex, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            var list = new List<ILoggableItem>
                {
                    new LoggerText(Path.GetFileNameWithoutExtension(sourceFilePath), memberName),
                    new LoggerException(ex, ExType.All)
                };
            Error(list);
        }
        #endregion // Error

        #region Debug

        public void Debug(string text)
        {
            AddLog(LogsType.Debug, text);
        }

        public void Debug(List<ILoggableItem> informations)
        {
            string text = LogInformations.GetDescription(informations);
            AddLog(LogsType.Debug, text);
        }
        public void Debug(params ILoggableItem[] informations) => Debug(informations.ToList());
        public void Debug(string text, Exception ex)
        {
            var list = new List<ILoggableItem>
                {
                    new LoggerText(text),
                    new LoggerException(ex, ExType.All)
                };
            Debug(list);
        }
        #endregion // Debug

        #region IItemsLogger Members

        /// <summary>
        /// Returns false without formatting when the level is off; otherwise returns what the file
        /// logger reports. Lines take the form "[Video] [Warning] text".
        /// </summary>
        private bool AddLog(LogsType logType, string text, string fileName = "")
        {
            if (Configuration.IsSet(logType))
            {
                string full = string.Format("[{0}] [{1}] {2}", SectionName, logType, text);

                if (Debugger.IsAttached)
                    Trace.WriteLine(processName + ": " + full);

                return AddLogToFile(full);
            }

            return false;
        }

        private bool AddLogToFile(string text)
        {
            // Always writes to the file logger's own LogFileName.
            return FileLogger.AddLog(text, FileLogger.LogFileName);
        }

        #endregion
    }

    public static class LogInformations
    {
        /// <summary>
        /// Each item becomes a space, its description and CRLF, so items "a" and "b" give " a\r\n
        /// b\r\n"; an empty list gives an empty string. The list is cleared afterward, so passing
        /// it again logs nothing.
        /// </summary>
        public static string GetDescription(List<ILoggableItem> informations)
        {
            string result = string.Empty;
            foreach (var info in informations)
            {
                result += " " + info.GetDescription + "\r\n";
            }

            informations.Clear();

            return result;
        }
    }
}
