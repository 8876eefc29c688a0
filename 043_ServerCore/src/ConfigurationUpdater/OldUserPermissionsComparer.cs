/*
 * Decides whether two old-format users share the same permissions, so that they can be merged into
 * one group. Equals runs a fixed list of checks and stops at the first that fails; two null users
 * count as equal. GetHashCode mixes only values that Equals requires to match, so matching users
 * hash alike.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server.Core.ConfigurationUpdater
{
    internal class OldUserPermissionsComparer : IEqualityComparer<User>
    {
        private List<Func<User, User, bool>> comparers;

        internal OldUserPermissionsComparer()
        {
            // CompareTypes must stay first, because the later checks branch on x.Type alone and
            // rely on y having the same type.
            comparers = new List<Func<User, User, bool>>();
            comparers.Add(CompareTypes);
            comparers.Add(ComparePanels);
            comparers.Add(CompareBooleans);
            comparers.Add(ComparePasswordDuration);
            comparers.Add(CompareDevices);
            comparers.Add(CompareAlarmExcludedDevices);
            comparers.Add(CompareCardTypes);
        }
        public bool Equals(User x, User y)
        {
            if (x == null && y == null)
                return true;
            if (x == null || y == null)
                return false;

            foreach (Func<User, User, bool> comparer in comparers)
                if (!comparer(x, y))
                    return false;

            return true;
        }

        /// <summary>
        /// Any field added here must also be required equal by Equals; otherwise matching users
        /// could land in different groups.
        /// </summary>
        public int GetHashCode(User obj)
        {
            return obj.Type.GetHashCode() ^
                obj.quickAccessToPanels.GetHashCode() ^
                obj.FilesOnServerAccess.GetHashCode() ^
                obj.HasToCommentAlarm.GetHashCode() ^
                obj.ShowTechnicalAlarms.GetHashCode() ^
                obj.CanMinimize.GetHashCode() ^
                obj.PasswordDuration.GetHashCode() ^
                obj.RememberPasswords.GetHashCode() ^
                obj.AlarmExcludedDevicesIds.Count.GetHashCode();
        }

        private bool CompareTypes(User x, User y)
        {
            return x.Type == y.Type;
        }

        private bool ComparePanels(User x, User y)
        {
            // Admin users match regardless of their panels.
            if (x.Type == UserType.Admin)
                return true;
            // Ids are sorted first, so panel order does not matter, but a repeated id still does:
            // ids 3,1 match 1,3 but not 1,1,3.
            return UserPanelsIDs(x).SequenceEqual(UserPanelsIDs(y));
        }

        private bool CompareBooleans(User x, User y)
        {
            bool result = x.quickAccessToPanels == y.quickAccessToPanels &&
                    x.FilesOnServerAccess == y.FilesOnServerAccess &&
                    x.HasToCommentAlarm == y.HasToCommentAlarm &&
                    x.ShowTechnicalAlarms == y.ShowTechnicalAlarms &&
                    x.CanMinimize == y.CanMinimize;

            // canCloseApp and ShowEventsMenu count only for users of type User.
            if (x.Type == Calsavex.NIS.Common.UserType.User)
                return result && x.canCloseApp == y.canCloseApp && x.ShowEventsMenu == y.ShowEventsMenu;
            return result;
        }

        private List<long> UserPanelsIDs(User user)
        {
            return user.MyPanelIds.Select(x => x.Id).OrderBy(x => x).ToList();
        }

        private bool ComparePasswordDuration(User x, User y)
        {
            // The remember duration is compared only when remembering is on, so two users with it
            // off match even if their stored durations differ.
            return x.PasswordDuration == y.PasswordDuration &&
            x.RememberPasswords == y.RememberPasswords &&
            (!x.RememberPasswords || x.RememberPasswordDuration == y.RememberPasswordDuration);
        }

        private bool CompareDevices(User x, User y)
        {
            if (x.Type != Calsavex.NIS.Common.UserType.Manager)
                return true;
            // Device ids count only for managers and are compared in stored order, unlike panel
            // ids.
            return x.DevicesIds.SequenceEqual(y.DevicesIds);
        }

        private bool CompareAlarmExcludedDevices(User x, User y)
        {
            return x.AlarmExcludedDevicesIds.SequenceEqual(y.AlarmExcludedDevicesIds);
        }

        private bool CompareCardTypes(User x, User y)
        {
            if (x.Type != Calsavex.NIS.Common.UserType.Manager)
                return true;
            return x.CardTypes.SequenceEqual(y.CardTypes);
        }
    }
}
