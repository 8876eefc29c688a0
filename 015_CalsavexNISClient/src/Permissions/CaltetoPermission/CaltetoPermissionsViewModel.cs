/*
 * Keeps one editable permission collection for a person in step with the matching list on that
 * person. The constructor looks up the person's Calteto, fills display names (group names for user
 * levels, timezone table names for the others) and then hooks the collection's change event. After
 * that, every add, replace or remove made through the three commands rebuilds the person's list
 * from the collection and turns on SaveButtonEnabled. Selection arrives through SelectedPermission
 * for one row or through SelectDoorPermissions for several, and both refresh the CanExecute state
 * of the Edit and Remove commands.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Client.Events;
using Calsavex.NIS.Client.Helpers;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Windows.Point;
using Translation;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
    /// <summary>
    /// Edits one list of a person's permissions. The type given at construction decides which list
    /// on the CaltetoPerson is written back and which add dialog is opened.
    /// </summary>
    class CaltetoPermissionsViewModel : SimpleViewModelWithValidation
    {

        /// <summary>
        /// Looked up once in the constructor from the person's CaltetoId and null when that ID does
        /// not give a Calteto; AddPermission reads its Id for every type except user levels.
        /// </summary>
        private Common.Calteto _calteto;
        private Common.CaltetoPerson _caltetoPerson;
        /// <summary>
        /// Current selection: at most one item when set through SelectedPermission, any number when
        /// set through SelectDoorPermissions. Remove works on all of it, Edit only when it holds
        /// exactly one.
        /// </summary>
        private List<Common.CaltetoPermission> _selectedPermissions;
        private bool _saveButtonEnabled;

        /// <summary>
        /// Compared by exact Type equality in OnPermissionChanged and AddPermission, so a type that
        /// is none of the five listed matches no branch in either.
        /// </summary>
        private Type _itemsType;
        private Helpers.INavigator _navigator;

        public CaltetoPermissionsViewModel(CaltetoPerson caltetoPerson, ObservableCollection<Common.CaltetoPermission> listSP,Type _type)
        {
            _navigator = new Helpers.Navigator();

            _caltetoPerson = caltetoPerson;
            _selectedPermissions = new List<Common.CaltetoPermission>();
            CaltetoPermissions = listSP;
            // Setting display names below changes item properties and not the collection, so
            // building this view model raises no collection change and leaves save off.
            CaltetoPermissions.CollectionChanged += OnPermissionChanged;

            _itemsType = _type;

            // The as cast gives null when the object is not a Calteto, and both name setters then
            // take their fallback branch.
            _calteto = MessagesSender.Instance.GetAppObject(_caltetoPerson.CaltetoId) as Common.Calteto;
            // User levels take their names from the group list and never fill
            // TimezoneTableNameList, which stays null for them; every other type fills it.
            if (_type == typeof(CaltetoPersonLevel))
                SetUserLevelNames(_calteto);
            else
                SetTimezonTableNames(_calteto);           

            AddPermissionCommand = new RelayCommand(AddPermission);
            EditPermissionCommand = new RelayCommand(EditPermission, CanEditPermission);
            RemovePermissionCommand = new RelayCommand(RemovePermission, CanRemovePermission);
        }


        public ObservableCollection<Common.CaltetoPermission> CaltetoPermissions { get; private set; }

        private void OnPermissionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender != null)
            {
                // The whole person list is replaced by a new List on each change, so after an add,
                // a replace or a remove the person holds exactly the current collection contents.
                // Cast throws if an item is not of the edited type.
                if (_itemsType == typeof(Common.CaltetoPersonDoor))
                {
                    _caltetoPerson.CaltetoDBAccPermListUserDoor = CaltetoPermissions.Cast<Common.CaltetoPersonDoor>().ToList();
                }
                else if (_itemsType == typeof(Common.CaltetoPersonLevel))
                {
                    _caltetoPerson.CaltetoDBMembershipListUserGroup = CaltetoPermissions.Cast<Common.CaltetoPersonLevel>().ToList();
                }
                else if (_itemsType == typeof(Common.CaltetoPersonZone))
                {
                    _caltetoPerson.CaltetoDBAccPermListUserZone = CaltetoPermissions.Cast<Common.CaltetoPersonZone>().ToList();
                }
                else if (_itemsType == typeof(Common.CaltetoPersonLocation))
                {
                    _caltetoPerson.CaltetoDBAccPermListUserLocation = CaltetoPermissions.Cast<Common.CaltetoPersonLocation>().ToList();
                }
                else if (_itemsType == typeof(Common.CaltetoPersonFunction))
                {
                    _caltetoPerson.CaltetoDBAccPermListUserFunction = CaltetoPermissions.Cast<Common.CaltetoPersonFunction>().ToList();
                }

                // The save flag is turned on only after the person's list has been rewritten.
                OnAnyChanged(sender, e);
            }
        }

        public Common.CaltetoPermission SelectedPermission
        {
            get
            {
                // Gives the single selected item, or null when none or several are selected, as
                // IsOneSelectedPermission decides.
                Common.CaltetoPermission doorPermission = null;
                if (IsOneSelectedPermission)
                    doorPermission = _selectedPermissions[0];

                return doorPermission;
            }

            set
            {
                // Assigning drops any multi-selection; a value leaves exactly one item, null
                // leaves none, which RemovePermission uses to reset after deleting.
                _selectedPermissions.Clear();

                if (value != null)
                {
                    _selectedPermissions.Add(value);
                    IsOneSelectedPermission = true;
                }
                else
                {
                    IsOneSelectedPermission = false;
                }

                OnPropertyChanged("SelectedPermission");
                OnPermissionsSelectionChanged();
            }
        }

        internal void SelectDoorPermissions(IList selectedItems)
        {
            // Takes the view's multi-selection. For example, two selected rows make Remove
            // available but leave Edit off and SelectedPermission null; no change is raised for
            // SelectedPermission here.
            _selectedPermissions = selectedItems.Cast<Common.CaltetoPermission>().ToList();
            IsOneSelectedPermission = _selectedPermissions.Count == 1;

            OnPermissionsSelectionChanged();
        }

        public bool IsOneSelectedPermission { get; set; }

        private void OnPermissionsSelectionChanged()
        {
            // Without this re-query the buttons would keep the enabled state of the previous
            // selection.
            EditPermissionCommand.RaiseCanExecuteChanged();
            RemovePermissionCommand.RaiseCanExecuteChanged();
        }

        public List<String> TimezoneTableNameList { get; private set; }
        private void SetTimezonTableNames(Common.Calteto _calteto)
        {
            if ((_calteto != null) && (_calteto.IsConnected))
            {
                // Two names go ahead of the Calteto's tables, so an ID maps to index ID + 1. For
                // example, -1 gives NEVER, 0 gives ALWAYS, and 1 gives the first Calteto table, now
                // at index 2. An ID outside -1 to Count - 2 throws.
                var temp = _calteto.TimezoneTableList;
                temp.Insert(0, Translation.dictionary.Instance["never"].ToUpper());                
                temp.Insert(1, Translation.dictionary.Instance["always"].ToUpper());

                foreach (var item in CaltetoPermissions)
                {
                    item.TimezoneTableName = temp[item.TimezoneTableID + 1];
                }

                TimezoneTableNameList = temp;
            }
            else
            {
                // With no connected Calteto the list is empty, so any later ID + 1 lookup into it,
                // as in AddPermission, throws.
                TimezoneTableNameList = new List<string>();
            }
        }

        public List<Tuple<String, String>> PersonLevelList { get; private set; }
        private void SetUserLevelNames(Common.Calteto _calteto)
        {
            // Starts empty so the level add dialog always gets a list; with no connected Calteto
            // the held levels keep their current names.
            PersonLevelList = new List<Tuple<string, string>>();
            if ((_calteto != null) && (_calteto.IsConnected))
            {
                // Item1 is matched against ExtPermID and Item2 becomes the display name. A held
                // ExtPermID missing here keeps its current name.
                PersonLevelList = _calteto.UserGroupList;

                foreach (var userLevel in CaltetoPermissions)
                {
                    var ul = (Common.CaltetoPersonLevel)userLevel;
                    // Find gives the first tuple whose Item1 equals the held ExtPermID, or null
                    // when none does.
                    var level = PersonLevelList.Find(x => x.Item1 == ul.ExtPermID);
                    if (level != null)
                        ul.AppObjectName = level.Item2;
                }
            }
        }

        public RelayCommand AddPermissionCommand { get; private set; }
        public RelayCommand EditPermissionCommand { get; private set; }
        public RelayCommand RemovePermissionCommand { get; private set; }

        private void AddPermission(object obj)
        {
            // All app objects are fetched on each add, and every dialog also receives the current
            // collection.
            List<AppObject> appObjects = Common.ClientSide.MessagesSender.Instance.GetAppObjects();

            AddPermissionViewModel viewModel = null;
            if (_itemsType == typeof(Common.CaltetoPersonDoor))
            {
                viewModel = new AddDoorPermissionViewModel(_navigator, _calteto.Id, appObjects, CaltetoPermissions);
            }
            else if (_itemsType == typeof(Common.CaltetoPersonLevel))
            {
                viewModel = new AddLevelPermissionViewModel(_navigator, PersonLevelList, CaltetoPermissions);
            }
            else if (_itemsType == typeof(Common.CaltetoPersonZone))
            {
                viewModel = new AddZonePermissionViewModel(_navigator, _calteto.Id, appObjects, CaltetoPermissions);
            }
            else if (_itemsType == typeof(Common.CaltetoPersonLocation))
            {
                viewModel = new AddLocationPermissionViewModel(_navigator, _calteto.Id, appObjects, CaltetoPermissions);
            }
            else if (_itemsType == typeof(Common.CaltetoPersonFunction))
            {
                viewModel = new AddFunctionPermissionViewModel(_navigator, _calteto.Id, appObjects, CaltetoPermissions);
            }
            // viewModel stays null for a type matching no branch, and then no dialog opens.
            if (viewModel != null)
            {
                _navigator.GoTo(viewModel);
                // Items are added only when the navigator reports a true Result after GoTo. Each
                // Add raises its own change, so the person's list is rebuilt once per new item.
                if (_navigator.Result)
                {
                    // New permissions are built for the person's ExtUserID, which the parent view
                    // model's CanEdit requires to be non-empty.
                    foreach (var item in viewModel.GetPermissions(_caltetoPerson.ExtUserID))
                    {
                        // User-group permissions carry no timezone table, and for them
                        // TimezoneTableNameList is never set. Other types use the same ID + 1
                        // mapping, which needs the list filled from a connected Calteto.
                        if (_itemsType != typeof(Common.CaltetoPersonLevel))
                        {
                            item.TimezoneTableName = TimezoneTableNameList[item.TimezoneTableID + 1];
                        }
                        CaltetoPermissions.Add(item);
                    }

                }
            }
        }

        private bool CanEditPermission(object obj)
        {
            return IsOneSelectedPermission;
        }

        private void EditPermission(object obj)
        {
            // The index is taken before the dialog so the edited copy goes back into the same
            // slot. For example, editing the third of five rows gives idx 2 and the count stays 5.
            int idx = CaltetoPermissions.IndexOf(SelectedPermission);
            // The dialog works on a binary clone, so a cancelled edit leaves the listed item
            // unchanged; for user levels the name list passed here is null.
            EditPermissionViewModel viewModel = new EditPermissionViewModel(_navigator, Cloner.CloneBinary(SelectedPermission), TimezoneTableNameList);
            _navigator.GoTo(viewModel);
            if (_navigator.Result)
            {
                // Indexer assignment raises a Replace change, which writes the person's list back
                // and enables save.
                CaltetoPermissions[idx] = viewModel.Permission;
            }
        }

        private bool CanRemovePermission(object obj)
        {
            // Any selection, of one row or many, allows removal.
            return _selectedPermissions.Count > 0;
        }

        private void RemovePermission(object obj)
        {
            // Each Remove raises its own change, so the person's list is rewritten once per
            // removed item.
            for (int i = _selectedPermissions.Count - 1; i >= 0; i--)
                CaltetoPermissions.Remove(_selectedPermissions[i]);

            // Clears the selection and refreshes both commands, so Edit and Remove stay disabled
            // until the next pick.
            SelectedPermission = null;
        }

        private void OnAnyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The flag is only ever set to true here; nothing in this class turns it back off.
            if (sender != null)
                SaveButtonEnabled = true;
        }

        public bool SaveButtonEnabled
        {
            get { return _saveButtonEnabled; }
            set { SetProperty(ref _saveButtonEnabled, value); }
        }
    }
}
