/*
 * Entry point that runs the updater when the stored configuration version is older than the
 * updater's release.
 */
using System;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    public class ServerConfigurationUpdater : IConfigurationUpdater
    {
        public void UpdateConfiguration(string versionName)
        {
            // A null version name does nothing, and a malformed one makes the Version constructor
            // throw.
            if (versionName != null)
            {
                Version configurationVersion = new Version(versionName);
                // Both directories sit under the application base directory and end with a
                // backslash, as Load and Log require.
                ConfigurationUpdater updater = new ConfigurationUpdater(AppDomain.CurrentDomain.BaseDirectory + "Config\\", AppDomain.CurrentDomain.BaseDirectory + "Log\\");
                if (updater.RequiresUpdate(configurationVersion))
                {
                    updater.PerformUpdate(configurationVersion);
                }
            }
        }
    }
}
