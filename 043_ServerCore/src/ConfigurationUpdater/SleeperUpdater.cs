/*
 * Gives every user group loaded from GroupsWithUsers a white SleeperBackground when none is set,
 * then saves the groups back to the configuration directory.
 */
using Calsavex.NIS.Common;
using System;
using DorsaTor.Essential;

namespace Server.Core.ConfigurationUpdater
{
    public class SleeperUpdater : ConfigurationUpdaterBase
    {
        public SleeperUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 15, 105, 0))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            try
            {
                var usersSleepergroups = Load<GroupsWithUsers>();
                
                if (usersSleepergroups != null)
                {
                    foreach (var group in usersSleepergroups.LGroupsWithUsersList)
                    {
                        // Only null is replaced; an empty string or an existing colour stays as it
                        // is.
                        if (group.SleeperBackground == null)
                        {
                            group.SleeperBackground = "#FFFFFF";
                        }
                    }

                    var saved = usersSleepergroups.Save(ConfigurationDirectory);

                    if (!saved)
                    {
                        Log(" SleeperUpdater: Saving Sleeper settings Failed");
                    }
                    return saved;
                }
            }
            catch (Exception)
            {
                // Any exception during load, update or save is logged without its message and ends
                // the update with false.
                Log(" SleeperUpdater: update Sleeper FAILED"); return false;
            }
            // Also reached when GroupsWithUsers cannot be loaded; nothing is logged then.
            return false;
        }
    }
}
