/*
 * Manages one list of a person's permissions, either keys or timezones depending on the Type
 * passed in, with add, edit and remove commands. On construction, key entries are filled in with
 * their PIN and parent name from the client's current app objects, and timezone entries with their
 * name and type from the server's timezone list. Every change to Items is written back to the
 * person's AssignedKeys or AssignedTimezones. Add opens a selection dialog for the list's type,
 * Edit opens an editor on a clone, and errors in either are logged and shown as a generic message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.Permissions.Saik.SaikKeyPermissions;
using Calsavex.NIS.Client.Permissions.Saik.SaikPermissions;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Saik;
using Translation;
using Utilities;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions
{
    internal class SaikPermissionViewModel : SaikBaseViewModel
    {
        private ObservableCollection<SaikPermission> items = new ObservableCollection<SaikPermission>();
        private List<SaikPerson> Persons = new List<SaikPerson>();
        private SaikPermission selected;
        private bool vis = true;
        /// <summary>
        /// Any type other than SaikPermissionKey or SaikPermissionTimezone leaves the list without
        /// fill-in, without write-back and without an Add dialog.
        /// </summary>
        private Type _itemsType;
        public SaikPermissionViewModel(SaikPerson p, ObservableCollection<SaikPermission> pList, INavigator n, long serverId, string severname, Type type, List<SaikPerson> persons, List<SaikEmployeeGroup> grLis, List<SaikTimeZone> tzList)
            : base(n, serverId, severname)
        {
            if (grLis == null)
            {
                oldGroupsFromServer = new List<SaikEmployeeGroup>();
            }
            else
            {
                oldGroupsFromServer = grLis;
            }
            if(tzList == null)
            {
                oldTimezonesFromServer = new List<SaikTimeZone>();
            }
            else
            {
                oldTimezonesFromServer = tzList;
            }
            Persons = persons;
            _itemsType = type;
            // The entries are filled in before the list is exposed through Items.
            if(_itemsType == typeof(SaikPermissionKey))
            {
                UpdateMemberShipinKey(pList);
            }
            else if(_itemsType == typeof(SaikPermissionTimezone))
            {
                UpdateTimezone(pList);
            }
            Items = pList;

            // The handler is attached only to this collection; a collection set later through
            // Items is not watched for write-back.
            Items.CollectionChanged += OnCollectionChanged;

            Person = p;
            AddCommand =
                new RelayCommand(Add, CanAdd);
            EditCommand =
                new RelayCommand(Edit, CanEdit);
            RemoveCommand =
                new RelayCommand(Remove, CanRemove);
        }
        private void UpdateMemberShipinKey(ObservableCollection<SaikPermission> pList)
        {
            // Key candidates are every current app object that implements ISaikDeviceChild.
            var keys = ClientSide.Instance.CurrentAppObjects.OfType<ISaikDeviceChild>().ToList();
            foreach(var item in pList)
            {
                var item1 = item as SaikPermissionKey;
                if(item1 != null)
                {
                    //find key
                    if(keys != null)
                    {
                        // The first key with a matching KeyId wins; entries with no match keep
                        // their existing Code and Membership.
                        var key = keys.Where(x => x.KeyId == item1.KeyId).FirstOrDefault();
                        if (key != null)
                        {
                            item.Code = key.Pin;
                            // Membership becomes the name of the app object whose Id equals the
                            // key's ParentId; if no such object exists, it stays unchanged.
                            var parent = ClientSide.Instance.CurrentAppObjects.Where(x => x.Id == key.ParentId).FirstOrDefault();
                            if (parent != null)
                                item.Membership = parent.Name;
                        }
                    }
                }
            }
        }
        private void UpdateTimezone(ObservableCollection<SaikPermission> pList)
        {
            foreach (var item in pList)
            {
                var timezoneItem = item as SaikPermissionTimezone;
                if (timezoneItem != null)
                {
                    // If no server timezone has a matching TimezoneId, the entry keeps its current
                    // Name and TimezoneType.
                    var tz = oldTimezonesFromServer.Where(x => x.TimezoneId == timezoneItem.TimezoneId).FirstOrDefault();
                    if(tz != null)
                    {
                        timezoneItem.Name = tz.Name;
                        timezoneItem.TimezoneType = tz.TimezoneType;
                    }
                }
            }
        }
        public RelayCommand AddCommand { get; set; }

        public RelayCommand EditCommand { get; set; }

        public RelayCommand RemoveCommand { get; set; }

        public ObservableCollection<SaikPermission> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }
        public SaikPermission SelectedElement
        {
            get => selected;
            set
            {
                // Edit and Remove depend on having a selection, so their enabled state is
                // refreshed only when the selection actually changes.
                if (SetProperty(ref selected, value))
                {
                    ((RelayCommand<object>)RemoveCommand).RaiseCanExecuteChanged();
                    ((RelayCommand<object>)EditCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public SaikPerson Person { get; set; }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender != null)
            {
                if (_itemsType == typeof(SaikPermissionKey))
                {
                    // Each change rebuilds the person's whole list from Items. Cast throws if the
                    // collection holds an item of a different type.
                    Person.AssignedKeys = Items.Cast<SaikPermissionKey>().ToList();
                }
                else if (_itemsType == typeof(SaikPermissionTimezone))
                {
                    Person.AssignedTimezones = Items.Cast<SaikPermissionTimezone>().ToList();
                }
            }
        }

        private void Remove(object obj)
        {
            if (SelectedElement != null)
            {
                Items.Remove(SelectedElement);
            }
        }

        private bool CanRemove(object obj)
        {
            return SelectedElement != null;
        }

        private bool CanEdit(object obj)
        {
            return SelectedElement != null;
        }

        private void Edit(object obj)
        {
            try
            {
                // The index is taken before the dialog opens, so the edited copy goes back into
                // the same position.
                var index = Items.IndexOf(SelectedElement);
                // The dialog works on a binary clone, so cancelling leaves the original entry
                // untouched.
                var m = new EditSaikPermissionViewModel(Navigator, Cloner.CloneBinary(SelectedElement), ServerId, ServerName);
                Navigator.GoTo(m);
                if (Navigator.Result)
                {
                    // Replacing the entry by index raises a collection change, which writes the
                    // edited list back to Person.
                    Items[index] = m.Permission;
                }
            }
            catch (Exception ex)
            {
                ShowError(dictionary.Instance["Unknown error"]);
                LogsTools.AddErrorToFileWithInnerExceptions("Edit saik permission view model error ", ex);
            }
        }

        private bool CanAdd(object obj)
        {
            return true;
        }

        private void Add(object obj)
        {
            try
            {
                // The key dialog's candidates are all descendants of the server's app object.
                AppObject appObj = MessagesSender.Instance.GetAppObject(ServerId);

                var lst = new List<AppObject>();
                lst = GlobalMethods.FindAllChildren(appObj, null);

                AddSaikPermisionViewModel win = null;
                if (_itemsType == typeof(SaikPermissionKey))
                {
                    win = new AddSaikKeyPermissionViewModel(Navigator, lst, Items);
                }
                else if (_itemsType == typeof(SaikPermissionTimezone))
                {
                    win = new AddSaikEmployeeTimezoneViewModel(Navigator, oldTimezonesFromServer, Items, false);
                }
                if (win != null)
                {
                    Navigator.GoTo(win);
                    // Only a positive dialog result adds anything. Each chosen permission is added
                    // on its own, and each addition writes the list back to Person again.
                    if (Navigator.Result)
                    {
                        foreach (var item in win.GetPermissions())
                        {
                            Items.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(dictionary.Instance["Unknown error"]);
                LogsTools.AddErrorToFileWithInnerExceptions("Add permission view model error ", ex);
            }
        }
    }
}
