/*
 * Switches LoggingChange off on every variable in Variables and saves them to
 * ConfigurationDirectory. Returns false only when that save fails; when no variables can be loaded
 * nothing is written and the step still reports true.
 */
using Calsavex.NIS.Common;
using System;

namespace Server.Core.ConfigurationUpdater
{
    class CounterVariableUpdater : ConfigurationUpdaterBase
    {
        #region Constructors

        public CounterVariableUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version("1.15.50.1"))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            Variables variables = Load<Variables>();
            if (variables != null)
            {
                // The foreach casts each item to NumericVariableBase, so every entry must be of
                // that type or derive from it.
                foreach(NumericVariableBase variable in variables.Items)
                {
                    variable.LoggingChange = false;
                }
                var result = variables.Save(ConfigurationDirectory);
                if (!result)
                {
                    Log("CounterVariableUpdater: Saving Variables FAILED");
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
