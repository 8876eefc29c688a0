/*
 * Presents one access group for editing and keeps its permission list in step with the underlying
 * AccessGroup. AccessGroupViewModel builds a view model for each ValbeBexAccessPermission in the
 * group and listens to each one's PropertyChanged to track which are selected. The Add command
 * opens an area-and-door picker through the navigator and merges the result into both Permissions
 * and Group.Permissions, while Remove drops the selected entries from both.
 * AccessPermissionViewModel is the shared base for those entries, holding a permission, an area or
 * a door, plus the editability flag and a selection flag.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Entities;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.AccessGroups
{
    /// <summary>
    /// Only Editable groups can change: IsEditable gates the name setter and both commands, and it
    /// is passed to every permission view model this class creates.
    /// </summary>
    class AccessGroupViewModel : ValidatableViewModelBase
    {
        private Common.ITorlaren _torlaren;
        private TreeNode<AppObject> _root;

        public AccessGroupViewModel(INavigator navigator, ITorlaren torlaren, TreeNode<AppObject> root, AccessGroup group)
            : base(navigator)
        {
            _torlaren = torlaren;
            _root = root;

            // Group must be assigned before InitializePermissions, which reads Group.Permissions
            // and IsEditable.
            Group = group;

            InitializePermissions();

            // The selection list can be created after InitializePermissions because it is only
            // touched later, when a permission's IsSelected changes.
            SelectedPermissions = new List<AccessPermissionViewModel>();

            AddCommand    = new RelayCommand(Add, CanAdd);
            RemoveCommand = new RelayCommand(Remove, CanRemove);
        }

        public AccessGroup Group { get; private set; }

        public ObservableCollection<AccessPermissionViewModel> Permissions { get; private set; }

        /// <summary>
        /// Fixed categories show a translated label instead of the stored name, so name validation
        /// also sees that label for NoAccess and FullAccess groups.
        /// </summary>
        public string Name
        {
            get
            {
                if(Group.Category == AccessGroupCategory.NoAccess)
                {
                    return Translation.dictionary.Instance["NoAccess"];
                }
                if(Group.Category == AccessGroupCategory.FullAccess)
                {
                    return Translation.dictionary.Instance["FullAccess"];
                }

                return Group.Name;
            }

            set
            {
                // Writes are ignored for non-editable groups and for an unchanged value. Otherwise
                // the name rule runs before listeners are notified, so a handler that refreshes a
                // save check sees the new error state.
                if (IsEditable && Group.Name != value)
                {
                    Group.Name = value;

                    Validate(nameof(Name));

                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public bool IsEditable
        {
            get { return Group.Category == AccessGroupCategory.Editable; }
        }

        private AccessPermissionViewModel _selecetedPermission;

        public AccessPermissionViewModel SelectedPermission
        {
            get { return _selecetedPermission; }
            set { SetProperty(ref _selecetedPermission, value); }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand<IList> SelectCommand { get; private set; }

        /// <summary>
        /// Holds the permission view models whose IsSelected is true. It is kept up to date by
        /// OnPermissonChanged and RemovePermission.
        /// </summary>
        private List<AccessPermissionViewModel> SelectedPermissions { get; set; }

        private void InitializePermissions()
        {
            Permissions = new ObservableCollection<AccessPermissionViewModel>();

            foreach (var permission in Group.Permissions)
            {
                // Only ValbeBexAccessPermission entries get a view model; any other permission
                // stays in Group.Permissions but is not listed.
                if (permission is ValbeBexAccessPermission)
                {
                    var viewModel = new ValbeBexPermissionViewModel(_torlaren, IsEditable, _root, (ValbeBexAccessPermission)permission);

                    viewModel.PropertyChanged += OnPermissonChanged;

                    Permissions.Add(viewModel);
                }
            }
        }
        
        /// <summary>
        /// Only IsSelected changes matter here. SelectedPermission is set only when exactly one
        /// entry is selected: selecting two leaves it null, and deselecting one of those two makes
        /// the other the SelectedPermission.
        /// </summary>
        private void OnPermissonChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is AccessPermissionViewModel permission && e.PropertyName == nameof(permission.IsSelected))
            {
                if(permission.IsSelected)
                {
                    SelectedPermissions.Add(permission);
                }
                else
                {
                    SelectedPermissions.Remove(permission);
                }
                if (SelectedPermissions.Count == 1)
                {
                    SelectedPermission = SelectedPermissions[0];
                }
                else
                {
                    SelectedPermission = null;
                }

                // Whether Remove is available depends on the selection count, so it is
                // re-evaluated on every selection change.
                RemoveCommand.RaiseCanExecuteChangedAsync();
            }
        }

        private bool CanAdd(object parameter)
        {
            return IsEditable;
        }

        /// <summary>
        /// The picker is seeded with the areas and doors already granted. Navigator.Result is read
        /// right after GoTo returns, and the picked sets are applied only when it is true.
        /// </summary>
        private void Add(object parameter)
        {
            var vm = new AreasAndDoorsViewModel(Navigator, _torlaren.AppObjects, _torlaren.AccessAreas);

            vm.SelectedAreas = GetAccessAreas();
            vm.SelectedDoors = GetDoors();

            Navigator.GoTo(vm);

            if (Navigator.Result)
            {
                Add(vm.SelectedAreas, vm.SelectedDoors);
            }
        }

        /// <summary>
        /// Merges the picked sets into the current permissions: entries whose area or door was
        /// dropped are removed, new ones are added, and those present in both are left alone. For
        /// example, current areas {A, B} and picked {B, C} remove A's entry, keep B's and add one
        /// for C.
        /// </summary>
        private void Add(IEnumerable<AccessArea> newAreas, IEnumerable<IAccessDoor> newDoors)
        {
            var areas = GetAccessAreas();

            // ToList fixes the lazy Except result before RemovePermission changes Permissions.
            foreach (var area in areas.Except(newAreas).ToList())
            {
                var viewModel = Permissions.Where(p => area == p.Area).FirstOrDefault();
                
                if (viewModel != null)
                {
                    RemovePermission(viewModel);
                }
            }

            // Doors are read after the area removals, so they come from the entries that remain.
            var doors = GetDoors();

            foreach (var door in doors.Except(newDoors).ToList())
            {
                var viewModel = Permissions.Where(p => door == p.Door).FirstOrDefault();

                if (viewModel != null)
                {
                    RemovePermission(viewModel);
                }
            }

            // Every new area must be a ValbeBexAccessArea; any other type throws
            // InvalidCastException at this cast.
            foreach (ValbeBexAccessArea area in newAreas.Except(areas).ToList())
            {
                var viewModel = new ValbeBexPermissionViewModel(_torlaren, IsEditable, _root, area);
                AddPermission(viewModel);
            }

            foreach (var door in newDoors.Except(doors).ToList())
            {
                var viewModel = new ValbeBexPermissionViewModel(_torlaren, IsEditable, _root, door);
                AddPermission(viewModel);
            }
        }

        /// <summary>
        /// Unsubscribes first, then drops the entry from the list, its permission from
        /// Group.Permissions and the entry from the selection. The selection must be cleared by
        /// hand because removing an entry raises no IsSelected change.
        /// </summary>
        private void RemovePermission(AccessPermissionViewModel viewModel)
        {
            viewModel.PropertyChanged -= OnPermissonChanged;
            Permissions.Remove(viewModel);
            Group.Permissions.Remove(viewModel.Permission);
            SelectedPermissions.Remove(viewModel);
        }

        /// <summary>
        /// The counterpart of RemovePermission: Group.Permissions gains the entry's Permission so
        /// it stays in step with Permissions.
        /// </summary>
        private void AddPermission(AccessPermissionViewModel viewModel)
        {
            viewModel.PropertyChanged += OnPermissonChanged;
            Permissions.Add(viewModel);
            Group.Permissions.Add(viewModel.Permission);
        }

        /// <summary>
        /// Entries whose Area is null are skipped, so the result lists only the areas that are
        /// granted.
        /// </summary>
        private IEnumerable<AccessArea> GetAccessAreas()
        {
            var areas = new List<AccessArea>();

            foreach (var p in Permissions)
            {
                if (p.Area != null)
                {
                    areas.Add(p.Area);
                }
            }

            return areas;
        }

        private IEnumerable<IAccessDoor> GetDoors()
        {
            var areas = new List<IAccessDoor>();

            foreach (var p in Permissions)
            {
                if (p.Door != null)
                {
                    areas.Add(p.Door);
                }
            }

            return areas;
        }

        /// <summary>
        /// Removal needs an editable group and at least one selected entry.
        /// </summary>
        private bool CanRemove(object parameter)
        {
            return IsEditable && SelectedPermissions.Count > 0;
        }

        private void Remove(object parameter)
        {
            // Walks backwards because RemovePermission deletes from SelectedPermissions; a forward
            // loop would skip every second entry.
            for (int i = SelectedPermissions.Count - 1; i >= 0; i--)
            {
                RemovePermission(SelectedPermissions[i]);
            }

            // All selected entries are gone now, so the command is refreshed and turns itself off.
            RemoveCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Each public constructor stores exactly one of a permission, an area or a door. The other two
    /// stay null unless a subclass sets them through the protected setters.
    /// </summary>
    abstract class AccessPermissionViewModel : Seldelor.Utilities.Bindable.BindableBase
    {
        private AccessPermissionViewModel(Common.ITorlaren torlaren, bool isEditable)
        {
            Torlaren = torlaren;

            IsEditable = isEditable;
        }

        public AccessPermissionViewModel(Common.ITorlaren torlaren, bool isEditable, IAccessPermission permission)
            : this(torlaren, isEditable)
        {
            Permission = permission;
        }

        public AccessPermissionViewModel(Common.ITorlaren torlaren, bool isEditable, AccessArea area)
            : this(torlaren, isEditable)
        {
            Area = area;
        }

        public AccessPermissionViewModel(Common.ITorlaren torlaren, bool isEditable, IAccessDoor door)
            : this(torlaren, isEditable)
        {
            Door = door;
        }

        public Common.ITorlaren Torlaren { get; private set; }
        public AccessArea Area { get; protected set; }
        public IAccessDoor Door { get; protected set; }
        public IAccessPermission Permission { get; protected set; }

        public bool IsEditable { get; private set; }
        
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
