/*
 * Gives every app object priority that lacks a voice setting the Voice.Always setting, with its
 * text looked up in the translation dictionary under the enum value's name. The priorities are
 * saved only when at least one entry changed. Returns the save result, and false when nothing was
 * loaded, nothing changed, or an exception was caught and logged.
 */
using Calsavex.NIS.Common;
using System;
using Utilities;

namespace Server.Core.ConfigurationUpdater
{
    public class AlarmVoicePriorityUpdater : ConfigurationUpdaterBase
    {
        #region Constructors

        public AlarmVoicePriorityUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new Version(1, 15, 80, 0))
        { }

        #endregion

        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            try
            {
                var priorities = Load<AppObjectsPriorities>();
                // modify stays false when priorities is null, so the save below is never reached
                // with a null object.
                bool modify = false;
                if (priorities != null)
                {
                    foreach (var item in priorities.LAppObjectsPriorities)
                    {
                        if (item.Voice == null)
                        {
                            item.Voice = new VoiceSetting { VoiceType = Voice.Always, VoiceValue = Translation.dictionary.Instance[Voice.Always.ToString()] };
                            modify = true;
                        }
                    }
                }

                if (modify)
                {
                    var result = priorities.Save();
                    if (!result)
                    {
                        Log("AlarmVoicePriorityUpdater saving priorities Failed");
                    }

                    return result;
                }
            }
            catch (Exception)
            {
                Log("AlarmVoicePriorityUpdater saving priorities Failed");
                return false;
            }

            return false;
        }
        #endregion
    }
}
