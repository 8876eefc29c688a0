/*
 * Holds the on/off switches for one log section's information, warning and error logs, each set
 * through BindableBase.SetProperty with its property name. IsSet maps a severity to its switch.
 */
using Seldelor.Utilities.Bindable;
using Utilities.Enums;
using System;

namespace Utilities.Tools.Logs.Settings
{
    [System.Serializable]
    public class LogSection : BindableBase
    {
        /// <summary>
        /// Identifies which section these switches belong to; LogConfigutation.IsLogFlagSet matches
        /// on it.
        /// </summary>
        LogSectionType _logType;
        public LogSectionType LogType
        {
            get
            {
                return _logType;
            }
            set
            {
                SetProperty<LogSectionType>(ref _logType, value, "LogType");
            }
        }

        bool _InformationLogOn;
        public bool InformationLogOn
        {
            get
            {
                return _InformationLogOn;
            }
            set
            {
                SetProperty<bool>(ref _InformationLogOn, value, "InformationLogOn");
            }
        }

        bool _WarningLogOn;
        public bool WarningLogOn
        {
            get
            {
                return _WarningLogOn;
            }
            set
            {
                SetProperty<bool>(ref _WarningLogOn, value, "WarningLogOn");
            }
        }

        bool _ErrorLogOn;
        public bool ErrorLogOn
        {
            get
            {
                return _ErrorLogOn;
            }
            set
            {
                SetProperty<bool>(ref _ErrorLogOn, value, "ErrorLogOn");
            }
        }
        /// <summary>
        /// The parameterless constructor lets Default build sections with object initializers and
        /// lets the JSON reader create them.
        /// </summary>
        public LogSection() { }
        /// <summary>
        /// Only Information, Warning and Error have switches; any other severity, such as
        /// NotDefinite or Temp, prints a console note and counts as off.
        /// </summary>
        public bool IsSet(LogsType logtype)
        {
            switch (logtype)
            {
                case LogsType.Information:
                    return InformationLogOn;
                case LogsType.Warning:
                    return WarningLogOn;
                case LogsType.Error:
                    return ErrorLogOn;
                default:
                    Console.WriteLine("Unexpected DiagnosticLogsType");
                    return false;
            }
        }
    }
}
