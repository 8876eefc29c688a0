/*
 * Builds an editable tree of week and holiday schedule choices for a reader-level access
 * permission and keeps the permission's rights list in step with that tree. Each constructor first
 * settles the permission: it is loaded as given, or built from the readers of an area or a door
 * with -1 schedule ids. It then calls InitializeComponentTree, which makes reader nodes, groups
 * them under door nodes, and places those under an area node when an area is set. When a node's
 * component raises PropertyChanged, OnComponentChanged pushes its selection down the subtree,
 * recomputes the common selection of each ancestor and rewrites the rights. The shared
 * _ignoreChanges flag keeps those cascaded writes from re-entering the handler.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Calsavex.NIS.Client.AccessGroups
{
    internal class ValbeBexPermissionViewModel : AccessPermissionViewModel
    {
        /// <summary>
        /// Device tree searched by FindParent to climb from a reader to the controller above it.
        /// </summary>
        private TreeNode<AppObject> _deviceRoot;
        /// <summary>
        /// Root node whose value is null; its children are either one area node or the door nodes,
        /// with reader nodes as leaves.
        /// </summary>
        private TreeNode<ValbeBexPermissionComponent> _root;
        /// <summary>
        /// True while OnComponentChanged applies cascaded schedule changes, so the PropertyChanged
        /// events those writes raise are ignored.
        /// </summary>
        private bool _ignoreChanges;

        public ValbeBexPermissionViewModel(ITorlaren torlaren, bool isEditable, TreeNode<AppObject> deviceRoot, ValbeBexAccessPermission permission)
            : base(torlaren, isEditable, permission)
        {
            _deviceRoot = deviceRoot;
            // For an area-scoped permission the area is looked up by id, so
            // InitializeComponentTree nests the doors under an area node; otherwise Area is not
            // set here.
            if (permission is ValbeBexAccessAreaPermission areaPermission)
            {
                var area = Torlaren.AccessAreas.Get(a => a.Id == areaPermission.AccessAreaId);
                Area = area as ValbeBexAccessArea;
            }
            InitializeComponentTree();
        }

        public ValbeBexPermissionViewModel(ITorlaren torlaren, bool isEditable, TreeNode<AppObject> deviceRoot, ValbeBexAccessArea area)
            : base(torlaren, isEditable, area)
        {
            _deviceRoot = deviceRoot;
            // One right is added per reader whose door is in the area, with -1 for both schedule
            // ids; unless a schedule has that id, CreateReaderNode leaves such readers on the
            // never and no-holiday schedules.
            var perm = new ValbeBexAccessAreaPermission() { AccessAreaId = area.Id };
            var elements = Torlaren.AppObjects.GetAll();
            // The full object list is passed so that GetParents can resolve each reader's door.
            var filtered = elements.Where(e => IsReaderFromArea(e, elements));
            foreach (var element in filtered)
            {
                // The controller id is taken from the nearest ancestor in the device tree that
                // implements IAccessController.
                var controller = FindParent<IAccessController>(element);
                perm.Rights.Add(new ValbeBexAccessRight(controller.Id, element.Id, -1, -1));
            }
            Permission = perm;

            InitializeComponentTree();
        }

        public ValbeBexPermissionViewModel(ITorlaren torlaren, bool isEditable, TreeNode<AppObject> deviceRoot, IAccessDoor door)
            : base(torlaren, isEditable, door)
        {
            _deviceRoot = deviceRoot;

            var elements = Torlaren.AppObjects.GetAll();
            // Same construction as the area constructor, but it keeps only the readers whose door
            // is this door, and the permission has no area id.
            var filtered = elements.Where(e => IsReaderFromDoor(e, elements));
            var perm = new ValbeBexAccessPermission();
            foreach (var element in filtered)
            {
                var controller = FindParent<IAccessController>(element);
                perm.Rights.Add(new ValbeBexAccessRight(controller.Id, element.Id, -1, -1));
            }
            Permission = perm;

            InitializeComponentTree();
        }

        public ValbeBexAccessPermission ValbeBexPermission => Permission as ValbeBexAccessPermission;
        
        public ValbeBexAccessArea ValbeBexArea => Area as ValbeBexAccessArea;
        
        public IEnumerable<TreeNode<ValbeBexPermissionComponent>> Components => _root.Children;
        
        /// <summary>
        /// Finds the first device-tree node whose value has the element's id, then climbs from its
        /// parent until a value of type T is found.
        /// </summary>
        private T FindParent<T>(AppObject element)
            where T : class
        {
            TreeNode<AppObject> parent = _deviceRoot.Cast<TreeNode<AppObject>>().Where(node => node.Value.Id == element.Id).FirstOrDefault().Parent;
            while (parent != null && !(parent.Value is T))
                parent = parent.Parent;

            return parent.Value as T;
        }

        /// <summary>
        /// Non-readers are rejected; for a reader, the first object returned by GetParents is taken
        /// as its door and looked up in the area's door ids.
        /// </summary>
        private bool IsReaderFromArea(AppObject element, IEnumerable<AppObject> elements)
        {
            if (!(element is IAccessReader))
                return false;

            IAccessDoor door = element.GetParents(elements).First() as IAccessDoor;
            return ValbeBexArea.DoorIds.Contains(door.Id);
        }

        /// <summary>
        /// Same test as IsReaderFromArea, but the reader's first parent is compared with the single
        /// Door.
        /// </summary>
        private bool IsReaderFromDoor(AppObject element, IEnumerable<AppObject> elements)
        {
            if (!(element is IAccessReader))
                return false;

            IAccessDoor door = element.GetParents(elements).First() as IAccessDoor;
            return Door.Id == door.Id;
        }

        /// <summary>
        /// Builds the tree bottom-up: reader nodes for readers that hold a right, door nodes
        /// holding those readers, then an optional area node. It finishes by normalising the rights
        /// and subscribing to change events.
        /// </summary>
        private void InitializeComponentTree()
        {
            var schedules = Torlaren.WeekSchedules.GetAll();
            var schedulesList = schedules.ToList();

            // The never and always week schedules and the empty holiday schedule get translated
            // names; never and empty are the fallbacks for readers whose right names no known
            // schedule.
            var never = schedules.Where(s => s.IsNever).FirstOrDefault();
            if (never != null)
                never.Name = Translation.dictionary.Instance["never"];

            var always = schedules.Where(s => s.IsAlways).FirstOrDefault();
            if (always != null)
                always.Name = Translation.dictionary.Instance["always"];

            var holidaySchedules = Torlaren.HolidaySchedules.GetAll();
            var holidaySchedulesList = holidaySchedules.ToList();

            var empty = holidaySchedules.Where(s => s.IsEmpty).FirstOrDefault();
            empty.Name = Translation.dictionary.Instance["NoHolidays"];

            // Readers are kept only if the permission has a right for them; which doors are kept
            // depends on ContainsDoor.
            var doorsAndReaders = Torlaren.AppObjects.GetAll(IsDoorOrReader);
            var readers = doorsAndReaders.Where(e =>
            {
                if (e is IAccessReader reader)
                    if (ContainsReader(reader))
                        return true;

                return false;
            }).ToList();

            var doors = doorsAndReaders.Where(e =>
            {
                if (e is IAccessDoor door)
                    if (ContainsDoor(door, readers, doorsAndReaders))
                        return true;

                return false;
            }).ToList();

            // With no area and exactly one matching door, that door becomes Door, for example when
            // all rights belong to readers of a single door.
            if(Area == null && doors.Count == 1)
                Door = doors[0] as IAccessDoor;

            var readerNodes = new List<TreeNode<ValbeBexPermissionComponent>>(readers.Count);
            foreach (var reader in readers)
            {
                var node = CreateReaderNode(reader, schedulesList, never, holidaySchedulesList, empty);
                readerNodes.Add(node);
            }

            var doorNodes = new List<TreeNode<ValbeBexPermissionComponent>>(doors.Count);
            foreach (var door in doors)
            {
                var doorNode = CreateDoorNode(door, schedulesList, holidaySchedulesList, readerNodes, doorsAndReaders);
                doorNodes.Add(doorNode);
            }

            _root = new TreeNode<ValbeBexPermissionComponent>(null);
            if (Area != null)
            {
                // The area node starts on the selection its doors share, which is null when the
                // doors differ.
                var weekSchedule = GetCommonWeekSchedule(doorNodes);
                var calendar = GetCommonHolidaySchedule(doorNodes);

                var areaNode = new TreeNode<ValbeBexPermissionComponent>(new ValbeBexPermissionComponent(Area, schedulesList, weekSchedule, holidaySchedulesList, calendar, IsEditable));
                foreach (var door in doorNodes)
                    areaNode.Children.Add(door);
                _root.Children.Add(areaNode);
            }
            else
            {
                foreach (var door in doorNodes)
                    _root.Children.Add(door);
            }

            // Rights are rewritten from the tree once before subscribing, so the ids reflect the
            // fallbacks chosen in CreateReaderNode, for example -1 becomes the never schedule's
            // id.
            UpdateReaderSchedulePairs();
            // Subscribing last means the selections set during construction never reach
            // OnComponentChanged.
            Subscribe();
        }
        
        /// <summary>
        /// Enumerates every node, including the root, which is skipped because its value is null;
        /// IsLast is true for a node with no parent or one that is the last child of its parent.
        /// </summary>
        private void Subscribe()
        {
            foreach (var node in _root)
            {
                if (node.Value != null)
                {
                    node.Value.PropertyChanged += OnComponentChanged;
                    node.Value.IsLast = node.Parent == null || node.Parent.Children[node.Parent.Children.Count - 1] == node;
                }
            }
        }

        /// <summary>
        /// Example: when a door's week schedule is set to X, every node below it gets X. The area
        /// node then shows X if all its doors now share X, and null otherwise. Finally the rights
        /// are rebuilt.
        /// </summary>
        private void OnComponentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_ignoreChanges)
            {
                _ignoreChanges = true;
                ValbeBexPermissionComponent component = (ValbeBexPermissionComponent)sender;
                var node = GetNodeFromComponent(component);
                SetDownSchedules(node, component.SelectedWeekSchedule, component.SelectedHolidaySchedule);
                SetUpCommonSchedules(node.Parent);
                UpdateReaderSchedulePairs();
                _ignoreChanges = false;
            }
        }

        /// <summary>
        /// Rebuilds the rights from the reader nodes in tree order. A reader keeps the controller
        /// id of its existing right, or gets 0 if it has none, and takes the node's current
        /// schedule ids.
        /// </summary>
        private void UpdateReaderSchedulePairs()
        {
            var rights = new List<ValbeBexAccessRight>();
            foreach (var value in _root.Values)
            {
                if (value != null && value.Component is IAccessReader reader)
                {
                    var readerInfo = ValbeBexPermission.Rights.Where(info => info.ReaderId == reader.Id).FirstOrDefault();
                    if (readerInfo != null)
                    {
                        rights.Add(new ValbeBexAccessRight(readerInfo.ControllerId, reader.Id, value.SelectedWeekSchedule.Id, value.SelectedHolidaySchedule.Id));
                    }
                    else
                    {
                        rights.Add(new ValbeBexAccessRight(0, reader.Id, value.SelectedWeekSchedule.Id, value.SelectedHolidaySchedule.Id));
                    }
                }
            }
            // The new list is built completely before the old contents are replaced, because the
            // lookup above reads the old rights.
            ValbeBexPermission.Rights.Clear();
            ValbeBexPermission.Rights.AddRange(rights);
        }

        /// <summary>
        /// Matches the component by reference; First throws if no node holds it.
        /// </summary>
        private TreeNode<ValbeBexPermissionComponent> GetNodeFromComponent(ValbeBexPermissionComponent component) => _root.Where(n => n.Value != null && n.Value == component).First();

        /// <summary>
        /// Walks from the given node toward the root, setting each ancestor to the common selection
        /// of its children; the walk stops at the root, whose value is null.
        /// </summary>
        private void SetUpCommonSchedules(TreeNode<ValbeBexPermissionComponent> node)
        {
            var current = node;
            while (current.Value != null)
            {
                var week = GetCommonWeekSchedule(current.Children);
                var holiday = GetCommonHolidaySchedule(current.Children);
                current.Value.SelectedWeekSchedule = week;
                current.Value.SelectedHolidaySchedule = holiday;
                current = current.Parent;
            }
        }

        /// <summary>
        /// Assigns both selections to every value that node.Values yields.
        /// </summary>
        private void SetDownSchedules(TreeNode<ValbeBexPermissionComponent> node, CompositeWeekSchedule weekSchedule, CompositeHolidaySchedule holidaySchedule)
        {
            foreach (var value in node.Values)
            {
                value.SelectedWeekSchedule = weekSchedule;
                value.SelectedHolidaySchedule = holidaySchedule;
            }
        }

        /// <summary>
        /// Starts from the never and no-holiday fallbacks and uses only the first right for this
        /// reader. The week and holiday schedules are each replaced only when the right's id
        /// matches a known schedule.
        /// </summary>
        private TreeNode<ValbeBexPermissionComponent> CreateReaderNode(AppObject reader, List<CompositeWeekSchedule> schedules, CompositeWeekSchedule never, List<CompositeHolidaySchedule> holidaySchedules, CompositeHolidaySchedule empty)
        {
            var appliedSchedule = never;
            var appliedCalendar = empty;
            foreach (var info in ValbeBexPermission.Rights)
            {
                if (info.ReaderId == reader.Id)
                {
                    var schedule = schedules.Find(s => s.Id == info.WeekScheduleId);
                    if (schedule != null)
                        appliedSchedule = schedule;

                    var calendarGroup = holidaySchedules.Find(s => s.Id == info.HolidayScheduleId);
                    if (calendarGroup == null)
                       break;

                    appliedCalendar = calendarGroup;
                    break;
                }
            }

            return new TreeNode<ValbeBexPermissionComponent>(new ValbeBexPermissionComponent(reader, schedules, appliedSchedule, holidaySchedules, appliedCalendar, IsEditable));
        }

        /// <summary>
        /// Reader nodes whose first parent has this door's id become its children. The door starts
        /// on their common selection, which is null when the readers differ or when the door has no
        /// readers.
        /// </summary>
        private TreeNode<ValbeBexPermissionComponent> CreateDoorNode(AppObject door, List<CompositeWeekSchedule> schedules, List<CompositeHolidaySchedule> holidaySchedules, List<TreeNode<ValbeBexPermissionComponent>> readerNodes, IEnumerable<AppObject> elements)
        {
            var children = new List<TreeNode<ValbeBexPermissionComponent>>();
            foreach (var node in readerNodes)
            {
                var parent = ((AppObject)node.Value.Component).GetParents(elements).FirstOrDefault();
                if (parent != null && parent.Id == door.Id)
                    children.Add(node);
            }

            var weekSchedule = GetCommonWeekSchedule(children);
            var calendar = GetCommonHolidaySchedule(children);
            var doorNode = new TreeNode<ValbeBexPermissionComponent>(new ValbeBexPermissionComponent(door, schedules, weekSchedule, holidaySchedules, calendar, IsEditable));

            foreach (var child in children)
                doorNode.Children.Add(child);

            return doorNode;
        }

        /// <summary>
        /// Returns the week schedule shared by all nodes, compared with !=, or null when they
        /// differ; for example [A, A] gives A, [A, B] gives null, and an empty list gives null.
        /// </summary>
        private CompositeWeekSchedule GetCommonWeekSchedule(IList<TreeNode<ValbeBexPermissionComponent>> nodes)
        {
            bool first = false;
            CompositeWeekSchedule previous = null;
            foreach (var node in nodes)
            {
                if (!first)
                {
                    previous = node.Value.SelectedWeekSchedule;
                    first = true;
                }
                else if (previous != node.Value.SelectedWeekSchedule)
                {
                    return null;
                }
            }

            return previous;
        }

        /// <summary>
        /// Holiday counterpart of GetCommonWeekSchedule, with the same results for shared,
        /// differing and empty inputs.
        /// </summary>
        private CompositeHolidaySchedule GetCommonHolidaySchedule(IList<TreeNode<ValbeBexPermissionComponent>> nodes)
        {
            bool first = false;
            CompositeHolidaySchedule previous = null;
            foreach (var node in nodes)
            {
                if (!first)
                {
                    previous = node.Value.SelectedHolidaySchedule;
                    first = true;
                }
                else if (previous != node.Value.SelectedHolidaySchedule)
                {
                    return null;
                }
            }

            return previous;
        }

        private bool IsDoorOrReader(AppObject element) => element is IAccessDoor || element is IAccessReader;

        /// <summary>
        /// Linear scan: true if any right names this reader.
        /// </summary>
        private bool ContainsReader(IAccessReader reader)
        {
            foreach (var ri in ValbeBexPermission.Rights)
            {
                if (ri.ReaderId == reader.Id)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// With an area, a door is kept if its id is in the area's door ids; otherwise it is kept
        /// if it is the first parent of any kept reader.
        /// </summary>
        private bool ContainsDoor(IAccessDoor door, IEnumerable<AppObject> readers, IEnumerable<AppObject> doors)
        {
            if (Area != null)
            {
                foreach (var doorId in ValbeBexArea.DoorIds)
                    if (doorId == door.Id)
                        return true;
            }
            else
            {
                foreach (var element in readers)
                {
                    if (element.GetParents(doors).First().Id == door.Id)
                        return true;
                }
            }

            return false;
        }
    }
}
