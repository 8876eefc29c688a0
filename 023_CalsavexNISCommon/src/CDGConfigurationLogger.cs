/*
 * Writes CDG configuration messages to the NIS error log and, when a name is set, to a second log
 * under that name; errors that come with an exception are logged along with their inner
 * exceptions.
 */
using System;
using Calsavex.NIS.Common.CDG;
using Utilities;
using Utilities.Enums;

namespace Calsavex.NIS.Common
{
    public class CDGConfigurationLogger : ILogger
    {
        public CDGConfigurationLogger(string name) => Name = name;
        public string Name { get; set; }

        public void Error(string msg, Exception ex = null)
        {
            #region write to NIS error log

            if (ex != null)
                LogsTools.AddErrorToFileWithInnerExceptions(msg, ex);
            else
                LogsTools.AddLog(msg, LogSectionType.CDG_Configuration, LogsType.Error);

            #endregion

            #region write to CDG logger

            // A null or empty Name skips this second write, so errors still reach the NIS log.
            if (!string.IsNullOrEmpty(Name))
            {
                if (ex != null)
                    LogsTools.AddErrorToFileWithInnerExceptions(msg, ex, Name, false);
                else LogsTools.AddLogToFile(msg, Name, false);
            }

            #endregion
        }

        /// <summary>
        /// Unlike Error, this writes only under Name, with no NIS log entry and no check for an
        /// empty Name.
        /// </summary>
        public void Information(string msg) => LogsTools.AddLogToFile(msg, Name, false);
    }
}
