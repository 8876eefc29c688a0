/*
 * Rewrites the Panels configuration: it loads it, passes each panel to ActionOnPanel, then saves
 * the whole set back to the configuration directory.
 */
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    class PanelsUpdaterBase : ConfigurationUpdaterBase
    {
        public PanelsUpdaterBase(string configurationDirectory, string logDirectory, System.Version version)
            : base(configurationDirectory, logDirectory, version)
        {
        }

        /// <summary>
        /// Returns false without saving when loading gives null. Otherwise it returns the save
        /// result and logs a failed save.
        /// </summary>
        public override bool PerformUpdate(System.Version version)
        {
            Panels panels = Load<Panels>();

            if (panels != null)
            {
                foreach (var panel in panels.LPanels)
                {
                    ActionOnPanel(panel);
                }

                bool saved = panels.Save(ConfigurationDirectory);
                if (!saved)
                {
                    Log("Saving Panels FAILED");
                }
                return saved;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hook for subclasses. The default leaves each panel as it is, so the file is saved
        /// unchanged.
        /// </summary>
        protected virtual void ActionOnPanel(Panel panel)
        {
        }
    }
}
