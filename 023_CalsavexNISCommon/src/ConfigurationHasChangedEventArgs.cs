/*
 * Event data telling listeners which kinds of configuration change happened, as flags set once at
 * construction.
 */
using System;



namespace Calsavex.NIS.Common
{
    public class ConfigurationHasChangedEventArgs : EventArgs
    {
        public ConfigurationHasChangedEventArgs(ConfigurationChangeTypeFlag changes)
        {
            ChangesType = changes;
        }

        public ConfigurationChangeTypeFlag ChangesType { get; private set; }
    }
}
