using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

namespace DorsaTor.Essential
{
    /// <summary>
    /// The operator groups with their users: the store behind logging in and the users
    /// repository, kept like the other configurations (XML file or database).
    /// </summary>
    [Serializable]
    public class GroupsWithUsers : ItemsConfigurationFromDataBase<GroupsWithUsers, GroupWithUsers, GroupWithUsersXml>
    {
        public List<GroupWithUsers> LGroupsWithUsersList { get; set; }

        [XmlIgnore]
        public override List<GroupWithUsers> Items
        {
            get { return LGroupsWithUsersList; }
            set { LGroupsWithUsersList = value; }
        }

        public IEnumerable<User> ObtainAllUsers()
        {
            return LGroupsWithUsersList.Where(x => x.Users != null).SelectMany(x => x.Users);
        }

        /// <summary>
        /// The user with this login and encoded password, with the group that holds it; null
        /// when there is none.
        /// </summary>
        public UserWithHisGroup FindUser(string login, string encodedPassword)
        {
            foreach (var group in LGroupsWithUsersList.Where(x => x.Users != null))
            {
                var user = group.Users.FirstOrDefault(x => x.Login == login && x.EncodedPass == encodedPassword);
                if (user != null)
                {
                    return new UserWithHisGroup(user, group);
                }
            }
            return null;
        }

        /// <summary>
        /// Devices that did not exist before are put on the alarm exclusion list of every group but
        /// the administrators', so their alarms reach other operators only once a group is given
        /// them.
        /// </summary>
        public void ExcludeNewDevicesForGroups(IEnumerable<AppObject> newDevices)
        {
            var ids = newDevices.Select(x => x.Id).ToList();
            if (ids.Count == 0)
            {
                return;
            }
            foreach (var group in LGroupsWithUsersList.Where(x => x.Type != UserType.Admin))
            {
                if (group.AlarmExcludedDevicesIds == null)
                {
                    group.AlarmExcludedDevicesIds = new List<long>();
                }
                group.AlarmExcludedDevicesIds.AddRange(ids.Where(id => !group.AlarmExcludedDevicesIds.Contains(id)));
            }
            Save();
        }
    }

    /// <summary>
    /// A logged-in user and the group that gives him his rights.
    /// </summary>
    [Serializable]
    public class UserWithHisGroup
    {
        public UserWithHisGroup(User user, GroupWithUsers group)
        {
            User = user;
            Group = group;
        }

        public User User { get; private set; }

        public GroupWithUsers Group { get; private set; }
    }
}
