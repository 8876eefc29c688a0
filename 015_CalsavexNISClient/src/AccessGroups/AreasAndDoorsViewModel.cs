/*
 * Lets a user pick access areas and doors by checking nodes in two trees, then returns to the
 * previous screen. The constructor reads every app object and access area from the repositories.
 * It builds the area tree first, with each area's doors as children, and then the device tree
 * filtered down to doors. The order matters because the door tree marks doors as busy by scanning
 * the area tree. Setting SelectedAreas or SelectedDoors checks the matching nodes, Save gathers
 * the checked nodes back into those properties, and both commands navigate back.
 */
using Calsavex.NIS.Client.Components;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Common.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.AccessGroups
{
    internal class AreasAndDoorsViewModel : ViewModelBase
    {
        private INavigator _navigator;
        private IReadOnlyRepository<long, AppObject> _appObjects;
        private IReadOnlyRepository<long, AccessArea> _accessAreas;

        private TreeNodeView<DeviceComponent> _doorTreeView;
        private TreeNode<CheckableComponent<INameable>> _areaTree;

        /// <summary>
        /// These hold whatever was last assigned through the properties and stay null until a
        /// setter or Save runs.
        /// </summary>
        private IEnumerable<AccessArea> _selectedAccessAreas;
        private IEnumerable<IAccessDoor> _selectedDoors;

        public AreasAndDoorsViewModel(
            INavigator navigator,
            IReadOnlyRepository<long, AppObject> appObjects,
            IReadOnlyRepository<long, AccessArea> accessAreas)
        {
            _navigator = navigator;
            _appObjects = appObjects;
            _accessAreas = accessAreas;
            InitializeAreaTree();
            InitializeDoorTree();

            CancelCommand = new RelayCommand(Cancel);
            SaveCommand = new RelayCommand(Save);
        }

        public IList<TreeNode<CheckableComponent<INameable>>> AccessAreas
        {
            get { return _areaTree.Children; }
        }

        public IList<TreeNode<DeviceComponent>> Doors
        {
            get { return _doorTreeView.Root.Children; }
        }

        public IEnumerable<AccessArea> SelectedAreas
        {
            get
            {
                return _selectedAccessAreas;
            }
            set
            {
                // Nodes are rechecked before the value is stored. The value must not be null when
                // there is at least one area node, because Contains is called on it.
                SelectAreas(value);
                _selectedAccessAreas = value;
            }
        }

        public IEnumerable<IAccessDoor> SelectedDoors
        {
            get
            {
                return _selectedDoors;
            }
            set
            {
                SelectDoors(value);
                _selectedDoors = value;
            }
        }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        private void SelectAreas(IEnumerable<AccessArea> areas)
        {
            foreach (var treeNode in _areaTree.Children)
            {
                var node = treeNode.Value;
                var area = (AccessArea) node.Component;
                // Each top-level area node is checked only if the given set holds an equal
                // AccessArea; every other node is unchecked. Door child nodes under areas are not
                // touched.
                node.IsChecked = areas.Contains(area);
            }
        }

        private void SelectDoors(IEnumerable<IAccessDoor> doors)
        {
            foreach (var treeNode in _doorTreeView)
            {
                // The walk over the view includes nodes without a value, such as the root, and
                // these are skipped.
                if (treeNode.Value == null)
                {
                    continue;
                }

                var treeNodeValue = treeNode.Value;
                if (treeNodeValue.Component is IAccessDoor door)
                {
                    treeNodeValue.IsChecked = doors.Contains(door);
                }
            }
        }

        private void InitializeDoorTree()
        {
            var allObjects = _appObjects.GetAll();
            var parentsProvider = new AppObjectParentsProvider();
            // An empty AppObject is added as the root, and ToTree starts from it so that every
            // loaded object ends up beneath one node.
            var rootEntity = new AppObject();
            var treeBuilder = new TreeBuilder<AppObject>(parentsProvider);
            treeBuilder.Add(rootEntity);
            treeBuilder.Add(allObjects);
            // Resolve runs after every object has been added and before ToTree builds the tree.
            treeBuilder.Resolve();
            var fullTree = treeBuilder.ToTree(rootEntity, new DeviceNodeValueFactory());
            // The view keeps only nodes that FilterDoor accepts, and FilterDoor also sets CanCheck
            // on each node it is asked about.
            _doorTreeView = TreeNodeView<DeviceComponent>.CreateView(fullTree, FilterDoor);
            foreach (var deviceComponent in _doorTreeView.Root.Values)
            {
                // Non-door components are left alone, so only doors can become busy.
                if (!(deviceComponent.Component is IAccessDoor door))
                {
                    continue;
                };

                foreach (var treeNode in _areaTree.Children)
                {
                    // A door is busy if any area lists its id. The first match is enough, so the
                    // loop stops there. Every area node must hold a ValbeBexAccessArea, or this
                    // cast throws.
                    if (((ValbeBexAccessArea) treeNode.Value.Component).DoorIds.Contains(door.Id))
                    {
                        deviceComponent.IsBusy = true;
                        break;
                    }
                }
            }

            foreach (var treeNode in _doorTreeView)
            {
                // A node is last when it is the final child of its parent, and a node with no
                // parent counts as last. For a parent with three children, only the child at index
                // 2 gets true.
                treeNode.Value.IsLast = treeNode.Parent == null || treeNode.Parent.Children[treeNode.Parent.Children.Count - 1] == treeNode;
            }
        }

        private void InitializeAreaTree()
        {
            var doors = _appObjects.GetAll().Where(e => e is IAccessDoor).Select(e => (IAccessDoor) e).ToList();
            var areas = _accessAreas.GetAll();
            _areaTree = new TreeNode<CheckableComponent<INameable>>(null);
            // The foreach casts each area to ValbeBexAccessArea, so any other AccessArea type
            // throws InvalidCastException.
            foreach (ValbeBexAccessArea area in areas)
            {
                var areaNode = new TreeNode<CheckableComponent<INameable>>(new CheckableComponent<INameable>(area));
                foreach (var doorId in area.DoorIds)
                {
                    // FirstOrDefault yields null when no loaded door has this id, so the child
                    // node then wraps a null component.
                    var doorNode = new TreeNode<CheckableComponent<INameable>>(new CheckableComponent<INameable>(doors.Where(d => d.Id == doorId).FirstOrDefault()));
                    areaNode.Children.Add(doorNode);
                }

                _areaTree.Children.Add(areaNode);
            }

            foreach (var treeNode in _areaTree)
            {
                if (treeNode.Value != null)
                {
                    // The root node built with a null value is skipped here.
                    treeNode.Value.IsLast = treeNode.Parent == null || treeNode.Parent.Children[treeNode.Parent.Children.Count - 1] == treeNode;
                }
            }
        }

        /// <summary>
        /// Returns true only for door components. Any other node is excluded from the view and
        /// cannot be checked.
        /// </summary>
        private bool FilterDoor(TreeNode<DeviceComponent> node)
        {
            if (node.Value == null)
            {
                return false;
            }

            var isDoor = node.Value.Component is IAccessDoor;
            node.Value.CanCheck = isDoor;
            return isDoor;
        }

        private void Cancel(object parameter)
        {
            // Passing false leaves SelectedAreas and SelectedDoors as they were.
            _navigator.GoBack(false);
        }

        private void Save(object parameter)
        {
            // Assigning through the property re-runs SelectAreas, which rechecks the same nodes.
            // Each checked area's component is cast to ValbeBexAccessArea.
            SelectedAreas = _areaTree.Children.Where(n => n.Value.IsChecked).Select(n => (ValbeBexAccessArea) n.Value.Component).ToList();
            // Only nodes that have a value, are checkable, are checked and hold a door are kept,
            // so the root and non-door nodes drop out.
            SelectedDoors = _doorTreeView.Where(n => n.Value != null && n.Value.CanCheck && n.Value.IsChecked && n.Value.Component is IAccessDoor).Select(n => (IAccessDoor) n.Value.Component).ToList();
            // Passing true tells the navigator that the selection was saved.
            _navigator.GoBack(true);
        }
    }
}
