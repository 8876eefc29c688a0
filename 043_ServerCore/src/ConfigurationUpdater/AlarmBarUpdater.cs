/*
 * Turns on alarm bar sorting for every group in GroupsWithUsers. Each user with no sort settings
 * gets a list holding one default AlarmBarSortSettings, and the groups are then saved to
 * ConfigurationDirectory. Returns the save result, or false when the groups cannot be loaded;
 * exceptions are not caught in this method.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Server.Core.ConfigurationUpdater
{
    public class AlarmBarUpdater : ConfigurationUpdaterBase
    {
        #region Constructors

        public AlarmBarUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory,logDirectory, new Version(1, 15, 36, 1))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(Version version)
        {
            var groupsWithUsers = Load<GroupsWithUsers>();

            if (groupsWithUsers != null)
            {
                foreach (var item in groupsWithUsers.LGroupsWithUsersList)
                {
                    item.EnableSortAlarmBar = true;
                    foreach (var user in item.Users)
                    {
                        // Only a null list is replaced; a user whose list exists, even an empty
                        // one, keeps it unchanged.
                        if (user.AlarmBarSortSettings == null)
                        {
                            user.AlarmBarSortSettings = new List<AlarmBarSortSettings>();
                            user.AlarmBarSortSettings.Add(new AlarmBarSortSettings());
                        }
                    }
                }
                var result = groupsWithUsers.Save(ConfigurationDirectory);
                if (!result)
                {
                    Log(" AlarmBarUpdater: Saving AlarmBar settings FAILED");
                }

                return result;
            }

            return false;
        }
        #endregion
    }
}
