/*
 * Manages the full list of access groups: loads them, lets the user add, remove, rename and select
 * groups, and writes them back. LoadAsync builds a cached client, the device tree and one
 * AccessGroupViewModel per stored group on a worker thread, then subscribes to each group's
 * PropertyChanged. OnGroupChanged then tracks the multi-selection, re-runs the unique-name rule
 * across groups and refreshes the Save and Remove commands. Save sends every group's AccessGroup
 * to the uncached client, and Unload detaches the handlers and clears the state.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.AccessGroups
{
    /// <summary>
    /// Groups are read through _cachedRepository, while new IDs and saving go through the uncached
    /// Torlaren.
    /// </summary>
    class AccessGroupsViewModel : ValidatableViewModelBase
    {
        private AccessGroupViewModel _selectedGroup;
        private List<AccessGroupViewModel> _selectedGroups;
        private ObservableCollection<AccessGroupViewModel> _groups;
        private TreeNode<AppObject> _root;
        private CachedTorlarenClient _cachedRepository;

        private int _version;

        public AccessGroupsViewModel(INavigator navigator, ITorlaren torlaren)
            : base(navigator)
        {
            Torlaren = torlaren;
            _selectedGroups = new List<AccessGroupViewModel>();
            _groups = new ObservableCollection<AccessGroupViewModel>();

            AddCommand = new RelayCommand(Add, null);
            RemoveCommand = new RelayCommand(Remove, CanRemove);
            CancelCommand = new RelayCommand(Cancel, null);
            SaveCommand   = new RelayCommand(Save, CanSave);
        }

        public AccessGroupViewModel SelectedGroup
        {
            get { return _selectedGroup; }
            set { SetProperty(ref _selectedGroup, value); }
        }

        public ObservableCollection<AccessGroupViewModel> Groups
        {
            get { return _groups; }
            private set { SetProperty(ref _groups, value); }
        }

        public RelayCommand AddCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        private ITorlaren Torlaren { get; set; }

        /// <summary>
        /// Initialize runs on the thread pool, and Subscribe runs after the await, so handlers are
        /// attached only once Groups holds the loaded view models. An exception from either step is
        /// shown in a message box instead of being thrown on.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                await Task.Run(Initialize);

                Subscribe();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Handlers are detached before Groups is cleared, because Unsubscribe walks Groups.
        /// </summary>
        public void Unload()
        {
            Unsubscribe();

            _selectedGroups.Clear();
            Groups.Clear();
            SelectedGroup = null;
        }

        private void Initialize()
        {
            // The cached client must exist first: both the tree and the groups read from it, and
            // the group view models keep it.
            _cachedRepository = new CachedTorlarenClient(Torlaren);

            InitializeDeviceTree();

            InitializeGroups();
        }

        private void InitializeGroups()
        {
            // Each loaded group gets its name rule here, but its PropertyChanged handler is
            // attached only later, by Subscribe.
            var groups = _cachedRepository.AccessGroups.GetAll();

            var vms = new ObservableCollection<AccessGroupViewModel>();

            foreach (var g in groups)
            {
                var viewModel = new AccessGroupViewModel(Navigator, _cachedRepository, _root, g);

                viewModel.AddRule(nameof(viewModel.Name), () => ValidateGroupName(viewModel));

                vms.Add(viewModel);
            }

            Groups = vms;
        }

        /// <summary>
        /// An empty AppObject is added and later passed to ToTree as the start node, so the tree
        /// hangs from it. This root is shared by every group view model.
        /// </summary>
        private void InitializeDeviceTree()
        {
            var objects = _cachedRepository.AppObjects.GetAll();
            var treeBuilder = new TreeBuilder<AppObject>(new AppObjectParentsProvider());
            var emptyRoot = new AppObject();
            treeBuilder.Add(emptyRoot);
            treeBuilder.Add(objects);
            treeBuilder.Resolve();
            _root = treeBuilder.ToTree(emptyRoot);
        }

        private void Add(object parameter)
        {
            DeselectAll();

            // The default name joins the translated label and the new ID.
            var groupId = Torlaren.IdProvider.CreateId();

            var group = new AccessGroup
            {
                Id = groupId,

                Name = $"{ Translation.dictionary.Instance["AccessGroup"] } { groupId }"
            };

            var viewModel = new AccessGroupViewModel(Navigator, _cachedRepository, _root, group);

            AddGroup(viewModel);

            // Set after AddGroup has subscribed, so the change goes through OnGroupChanged.
            // Because DeselectAll cleared the others, the new group becomes the only selected one
            // and therefore SelectedGroup.
            viewModel.IsSelected = true;
        }

        private void DeselectAll()
        {
            // Walks backwards because each IsSelected = false removes the item from
            // _selectedGroups through OnGroupChanged.
            for (int i = _selectedGroups.Count - 1; i >= 0; i--)
            {
                _selectedGroups[i].IsSelected = false;
            }
        }

        private bool CanRemove(object parameter)
        {
            // Every selected group must be editable; a single fixed-category group in the
            // selection turns removal off.
            return _selectedGroups.Count > 0 && _selectedGroups.FirstOrDefault(g => g.IsEditable == false) == null;
        }

        private void Remove(object parameter)
        {
            // Walks backwards because RemoveGroup deletes from _selectedGroups.
            for (int i = _selectedGroups.Count - 1; i >= 0; i--)
            {
                RemoveGroup(_selectedGroups[i]);
            }

            // A removed group may have been the duplicate that made another name invalid, so all
            // remaining names are checked again.
            ValidateGroupNames();

            SelectedGroup = null;
        }

        private void Cancel(object parameter)
        {
        }

        /// <summary>
        /// Saving is blocked while any group has a validation error, such as a duplicate name.
        /// </summary>
        private bool CanSave(object obj)
        {
            foreach (var vm in Groups)
            {
                if (vm.HasErrors)
                {
                    return false;
                }
            }

            return true;
        }

        private void Save(object obj)
        {
            var accessGroups = Groups.Select(g => g.Group).ToList();

            if (!Torlaren.AccessGroups.TrySet(accessGroups))
            {
                System.Windows.MessageBox.Show(Translation.dictionary.Instance["Operation failed."]);
            }

            // Whether or not the save succeeded, every group is detached and loses its rules
            // afterwards, so later edits no longer revalidate names or refresh these commands.
            foreach (var vm in Groups)
            {
                vm.PropertyChanged -= OnGroupChanged;
                vm.RemoveRules();
            }
        }

        private void AddGroup(AccessGroupViewModel group)
        {
            group.PropertyChanged += OnGroupChanged;
            // The rule is added and run before the group joins Groups, so the new group is checked
            // against the existing ones.
            group.AddRule(nameof(group.Name), () => ValidateGroupName(group));

            group.Validate(nameof(group.Name));

            Groups.Add(group);
        }

        private void RemoveGroup(AccessGroupViewModel group)
        {
            group.PropertyChanged -= OnGroupChanged;
            group.RemoveRules();

            // Removed from the selection directly, since its IsSelected does not change and its
            // handler is already detached.
            _selectedGroups.Remove(group);

            Groups.Remove(group);
        }

        private void OnGroupChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is AccessGroupViewModel viewModel)
            {
                if (e.PropertyName == nameof(viewModel.Name))
                {
                    var _viewModel = (AccessGroupViewModel)sender;

                    // The renamed group validated itself in its Name setter, so only the others
                    // are checked. For example, renaming one of two groups called "Lobby" clears
                    // the other group's duplicate error.
                    ValidateGroupNames(_viewModel);
                }
                else if (e.PropertyName == nameof(viewModel.IsSelected))
                {
                    if (viewModel.IsSelected)
                    {
                        _selectedGroups.Add(viewModel);
                    }
                    else
                    {
                        _selectedGroups.Remove(viewModel);
                    }

                    // SelectedGroup is set only for a single selection; with zero or several
                    // groups selected it is null.
                    if (_selectedGroups.Count == 1)
                    {
                        SelectedGroup = _selectedGroups[0];
                    }
                    else
                    {
                        SelectedGroup = null;
                    }

                    RemoveCommand.RaiseCanExecuteChanged();
                }
                // Every group property change reaches this point and refreshes SaveCommand, so
                // CanSave sees new validation errors.
                _version++;
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        private void ValidateGroupNames(AccessGroupViewModel excludedGroup = null)
        {
            foreach (var vm in Groups)
            {
                if (vm != excludedGroup)
                {
                    vm.Validate(nameof(vm.Name));
                }
            }
        }

        private RuleResult ValidateGroupName(AccessGroupViewModel accessGroup)
        {
            // Compares display names, so a group named like the translated NoAccess or FullAccess
            // label clashes with a fixed group in the list. Both groups of a clashing pair get the
            // error.
            var groupWithsamename = Groups.Where(g => g != accessGroup && g.Name == accessGroup.Name).FirstOrDefault();

            return groupWithsamename == null ? RuleResult.Valid : new RuleResult("Name must be unique");
        }

        private void Subscribe()
        {
            foreach (var group in Groups)
            {
                group.PropertyChanged += OnGroupChanged;
            }
        }

        private void Unsubscribe()
        {
            foreach (var group in Groups)
            {
                group.PropertyChanged -= OnGroupChanged;
            }
        }
    }
}
