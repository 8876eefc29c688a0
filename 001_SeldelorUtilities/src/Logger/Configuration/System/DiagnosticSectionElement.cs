using System.Configuration;

namespace Seldelor.Utilities.Logger.Configuration.System
{
    /// <summary>
    /// One section of the diagnostic log configuration: its name and which levels it writes.
    /// </summary>
    public class DiagnosticSectionElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get => (string)this["name"];
            set => this["name"] = value;
        }

        [ConfigurationProperty("information", IsRequired = false)]
        public bool Information
        {
            get => (bool)this["information"];
            set => this["information"] = value;
        }

        [ConfigurationProperty("warning", IsRequired = false)]
        public bool Warning
        {
            get => (bool)this["warning"];
            set => this["warning"] = value;
        }

        [ConfigurationProperty("error", IsRequired = false)]
        public bool Error
        {
            get => (bool)this["error"];
            set => this["error"] = value;
        }

        [ConfigurationProperty("debug", IsRequired = false)]
        public bool Debug
        {
            get => (bool)this["debug"];
            set => this["debug"] = value;
        }
    }
}
