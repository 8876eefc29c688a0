/*
 * Holds one key's editing state for the key dialog: the transferred key item and two
 * SaikKeyPermissionViewModel lists, one for its assigned timezones and one for its assigned
 * employees. Null group or timezone lists are replaced with empty lists before they are passed
 * down, so the child view models always receive non-null lists.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikKeyPermissions
{
    // need this model and saikkey subviews for create saikkey dialog
    //inside key model need subviews with timezones list(assigned) and employees list (assigned)
    internal class SaikKeyItemViewModel : SaikBaseViewModel
    {
        public SaikKeyItemViewModel(SaikKeyItemTransfer sp, INavigator n, long id, string name, List<SaikTimeZone> timezonesFromServer, List<SaikPerson> persons, List<SaikEmployeeGroup> grList) : base(n, id, name)
        {
            SaikKeyItem = sp;
            if (grList == null)
            {
                oldGroupsFromServer = new List<SaikEmployeeGroup>();
            }
            else
            {
                oldGroupsFromServer = grList;
            }
            if (timezonesFromServer == null)
            {
                oldTimezonesFromServer = new List<SaikTimeZone>();
            }
            else
            {
                oldTimezonesFromServer = timezonesFromServer;
            }
            // Without a key item, both child lists stay null, and Name needs a non-null
            // SaikKeyItem because it reads it directly.
            if (SaikKeyItem != null)
            {
                // The new ObservableCollection is filled with a copy of the key's list, so adding
                // or removing entries here does not change the list inside SaikKeyItem.
                AssignedTimezones = new SaikKeyPermissionViewModel(sp, new ObservableCollection<SaikPermission>(SaikKeyItem.AssignedTimezones), n, id, name, typeof(SaikPermissionTimezone), oldTimezonesFromServer, persons, oldGroupsFromServer);
                AssignedEmployees = new SaikKeyPermissionViewModel(sp, new ObservableCollection<SaikPermission>(SaikKeyItem.AssignedEmployess), n, id, name, typeof(SaikPermissionKeyEmployee), oldTimezonesFromServer, persons, oldGroupsFromServer);  
            }
        }
        public SaikKeyItemTransfer SaikKeyItem { get; private set; }
        public string Name
        {
            get { return SaikKeyItem.Name; }
        }
        public SaikKeyPermissionViewModel AssignedTimezones { get; set; }
        public SaikKeyPermissionViewModel AssignedEmployees { get; set; }
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
    }
}
