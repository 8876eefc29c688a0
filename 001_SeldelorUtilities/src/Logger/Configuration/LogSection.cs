/*
 * Holds one named logging section's four on/off switches, one per log level, written through
 * SetProperty from BindableBase. IsSet maps a level to its switch and is what SectionLogger checks
 * before writing any line.
 */
using Seldelor.Utilities.Bindable;

namespace Seldelor.Utilities.Logger.Configuration
{
    [global::System.Serializable()]
    public class LogSection : BindableBase
    {
        private bool _InformationLogOn;
        private bool _WarningLogOn;
        private bool _ErrorLogOn;
        private bool _DebugLogOn;
        /// <summary>
        /// Public field matched by exact string comparison in LoggingSettings.GetConfiguration;
        /// DiagnosticConfigurationSection fills it from the element Name.
        /// </summary>
        public string SectionName;

        public bool InformationLogOn { get => _InformationLogOn; set => SetProperty(ref _InformationLogOn, value); }
        public bool WarningLogOn { get => _WarningLogOn; set => SetProperty(ref _WarningLogOn, value); }
        public bool ErrorLogOn { get => _ErrorLogOn; set => SetProperty(ref _ErrorLogOn, value); }
        public bool DebugLogOn { get => _DebugLogOn; set => SetProperty(ref _DebugLogOn, value); }

        /// <summary>
        /// Any LogsType value outside the four handled cases returns false, so SectionLogger never
        /// writes such entries.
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
