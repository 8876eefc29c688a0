/*
 * Edits one Saik key's permission list, which holds either timezone permissions or employee
 * permissions depending on the Type passed in. The constructor fills in each entry's display name
 * (and the employee's group or the timezone's type) from the server lists, and then subscribes to
 * changes of Items. Add, Edit and Remove change only Items. OnCollectionChanged then copies the
 * whole list back into the matching list of KeyItem, so the key that will be saved matches what is
 * shown.
 */
using Seldelor.Utilities.Bindable;
namespace Calsavex.NIS.Client.Permissions.Saik.SaikKeyPermissions
{
    using Calsavex.NIS.Client.Helpers;
    using Calsavex.NIS.Common;
    using Calsavex.NIS.Common.ClientSide;
    using Calsavex.NIS.Common.Saik;
    using Calsavex.NIS.Client.Permissions.Saik.SaikPermissions;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Collections.Specialized;
    using Utilities;
    using Translation;

    //used for managing the list of permissions
    //sometimes the list is for timezones sometimes for employees
    internal class SaikKeyPermissionViewModel : SaikBaseViewModel
    {
        /// <summary>
        /// keep reference to items type (Timezones or Employees)
        /// </summary>
        Type _itemsType;
        /// <summary>
        /// The same collection the caller passed in is edited in place, so the caller sees every
        /// add, edit and removal.
        /// </summary>
        ObservableCollection<SaikPermission> items = new ObservableCollection<SaikPermission>();
        List<SaikPerson> Persons = new List<SaikPerson>();
        /// <summary>
        /// key whose permissions are managed
        /// </summary>
        /// <param name="p"></param>
        public SaikKeyPermissionViewModel(SaikKeyItemTransfer p, ObservableCollection<SaikPermission> pList, INavigator n, long serverId, string severname, Type type, List<SaikTimeZone> timezonesFromServer, List<SaikPerson> persons, List<SaikEmployeeGroup> grList) : base(n, serverId, severname)
        {
            // These server lists fill in display details. The timezone list is also the source of
            // choices when a timezone is added.
            this.oldTimezonesFromServer = timezonesFromServer;
            this.oldGroupsFromServer = grList;
            this.Persons = persons;
            this._itemsType = type;
            // The list is filled in only when type is one of these two permission classes. For any
            // other type the entries stay as received.
            if (this._itemsType == typeof(SaikPermissionKeyEmployee))
            {
                this.UpdateMemberShipinEmploye(pList);
            }
            else if (this._itemsType == typeof(SaikPermissionTimezone))
            {
                this.UpdateTimezone(pList);
            }

            // The handler is attached after Items is set and before KeyItem is set. The key's
            // lists are rewritten only when the collection changes later, so an untouched list
            // leaves KeyItem as it was received.
            this.Items = pList;
            this.Items.CollectionChanged += this.OnCollectionChanged;
            KeyItem = p;
            AddCommand = new RelayCommand(Add, CanAdd);
            this.EditCommand = new RelayCommand(this.Edit, this.CanEdit);
            this.RemoveCommand = new RelayCommand(this.Remove, this.CanRemove);
        }

        // fill permission details for an employee from the loaded persons and groups
        private void UpdateMemberShipinEmploye(ObservableCollection<SaikPermission> pList)
        {
            foreach (SaikPermission sv in pList)
            {
                if (sv is SaikPermissionKeyEmployee ske)
                {
                    // Each person is cast to SaikEmployeePerson to match on EmployeeId. An
                    // employee with no matching person keeps its current Name and Membership.
                    SaikPerson pers = this.Persons.Where(x => ((SaikEmployeePerson)x).EmployeeId == ske.EmployeeId).FirstOrDefault();
                    if (pers != null)
                    {
                        ske.Name = pers.FullName;
                        // The person's GroupId selects the group. If no group matches, Membership
                        // is left as it was.
                        SaikEmployeeGroup gr = this.oldGroupsFromServer.Where(x => x.GroupId == ((SaikEmployeePerson)pers).GroupId).FirstOrDefault();
                        if (gr != null)
                        {
                            ske.Membership = gr.Name;
                        }
                    }
                }
            }
        }
        // fill permission details for a timezone from the loaded timezones
        private void UpdateTimezone(ObservableCollection<SaikPermission> pList)
        {
            foreach (SaikPermission sv in pList)
            {
                if (sv is SaikPermissionTimezone ske)
                {
                    // Matched by TimezoneId. An entry with no loaded timezone keeps its current
                    // Name and TimezoneType.
                    SaikTimeZone timezone = this.oldTimezonesFromServer.Where(x => x.TimezoneId == ske.TimezoneId).FirstOrDefault();
                    if (timezone != null)
                    {
                        ske.Name = timezone.Name;
                        ske.TimezoneType = timezone.TimezoneType;
                    }
                }
            }
        }

        public RelayCommand AddCommand { get; set; }

        public RelayCommand EditCommand { get; set; }

        public RelayCommand RemoveCommand { get; set; }

        private bool vis = true;
        public ObservableCollection<SaikPermission> Items
        {
            get { return this.items; }
            set
            {
                this.SetProperty(ref this.items, value, "Items");
            }
        }

        //selected item from UI
        SaikPermission selected;
        public SaikPermission SelectedElement
        {
            get
            {
                return this.selected;
            }

            set
            {
                if (this.SetProperty(ref this.selected, value, "SelectedElement"))
                {
                    // Remove and Edit are enabled only while an element is selected, so both are
                    // re-evaluated when the selection changes.
                    this.RemoveCommand.RaiseCanExecuteChanged();
                    this.EditCommand.RaiseCanExecuteChanged();
                }
            }
        }



        //current saik key
        public SaikKeyItemTransfer KeyItem { get; set; }

        //used to set Window title on WindowFlyoutsViewModel when navigating in user details page
        public string Name
        {
            get
            {
                // Reads KeyItem directly, so it needs KeyItem, which the constructor sets.
                return this.KeyItem.Name;
            }
        }
        /// <summary>
        /// whenever we add or remove an item from the list 
        /// we must update the current key object that is about to be saved on server
        /// (if the user saves changes must be saved only after the model is updated)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The whole list is copied again on every change, so adding three items in a row
            // rewrites the key's list three times.
            if (sender != null)
            {
                if (this._itemsType == typeof(SaikPermissionTimezone))
                {
                    this.KeyItem.AssignedTimezones = this.Items.Cast<SaikPermissionTimezone>().ToList();
                }

                if (this._itemsType == typeof(SaikPermissionKeyEmployee))
                {
                    this.KeyItem.AssignedEmployess = this.Items.Cast<SaikPermissionKeyEmployee>().ToList();
                }
            }
        }
        //remove implementation
        private void Remove(object obj)
        {
            if (this.SelectedElement != null)
            {
                // Removing raises CollectionChanged, which updates KeyItem right away.
                this.Items.Remove(this.SelectedElement);
            }
        }

        private bool CanRemove(object obj)
        {
            return this.SelectedElement != null;
        }

        //edit implementation
        private bool CanEdit(object obj)
        {
            return this.SelectedElement != null;
        }

        private void Edit(object obj)
        {
            try
            {


                // The index is taken before the editor opens, because the edited result replaces
                // the entry at that position.
                int i = this.Items.IndexOf(this.SelectedElement);
                EditSaikPermissionViewModel model = new EditSaikPermissionViewModel(this.Navigator, Cloner.CloneBinary<SaikPermission>(this.SelectedElement), this.ServerId, this.ServerName);
                this.Navigator.GoTo(model);
                // The editor works on a Cloner.CloneBinary result. The collection changes only
                // when the dialog reports success, and then the indexer assignment raises a
                // CollectionChanged replace.
                if (this.Navigator.Result)
                {
                    this.Items[i] = model.Permission;
                }
            }
            catch (Exception Ex)
            {
                this.ShowError(dictionary.Instance["Unknown error"]);
                LogsTools.AddErrorToFileWithInnerExceptions("Edit saik permission view model error ", Ex);
            }
        }

        //add implementation
        private bool CanAdd(object obj)
        {
            return true;
        }

        private void Add(object obj)
        {
            try
            {
                // Personnel is requested from the server on every Add, whichever list type is
                // being edited.
                SaikPersonnelInfo Info = MessagesSender.Instance.GetSaikPersonel(this.ServerId);
                AddSaikPermisionViewModel model = null;
                // An employee list needs a non-null server reply, and a timezone list needs loaded
                // timezones. Otherwise model stays null and Add does nothing.
                if (this._itemsType == typeof(SaikPermissionKeyEmployee))
                {
                    if (Info != null)
                    {
                        model = new AddSaikEmployeeKeyPermissionViewModel(this.Navigator, Info.Persons, this.Items, Info.Groups);
                    }
                }
                else if (this._itemsType == typeof(SaikPermissionTimezone) && this.oldTimezonesFromServer != null)
                {
                    model = new Client.Permissions.Saik.SaikPersonPermissions.AddSaikEmployeeTimezoneViewModel(this.Navigator, this.oldTimezonesFromServer, this.Items, true);
                }

                if (model != null)
                {
                    this.Navigator.GoTo(model);
                    if (this.Navigator.Result)
                    {
                        // Each chosen permission is added one at a time, and each addition raises
                        // its own CollectionChanged.
                        foreach (SaikPermission p in model.GetPermissions())
                        {
                            this.Items.Add(p);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                this.ShowError(dictionary.Instance["Unknown error"]);
                LogsTools.AddErrorToFileWithInnerExceptions("Add permission view model error ", Ex);
            }
        }
    }
}
