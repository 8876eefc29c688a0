/*
 * Builds the dialog for adding employees to a key's permission list. The constructor offers only
 * persons who do not yet have a key-employee permission with the same employee id. GetPermissions
 * turns each chosen person into a new key-employee permission, with its group name looked up in
 * the supplied groups. Any error while building the permissions is logged and then thrown again.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.Permissions.Saik.SaikPermissions;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Translation;
using Utilities;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikKeyPermissions
{
    internal class AddSaikEmployeeKeyPermissionViewModel : AddSaikPermisionViewModel
    {
        public AddSaikEmployeeKeyPermissionViewModel(INavigator navigator, List<SaikPerson> persons, ObservableCollection<SaikPermission> currentPermissions, List<SaikEmployeeGroup> groups)
            : base(navigator)
        {
            Groups = groups;
            WindowName = Texts.Employees;
            foreach (var item in persons)
            {
                // A person is skipped when the current permissions already hold a
                // SaikPermissionKeyEmployee with the same EmployeeId, so no duplicate is offered;
                // if employee 7 is already assigned, person 7 does not appear.
                if(currentPermissions.OfType<SaikPermissionKeyEmployee>().Where(x => x.EmployeeId == (item as SaikEmployeePerson).EmployeeId).Count() == 0)
                {
                    Items.Add(new AddSaikObjectPermission(item));
                }
            }
        }

        private List<SaikEmployeeGroup> Groups = new List<SaikEmployeeGroup>();
        public override List<SaikPermission> GetPermissions()
        {
            var permissions = new List<SaikPermission>();
            try
            {
                foreach (var item in ChoosedItems)
                {
                    // Membership stays an empty string when no group in Groups matches the
                    // person's GroupId; with several matches, the first one wins.
                    var groupName = "";
                    var saikGroup = Groups.Where(x => x.GroupId == (item as SaikEmployeePerson).GroupId).FirstOrDefault();
                    if (saikGroup != null)
                        groupName = saikGroup.Name;
                    // Each new record starts now and has an end date of default DateTime, with Id
                    // and Priority set to zero.
                    permissions.Add(new SaikPermissionKeyEmployee()
                    {
                        EmployeeId = (item as SaikEmployeePerson).EmployeeId,
                        EmployeeExtId = (item as SaikEmployeePerson).ExternalEmployeeId,
                        Name = (item as SaikPerson).FullName,
                        StartDate = DateTime.Now,
                        Membership = groupName,
                        EndDate = new DateTime(),
                        Id = 0,
                        Priority = 0,
                        TableId = 100
                    });
                }
            }
            catch(Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("add saik employee key permission ", ex);
                throw ex;
            }
            return permissions;
        }
    }
}
