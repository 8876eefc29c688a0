/*
 * Trims recording data to the playback window a user group is allowed and leaves other group types
 * untouched.
 */
namespace Quasaren.Common
{
    using System;
    using System.Collections.Generic;
    using Quasaren.Common.Base.Accounts;
    using Quasaren.Common.Base.Time;
    using Quasaren.Common.Enums;

    public class RecordingsLimiter
    {
        public static void TrimRecordingsByGroup(ref Day day, Group ownerGroup)
        {         
            if(ownerGroup.GroupType == GroupType.User)
            {
                int minutes = Permission.UserPermisions.PlaybackMinutesLimit(ownerGroup);

                // A negative limit skips trimming. Zero still trims, cutting everything before
                // now.
                if (minutes >= 0)
                {
                    DateTime time = DateTime.Now.AddMinutes(-minutes);
                    day.ClearBefor(time);
                }
            }         
        }

        public static List<Base.DateTimeAndCount> TrimRecordingsByGroup(List<Quasaren.Common.Base.DateTimeAndCount> dateTimeAndCounts, Group group)
        {
			if (group.GroupType == GroupType.User)
			{
				int minutes = Permission.UserPermisions.PlaybackMinutesLimit(group);

				if (minutes >= 0)
				{
					DateTime From = DateTime.Now.AddMinutes(-minutes);
					// This overload keeps one extra day. A 60 minute limit at 12:00 removes only
					// stamps before 11:00 of the previous day. A null list is returned as null.
					dateTimeAndCounts?.RemoveAll(date => date.Stamp < From.AddDays(-1));
				}
			}
			return dateTimeAndCounts;
        }
    }
}
