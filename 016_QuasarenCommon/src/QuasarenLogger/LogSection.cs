/*
 * Holds per-section switches for four log levels and answers whether a given level is enabled.
 * SectionLogger calls IsSet before writing each entry.
 */
using System;
using Seldelor.Utilities.Bindable;

namespace Quasaren.Common.QuasarenLogger
{
    [Serializable]
    public class LogSection : BindableBase
    {
        public string SectionName;

        /// <summary>
        /// All four flags default to false, so a new section logs nothing until a flag is set.
        /// </summary>
        bool _InformationLogOn;
        bool _WarningLogOn;
        bool _ErrorLogOn;
        bool _DebugLogOn;

        public LogSection()
        {
        }

        public bool InformationLogOn
        {
            get { return _InformationLogOn; }
            set { SetProperty(ref _InformationLogOn, value); }
        }

        public bool WarningLogOn
        {
            get { return _WarningLogOn; }
            set { SetProperty(ref _WarningLogOn, value); }
        }

        public bool ErrorLogOn
        {
            get { return _ErrorLogOn; }
            set { SetProperty(ref _ErrorLogOn, value); }
        }

        public bool DebugLogOn
        {
            get { return _DebugLogOn; }
            set { SetProperty(ref _DebugLogOn, value); }
        }

        /// <summary>
        /// Maps each LogsType to its flag; any other value returns false. It is virtual, so a
        /// derived section can change the mapping.
        /// </summary>
        public virtual bool IsSet(LogsType logtype)
        {
            switch (logtype)
            {
                case LogsType.Information:
                    return InformationLogOn;

                case LogsType.Warning:
                    return WarningLogOn;

                case LogsType.Error:
                    return ErrorLogOn;

                case LogsType.Debug:
                    return DebugLogOn;

                default:
                    return false;

            }
        }
    }
}
