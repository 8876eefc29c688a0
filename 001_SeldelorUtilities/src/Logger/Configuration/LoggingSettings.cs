/*
 * Keeps the global diagnostic flag and a list of LogSection entries, and looks a section up by
 * name.
 */
using System.Collections.Generic;

namespace Seldelor.Utilities.Logger.Configuration
{
    [global::System.Serializable()]
    public class LoggingSettings
    {
        private List<LogSection> settingList = new List<LogSection>();
        public bool DiagnosticOn;
        /// <summary>
        /// Linear scan with ordinal string equality: when names repeat, the first matching
        /// SectionName wins. Null comes back when none matches, so callers must handle a missing
        /// section.
        /// </summary>
        public LogSection GetConfiguration(string name)
        {
            foreach (LogSection section in SettingList)
            {
                if (section.SectionName == name)
                {
                    return section;
                }
            }
            return null;
        }

        public List<LogSection> SettingList { get => settingList; set => settingList = value; }
    }
}
