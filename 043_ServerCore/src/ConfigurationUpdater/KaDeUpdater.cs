/*
 * Version 1.9.14 update that rewrites the KaDe event and alarm files in the configuration
 * directory. Each file is loaded as its full type and saved back to the same path through its base
 * type. Names ending in .old, and names that start with neither prefix, are skipped, and the
 * update always reports success.
 */
using Calsavex.NIS.Common;
using System;
using System.IO;

namespace Server.Core.ConfigurationUpdater
{
    public class KaDeUpdater : ConfigurationUpdaterBase
    {
        public KaDeUpdater(string configuratonDirectory, string logDirectory)
            : base(configuratonDirectory, logDirectory, new Version(1, 9, 14))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            var fileNames = Directory.GetFiles(ConfigurationDirectory, "KaDe*");
            if (fileNames != null && fileNames.Length > 0)
            {
                for (int i = 0; i < fileNames.Length; i++)
                {
                    var name = Path.GetFileName(fileNames[i]);
                    // Backup copies keep their .old suffix and are never rewritten.
                    if (!name.EndsWith(".old"))
                    {
                        // KaDeIdx is not a prefix of KaDeAlarmIdx, so a file can match at most one
                        // of the two tests, and their order does not matter.
                        if (name.StartsWith("KaDeIdx"))
                        {
                            UpdateKaDeEvent(name);
                        }
                        else if (name.StartsWith("KaDeAlarmIdx"))
                        {
                            UpdateKaDeAlarm(name);
                        }
                    }
                }
            }
            return true;
        }

        private void UpdateKaDeEvent(string fileName)
        {
            var kadeEvent = Load<KaDeEvent>(fileName);
            if (kadeEvent != null)
            {
                // A file that fails to load gives null and is left as it is. The cast makes the
                // save go through KaDeEventBase rather than the loaded KaDeEvent.
                var oldKadeEvent = (KaDeEventBase)kadeEvent;
                Loader.Save(ConfigurationDirectory + fileName, oldKadeEvent, null, true);
            }
        }

        private void UpdateKaDeAlarm(string fileName)
        {
            var kadeAlarm = Load<KaDeAlarm>(fileName);
            if (kadeAlarm != null)
            {
                // Same pattern as for events: the loaded alarm is saved through KaDeAlarmBase to
                // the path it came from.
                var oldKadeAlarm = (KaDeAlarmBase)kadeAlarm;
                Loader.Save(ConfigurationDirectory + fileName, oldKadeAlarm, null, true);
            }
        }
    }
}
