/*
 * Maps a System.Configuration section, made of a diagnosticOn attribute and a name-keyed
 * collection of per-section level switches, to and from the in-memory LoggingSettings.
 * InicializeDefaultConfiguration builds a section with diagnostics on and calls LoadDefault to
 * fill defaults for the supplied section names. GetSettings copies every stored element into a
 * LogSection, while UpdateConfiguration writes back only the names listed in supportedSection.
 * DiagnosticSectionCollection stores the elements keyed by Name and adds a typed enumerator, so
 * callers iterate DiagnosticSectionElement directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Seldelor.Utilities.Logger.Configuration.System
{
    public class DiagnosticConfigurationSection : ConfigurationSection
    {
        public DiagnosticConfigurationSection() { }
        public static DiagnosticConfigurationSection InicializeDefaultConfiguration(string[] supportedSection)
        {
            DiagnosticConfigurationSection section = new DiagnosticConfigurationSection
            {
                DiagnosticOn = true
            };
            section.LoadDefault(supportedSection);
            return section;
        }

        /// <summary>
        /// Replaces the collection outright, dropping any loaded elements. Each supported name then
        /// gets Information and Error on, with Warning and Debug off. System and API are then
        /// passed to Update with Warning also on, so they are present even when supportedSection
        /// omits them: for {"Comm"} the result holds Comm, System and API.
        /// </summary>
        public void LoadDefault(string[] supportedSection)
        {
            DiagnosticSections = new DiagnosticSectionCollection();
            foreach (string logType in supportedSection)
            {
                DiagnosticSections.Add(
                        new DiagnosticSectionElement
                        {
                            Name = logType.ToString(),
                            Information = true,
                            Warning = false,
                            Error = true,
                            Debug = false
                        });
            }
            DiagnosticSections.Update(new DiagnosticSectionElement
            {
                Name = "System",
                Information = true,
                Warning = true,
                Error = true,
                Debug = false
            });
            DiagnosticSections.Update(new DiagnosticSectionElement
            {
                Name = "API",
                Information = true,
                Warning = true,
                Error = true,
                Debug = false
            });
        }
        [ConfigurationProperty("diagnosticOn", IsRequired = false)]
        public bool DiagnosticOn
        {
            get => (bool)this["diagnosticOn"];
            set => this["diagnosticOn"] = value;
        }

        /// <summary>
        /// Required element; its add, clear and remove child tags take the names given in the
        /// ConfigurationCollection attribute.
        /// </summary>
        [ConfigurationProperty("diagnosticSections", IsRequired = true)]
        [ConfigurationCollection(typeof(DiagnosticSectionElement), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public DiagnosticSectionCollection DiagnosticSections
        {
            get => (DiagnosticSectionCollection)this["diagnosticSections"];
            set => this["diagnosticSections"] = value;
        }

        /// <summary>
        /// Copies the flag and every element, in the collection's enumeration order, into a new
        /// LoggingSettings. The foreach binds to the typed GetEnumerator, which is why section
        /// needs no cast.
        /// </summary>
        public LoggingSettings GetSettings()
        {
            LoggingSettings settings = new LoggingSettings();
            settings.DiagnosticOn = DiagnosticOn;
            foreach (var section in DiagnosticSections)
            {
                settings.SettingList.Add(new LogSection
                {
                    SectionName = section.Name,
                    InformationLogOn = section.Information,
                    WarningLogOn = section.Warning,
                    ErrorLogOn = section.Error,
                    DebugLogOn = section.Debug
                });
            }

            return settings;
        }

        /// <summary>
        /// The diagnostic flag is always copied, but only names in supportedSection are written
        /// back. A supported name with no LogSection in settings keeps its current element, and
        /// settings entries for unsupported names are ignored. Stored elements outside
        /// supportedSection, such as System or API when not listed, are left untouched.
        /// </summary>
        public void UpdateConfiguration(LoggingSettings settings, string[] supportedSection)
        {
            DiagnosticOn = settings.DiagnosticOn;
            foreach (string logType in supportedSection)
            {
                // FirstOrDefault takes the first LogSection with that exact name, so any later
                // duplicate in SettingList has no effect.
                LogSection stand = settings.SettingList.Where(a => a.SectionName == logType).FirstOrDefault();
                if (stand == null)
                    continue;
                DiagnosticSectionElement element = new DiagnosticSectionElement
                {
                    Name = logType.ToString(),
                    Information = stand.InformationLogOn,
                    Warning = stand.WarningLogOn,
                    Error = stand.ErrorLogOn,
                    Debug = stand.DebugLogOn
                };
                DiagnosticSections.Update(element);
            }

        }
    }
    /// <summary>
    /// Keyed by DiagnosticSectionElement.Name through GetElementKey; CreateNewElement supplies the
    /// instances the configuration system fills when it reads add entries.
    /// </summary>
    public class DiagnosticSectionCollection : ConfigurationElementCollection, IEnumerable<DiagnosticSectionElement>
    {
        private List<DiagnosticSectionElement> _elements
            = new List<DiagnosticSectionElement>();

        public void Add(DiagnosticSectionElement newItem)
        {
            BaseAdd(newItem);
        }
        /// <summary>
        /// Does nothing unless BaseIndexOf finds the element; the removal itself goes by Name, the
        /// collection key.
        /// </summary>
        public void Remove(DiagnosticSectionElement element)
        {
            if (BaseIndexOf(element) >= 0)
            {
                BaseRemove(element.Name);
            }
        }
        /// <summary>
        /// Runs Remove and then Add with the same element, so an entry that Remove takes out under
        /// that Name is replaced by newItem rather than duplicated.
        /// </summary>
        public void Update(DiagnosticSectionElement newItem)
        {
            Remove(newItem);
            Add(newItem);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new DiagnosticSectionElement();
        }


        /// <summary>
        /// Walks the keys from BaseGetAllKeys and yields the element stored under each, cast to
        /// DiagnosticSectionElement. foreach picks this public method over the non-generic base
        /// enumerator.
        /// </summary>
        public IEnumerator<DiagnosticSectionElement> GetEnumerator()
        {
            foreach (var key in BaseGetAllKeys())
            {
                yield return (DiagnosticSectionElement)BaseGet(key);
            }
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DiagnosticSectionElement)element).Name;
        }
    }
}
