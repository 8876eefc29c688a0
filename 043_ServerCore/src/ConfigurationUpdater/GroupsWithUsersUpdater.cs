/*
 * Builds the permission groups file from the stored users, alarm bar filters, app objects, clients
 * and panels. Users are grouped by matching permissions, and every group gets the client-wide
 * manual alarm filter flag. Panel element settings are then added as restrictions and the result
 * is saved; the method returns the save result.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using DorsaTor.Essential;

namespace Server.Core.ConfigurationUpdater
{
    public class GroupsWithUsersUpdater : ConfigurationUpdaterBase
    {
        public GroupsWithUsersUpdater(string configuratonDirectory, string logDirectory) : base(configuratonDirectory, logDirectory, new System.Version(1, 10, 0, 20))
        { }

        public override bool PerformUpdate(System.Version version)
        {
            List<GroupWithUsers> permissionsGroups = new List<GroupWithUsers>();

            AlarmBarFilters alarmBarFilters = Load<AlarmBarFilters>();
            List<AlarmBarFilter> alarmBarFiltersList = alarmBarFilters != null ? alarmBarFilters.LAlarmBarFilters : new List<AlarmBarFilter>();

            GroupsAndUsersHelper usersHelper = new GroupsAndUsersHelper(Load<Calsavex.NIS.Common.Users>(), alarmBarFiltersList, Load<AppObjects>().Items);
            usersHelper.GetGroupsAndUsers(permissionsGroups);

            Clients clients = Load<Clients>();
            // Without a clients object the flag defaults to false.
            bool manualAlarmFiltersActualization = clients != null ? clients.AlarmBarFilterSpecialMode : false;
            permissionsGroups.ForEach(x => x.ManualAlarmFiltersActualization = manualAlarmFiltersActualization);

            // This runs after the groups are built and flagged, because restrictions are added to
            // those same group objects.
            RestrictionsHelper restrictionsHelper = new RestrictionsHelper(permissionsGroups, Load<Panels>());
            restrictionsHelper.AddRestrictions();

            GroupsWithUsers groupsWithUsers = new GroupsWithUsers();
            groupsWithUsers.Items = permissionsGroups;

            return groupsWithUsers.Save(ConfigurationDirectory);
        }
    }
}
