/*
 * Version 1.9.7 configuration update that makes sure LogId.xml exists. When it is missing,
 * GlobalId.xml is copied to that name with overwriting allowed. If both files are absent, the
 * update logs the problem and reports failure. An existing LogId.xml is left untouched and counts
 * as success.
 */
using Calsavex.NIS.Common;
using System;
using System.IO;

namespace Server.Core.ConfigurationUpdater
{
    internal class IdUpdater : ConfigurationUpdaterBase
    {
        public IdUpdater(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 9, 7))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            // ConfigurationDirectory is joined by plain string concatenation, so it must already
            // end with a path separator for the file to land inside it.
            var file = ConfigurationDirectory + "LogId.xml";
            if (!File.Exists(file))
            {
                if (File.Exists(ConfigurationDirectory + "GlobalId.xml"))
                {
                    File.Copy(ConfigurationDirectory + "GlobalId.xml", ConfigurationDirectory + "LogId.xml", true);
                }
                else
                {
                    Log("Missing GlobalId.xml file");
                    return false;
                }
            }
            return true;
        }
    }
}
