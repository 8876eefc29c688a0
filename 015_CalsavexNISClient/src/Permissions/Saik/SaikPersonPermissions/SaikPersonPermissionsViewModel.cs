/*
 * Wraps one person for the permissions view. It builds two SaikPermissionViewModel lists, one for
 * the person's assigned keys and one for their assigned timezones, each over a copy of the
 * person's list. The group and timezone lists are stored exactly as given, even when null. The
 * child view models replace null with empty lists and write their changes back to the same
 * SaikPerson.
 */
using System.Collections.Generic;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions
{
    internal class SaikPersonPermissionsViewModel : SaikBaseViewModel
    {
        public SaikPersonPermissionsViewModel(SaikPerson sp, INavigator n, long id, string name, List<SaikTimeZone> timezonesFromServer, List<SaikPerson> persons, List<SaikEmployeeGroup> grList) :
            base(n, id, name)
        {
            SaikPerson = sp;
            oldGroupsFromServer = grList;
            oldTimezonesFromServer = timezonesFromServer;
            // With no person given, AssignedKeys and AssignedTimezones stay null.
            if (SaikPerson != null)
            {
                AssignedKeys = new SaikPermissionViewModel(sp, new System.Collections.ObjectModel.ObservableCollection<SaikPermission>(SaikPerson.AssignedKeys), n, id, name, typeof(SaikPermissionKey), persons, oldGroupsFromServer, oldTimezonesFromServer);
                AssignedTimezones = new SaikPermissionViewModel(sp, new System.Collections.ObjectModel.ObservableCollection<SaikPermission>(SaikPerson.AssignedTimezones), n, id, name, typeof(SaikPermissionTimezone), persons, oldGroupsFromServer, oldTimezonesFromServer);
            }
        }

        private bool _caltetoOffline;
        private bool _hasError;

        public SaikPerson SaikPerson { get; private set; }

        public SaikPermissionViewModel AssignedKeys { get; set; }
        public SaikPermissionViewModel AssignedTimezones { get; set; }
    }
}
