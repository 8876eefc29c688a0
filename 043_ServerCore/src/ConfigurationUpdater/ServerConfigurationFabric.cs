/*
 * Factory that hands out a ConfigurationUpdater for the given configuration and log directories.
 */
using Calsavex.NIS.Common;
namespace Server.Core.ConfigurationUpdater
{
    public class ServerConfigurationFabric : IConfigurationUpdaterFabric
    {
        public IUpdater getUpdater(string configurationDirectory, string logDirectory)
        {
            return new ConfigurationUpdater(configurationDirectory, logDirectory);
        }
    }
}
