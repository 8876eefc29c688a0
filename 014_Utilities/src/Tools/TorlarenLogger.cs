namespace Utilities.Tools
{
    using System;

    using Seldelor.Utilities.Logger;
    using Seldelor.Utilities.Logger.Configuration;
    using Seldelor.Utilities.Logger.Configuration.System;

    using System.Configuration;

    /// <summary>
    /// Logger object for torlaren application
    /// </summary>
    public class TorlarenLogger
    {
        /// <summary>
        /// Return singleton instance.
        /// </summary>
        public static TorlarenLogger Instance
        {
            get; private set;
        }

        /// <summary>
        /// Sections managed by Torlaren Logger.
        /// </summary>
        public static string[] SupportedSections = { "System", "API" };

        /// <summary>
        /// Global log engine container
        /// </summary>
        private static IFileLogger logEngine;

        /// <summary>
        /// Section logger for core functionality
        /// </summary>
        public IItemsLogger System { get; private set; }

        /// <summary>
        /// Section logger for API
        /// </summary>
        public IItemsLogger API { get; private set; }

        /// <summary>
        /// Name of logger configuration section.
        /// </summary>
        private static string configurationName = "DiagnosticLog";

        /// <summary>
        /// Create the default Torlaren logger object.
        /// </summary>
        static TorlarenLogger()
        {
            // One file logger, shared by every section, writes under a Log folder beside the
            // executable. Files are capped at 15 MB (15 * 1024 * 1024 bytes).
            logEngine = new FileLogger(AppDomain.CurrentDomain.BaseDirectory + "Log\\")
            {
                MaxFileSize = 15 * 1024 * 1024
            };

            // Instance is created last, so the constructor can already use logEngine.
            Instance = new TorlarenLogger();
        }

        /// <summary>
        /// Private constructor (its singleton)
        /// </summary>
        private TorlarenLogger()
        {
            LoggingSettings settings = GetConfiguration();

            // The section names must match the entries in SupportedSections for their settings to
            // be found.
            System = new SectionLogger("System", logEngine, settings.GetConfiguration("System"));
            API = new SectionLogger("API", logEngine, settings.GetConfiguration("API"));
        }

        /// <summary>
        /// Gets logging settings (values) defined in the configuration file
        /// </summary>
        /// <returns>LoggingSettings object.</returns>
        public static LoggingSettings GetConfiguration()
        {
            // Try get custom configuration

            DiagnosticConfigurationSection customConfiguration = GetDiagnosticConfigurationSection();

            // If no section is available, default LoggingSettings are used.
            return customConfiguration?.GetSettings() ?? new LoggingSettings();  // Try defin configuartion
        }

        /// <summary>
        /// Get logger configuration related to explicit supported sections.
        /// </summary>
        /// <returns>Configuration section</returns>
        private static DiagnosticConfigurationSection GetDiagnosticConfigurationSection()
        {
            DiagnosticConfigurationSection section = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection(configurationName) as DiagnosticConfigurationSection;

            // A section counts only when it has exactly one entry per supported section. If it is
            // missing, or has too few or too many entries, it is rebuilt with defaults.
            if (section?.DiagnosticSections.Count != SupportedSections.Length)
            {
                // section is partial/invalid
                // avoid editing module configuration settings
                section = null; // Reset it to default configuration.
            }

            return section ?? InicializeConfiguration(SupportedSections);  // Try defin configuartion
        }

        /// <summary>
        /// Get logger configuration related to explicit sections.
        /// </summary>
        /// <returns>Configuration section</returns>
        public static DiagnosticConfigurationSection InicializeConfiguration(string[] supportedSection)
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // The section is added only if it is absent. ForceSave makes it get written even when
            // it still holds only defaults.
            if (configuration.Sections[configurationName] == null)
            {
                var section = new DiagnosticConfigurationSection();
                section.SectionInformation.ForceSave = true;
                configuration.Sections.Add(configurationName, section);
            }

            var defectConfiguration = configuration.Sections[configurationName] as DiagnosticConfigurationSection;

            // This resets the section to defaults for the given names, replacing whatever was
            // there, and then saves the whole configuration.
            defectConfiguration.LoadDefault(supportedSection);

            try
            {
                configuration.Save(ConfigurationSaveMode.Full);
            }
            catch (Exception)
            {
            }

            return defectConfiguration;
        }

        /// <summary>
        /// Save logging settings to configuration file.
        /// </summary>
        public void Save()
        {
            // The settings are new defaults, not the values currently in use.
            LoggingSettings settings = new LoggingSettings();

            try
            {
                global::System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                ConfigurationSection section = configuration.GetSection(configurationName);

                if (section != null && section is DiagnosticConfigurationSection)
                {
                    (section as DiagnosticConfigurationSection).UpdateConfiguration(settings, SupportedSections);
                    configuration.Save(ConfigurationSaveMode.Modified);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
