/*
 * Version 1.9.50 update that lets accounts of type User minimize. It loads the users file, sets
 * CanMinimize on those accounts only, and returns the result of saving. Other user types keep
 * their value, and a users file that does not load counts as success.
 */
using Calsavex.NIS.Common;
using System;

namespace Server.Core.ConfigurationUpdater
{
    public class MinimizeButtonUpdater : ConfigurationUpdaterBase
    {
        public MinimizeButtonUpdater(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 9, 50))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            var users = Load<Users>();
            if (users != null)
            {
                foreach (var user in users.LUsers)
                {
                    if(user.Type == UserType.User)
                    {
                        user.CanMinimize = true;
                    }
                }
                return users.Save(ConfigurationDirectory);
            }
            return true;
        }
    }
}
