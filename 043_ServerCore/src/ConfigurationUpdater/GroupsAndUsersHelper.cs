/*
 * Groups old-format users whose permissions match and turns each group into a GroupWithUsers
 * holding converted users. The constructor first stores device ids and alarm-excluded device ids
 * on every user and only then groups them. That order matters because OldUserPermissionsComparer
 * compares those ids. GetGroupsAndUsers then appends one entry per set of matching users and names
 * the entries by user type.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using DorsaTor.Essential;

namespace Server.Core.ConfigurationUpdater
{
    internal class GroupsAndUsersHelper
    {
        private List<List<Calsavex.NIS.Common.User>> grouppedUsers;
        internal GroupsAndUsersHelper(Users oldUsers, List<AlarmBarFilter> alarmBarFilters, List<AppObject> appObjects)
        {
            // A missing users object yields no groups rather than a failure.
            List<Calsavex.NIS.Common.User> users = oldUsers != null ? oldUsers.LUsers : new List<Calsavex.NIS.Common.User>();
            SetDevicesIdsPerUser(users, appObjects);
            SetAlarmExcludedDevicesIds(users, alarmBarFilters);
            grouppedUsers = GroupUsers(users);
        }

        internal void GetGroupsAndUsers(List<GroupWithUsers> permissionsGroups)
        {
            for (int i = 0; i < grouppedUsers.Count; i++)
            {
                // The group's settings come from its first user; the comparer ensures that every
                // user in a group matches it on the compared permissions.
                GroupWithUsers gWithUsers = new GroupWithUsers(grouppedUsers[i].First());
                List<DorsaTor.Essential.User> users = new List<DorsaTor.Essential.User>();
                foreach (Calsavex.NIS.Common.User user in grouppedUsers[i])
                {
                    DorsaTor.Essential.User u = new DorsaTor.Essential.User(user);
                    users.Add(u);
                }
                gWithUsers.Users = users;
                permissionsGroups.Add(gWithUsers);
            }

            // Numbering restarts for each user type and covers every entry in the list, including
            // any that were there before the call. For example, two manager groups get the
            // Managers label followed by 1 and 2.
            foreach (IGrouping<Calsavex.NIS.Common.UserType, GroupWithUsers> userTypeGroup in permissionsGroups.GroupBy(x => x.Type))
            {
                string label = ObtainGroupTypeName(userTypeGroup.Key);
                int idx = 1;
                foreach (GroupWithUsers user in userTypeGroup)
                {
                    user.Name = $"{label} {idx}";
                    idx++;
                }
            }
        }

        private List<List<Calsavex.NIS.Common.User>> GroupUsers(List<Calsavex.NIS.Common.User> users)
        {
            OldUserPermissionsComparer comparer = new OldUserPermissionsComparer();
            // GroupBy keeps groups in the order in which their first member appears in the list.
            return users.GroupBy(x => x, comparer).Select(group => new List<Calsavex.NIS.Common.User>(group)).ToList();
        }

        private void SetDevicesIdsPerUser(List<Calsavex.NIS.Common.User> users, List<AppObject> appObjects)
        {
            List<CommonSystem> deviceElements = appObjects.OfType<CommonSystem>().Where(x => x is Calsavex.NIS.Common.IPermission).ToList();
            foreach (Calsavex.NIS.Common.User user in users)
                user.SetDevices(deviceElements);
        }

        private void SetAlarmExcludedDevicesIds(List<Calsavex.NIS.Common.User> users, List<AlarmBarFilter> alarmBarFilters)
        {
            foreach (Calsavex.NIS.Common.User user in users)
                user.SetAlarmExcludedDevices(alarmBarFilters);
        }

        private string ObtainGroupTypeName(Calsavex.NIS.Common.UserType type)
        {
            if (type == Calsavex.NIS.Common.UserType.Manager)
                return Translation.dictionary.Instance["Managers"];
            else if (type == Calsavex.NIS.Common.UserType.User)
                return Translation.dictionary.Instance["Users"];
            // Any type other than Manager or User gets the Admins label.
            return Translation.dictionary.Instance["Admins"];
        }
    }
}
