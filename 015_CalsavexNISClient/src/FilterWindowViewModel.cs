/*
 * Backs a window that edits a Filter. It turns devices, users, persons, composite persons, virtual
 * zones, zone compositions, virtual variables and log types into checkable adapters, seeds each
 * adapter's checked state from the Filter's included-id lists, and writes checked state back in
 * SaveFilter. The constructor stores the source lists, then NewObject runs the initializers in a
 * fixed order with a cancellation check between steps. Device adapters must exist before persons
 * and log types are built, and the Persons view must exist before the first RecreateLogTypes runs.
 * Changing a category switch rebuilds the log types and syncs Filter.EventsTypesAndColors, and
 * search boxes narrow the collection views through their Filter predicates.
 */
using Seldelor.Utilities.Bindable;
using Logs.Enum;
using Calsavex.NIS.Client.ActionTriggers;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Events;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Translation;
using Utilities.ExtensionMethods;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;
using UserAdapter = Calsavex.NIS.Client.Events.UserAdapter;
using VirtualZoneAdapter = Calsavex.NIS.Client.Events.VirtualZoneAdapter;

namespace Calsavex.NIS.Client
{
    public class FilterWindowViewModel : BindableBase
    {
        /// <summary>
        /// Flat list with one adapter for every device-tree node below the root, filled depth-first
        /// by InitDeviceAdapers. FillElementLogTypes, FilterPersons, the select-all device commands
        /// and SaveDevices all read it.
        /// </summary>
        public List<DeviceAdapter> deviceAdapters;
        private List<PersonAdapter> personAdapters;
        private List<CompositePersonAdapter> compositePersonAdapters;
        private List<UserAdapter> userAdapters;
        private List<VirtualZoneCompositionAdapter> virtualZoneCompostionAdapters;
        private List<LogTypeAdapter> logTypeAdapters;
        private List<VirtualZoneAdapter> virtualZoneAdapters;
        private List<VirtualVariableAdapter> virtualVariableAdapters;
        private string userText;
        private bool userMatchCase;
        private string personText;
        private bool personMatchCase;
        private string logTypeText;
        private bool logTypeMatchCase;
        private NAppObjectsTree tree;
        /// <summary>
        /// The category switches and their expander states. NewObject writes the switch fields
        /// directly from the Filter's Show flags, so the property setters and their
        /// RecreateLogTypes calls don't run before the adapters exist.
        /// </summary>
        private bool hasDevices;
        private bool devicesExpanded;
        private bool hasPersons;
        private bool personsExpanded;
        private bool hasVirtualZones;
        private bool virtualZoneExpanded;
        private bool hasUsers;
        private bool usersExpanded;
        private bool hasApplication;
        private bool hasVirtualVariables;
        private bool virtualVariableExpanded;
        /// <summary>
        /// Source lists handed to the constructor. Only the constructor assigns them, except that
        /// InitializeCompositePersons replaces a null composite list with an empty one and
        /// GetVirtualZoneComposition can fetch the composition list.
        /// </summary>
        private List<Person> persons;
        private List<CompositePerson> compositePersons;
        private List<User> users;
        private IEnumerable<NumericVariableBase> variableList;
        private List<Panel> panelsList;
        private List<VirtualZoneComposition> virtualZoneCompositionList;
        /// <summary>
        /// Set from ClientSide.Instance.CurrentAppObjects in InitializeDevices. This is what the
        /// device tree is built from.
        /// </summary>
        public List<AppObject> devices;
        private TreeNode<AppObjectNode> appObjectsTreeNode;
        private string devSearch;
        /// <summary>
        /// True when the Filter had no name at construction. A new filter starts with every
        /// available item's id added to its included lists, so everything begins checked.
        /// </summary>
        private bool IsNew;
        private Filter filter;
        private DeviceTreeBuilder<AppObjectNode> _treeBuilder;
        private TreeNodeView<AppObjectNode> _view;

        public TreeNode<AppObjectNode> AppObjectsTreeNode
        {
            get { return appObjectsTreeNode; }
            set { SetProperty(ref appObjectsTreeNode, value); }
        }

        public string DeviceSearch
        {
            get { return devSearch; }
            set { SetProperty(ref devSearch, value); }
        }

        /// <summary>
        /// Cancellation token that CheckIfCancel polls between the initialization steps in
        /// NewObject.
        /// </summary>
        public CancellationToken Token { get; set; }

        /// <summary>
        /// Stores the lists and runs NewObject. If the token is cancelled during setup,
        /// ThrowIfCancellationRequested throws OperationCanceledException out of the constructor
        /// and no view model is returned.
        /// </summary>
        public FilterWindowViewModel(Filter filter, CancellationToken t, List<Person> p, List<CompositePerson> cp, List<User> u, IEnumerable<NumericVariableBase> v, List<Panel> pan,
            List<VirtualZoneComposition> vzc)
        {
            this.Token = t;
            this.Filter = filter;
            persons = p;
            compositePersons = cp;
            users = u;
            variableList = v;
            panelsList = pan;
            virtualZoneCompositionList = vzc;

            NewObject();
        }

        /// <summary>
        /// Throws OperationCanceledException when cancellation was requested, and does nothing
        /// otherwise.
        /// </summary>
        public void CheckIfCancel()
        {
            if (Token.IsCancellationRequested)
            {
                Token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Prepares a new or an existing Filter, seeds the category switches, builds every adapter
        /// list and collection view, then creates the commands.
        /// </summary>
        void NewObject()
        {
            // A null name marks a new filter. It gets a fresh id from Kernel, and for id 42 the
            // name becomes the Texts.Filter text followed by " 42".
            if (Filter.Name == null)
            {
                Filter.Id = Kernel.GetNewId();
                Filter.Name = string.Format("{0} {1}", Texts.Filter, Filter.Id);
                IsNew = true;
            }
            else
            {
                IsNew = false;
            }
            DeviceSearch = "";
            hasDevices = Filter.ShowDevices;
            hasUsers = Filter.ShowUsers;
            hasPersons = Filter.ShowAC;
            hasApplication = Filter.ShowApplications;
            hasVirtualZones = Filter.ShowVirtualZones;
            hasVirtualVariables = Filter.ShowVirtualVariables;

            // The order matters. InitializePersons looks up each person's device in
            // deviceAdapters, and InitializeLogTypes runs RecreateLogTypes, which needs
            // deviceAdapters and the Persons view.
            CheckIfCancel();
            InitializeDevices();
            CheckIfCancel();
            InitializeUsers();
            CheckIfCancel();
            InitializePersons();
            CheckIfCancel();
            InitializeCompositePersons();
            CheckIfCancel();
            InitializeLogTypes();
            CheckIfCancel();
            InitializeVirtualZones();
            CheckIfCancel();
            InitializeCompositonVirtualZone();
            CheckIfCancel();
            InitializeVirtualVariables();
            CheckIfCancel();

            // The person, zone, composition and variable commands get a can-execute predicate that
            // disables them while their adapter list is empty. The device, user and log-type
            // commands have none.
            SelectDevicesCommand = new RelayCommand(CheckAllDevices);
            UnselectDevicesCommand = new RelayCommand(UncheckAllDevices);
            SelectUsersCommand = new RelayCommand(CheckAllUsers);
            UnselectUsersCommand = new RelayCommand(UncheckAllUsers);
            SelectPersonsCommand = new RelayCommand(CheckAllPersons, CanCheckAllPersons);
            UnselectPersonsCommand = new RelayCommand(UncheckAllPersons, CanCheckAllPersons);
            SelectVirtualZonesCommand = new RelayCommand(CheckAllVirtualZones, CanCheckAllVirtualZones);
            UnselectVirtualZonesCommand = new RelayCommand(UncheckVirtualZones, CanCheckAllVirtualZones);
            SelectCompositionsCommand = new RelayCommand(CheckAllCompositions, CanCheckAllCompostions);
            UnselectCompositionsCommand = new RelayCommand(UncheckAllCompositions, CanCheckAllCompostions);
            SelectVirtualVariableCommand = new RelayCommand(CheckAllVirtualVariable, CanCheckAllVirtualVariable);
            UnselectVirtualVariableCommand = new RelayCommand(UncheckVirtualVariable, CanCheckAllVirtualVariable);
            SelectLogTypesCommand = new RelayCommand(CheckAllLogs);
            UnselectLogTypesCommand = new RelayCommand(UncheckAllLogs);
        }

        public Filter Filter
        {
            get { return filter; }
            set { SetProperty(ref filter, value); }
        }

        public override string ToString()
        {
            return Filter.Name;
        }

        #region Properties

        /// <summary>
        /// When SetProperty reports a change, the device section expands when turned on and
        /// collapses when turned off, and the log-type list is rebuilt to add or drop device log
        /// types. The user, zone, variable and person switches below follow the same pattern.
        /// </summary>
        public bool HasDevices
        {
            get { return hasDevices; }
            set
            {
                if (SetProperty(ref hasDevices, value))
                {
                    DevicesExpanded = hasDevices;
                    RecreateLogTypes();
                }
            }
        }

        public bool DevicesExpanded
        {
            get { return devicesExpanded; }
            set { SetProperty(ref devicesExpanded, value); }
        }

        public bool HasUsers
        {
            get { return hasUsers; }
            set
            {
                if (SetProperty(ref hasUsers, value))
                {
                    UsersExpanded = hasUsers;
                    RecreateLogTypes();
                }
            }
        }

        public bool HasVirtualZones
        {
            get { return hasVirtualZones; }
            set
            {
                if (SetProperty(ref hasVirtualZones, value))
                {
                    VirtualZoneExpanded = hasVirtualZones;
                    RecreateLogTypes();
                }
            }
        }

        public bool VirtualZoneExpanded
        {
            get { return virtualZoneExpanded; }
            set { SetProperty(ref virtualZoneExpanded, value); }
        }

        public bool HasVirtualVariables
        {
            get { return hasVirtualVariables; }
            set
            {
                if (SetProperty(ref hasVirtualVariables, value))
                {
                    VirtualVariableExpanded = hasVirtualVariables;
                    RecreateLogTypes();
                }
            }
        }

        public bool VirtualVariableExpanded
        {
            get { return virtualVariableExpanded; }
            set { SetProperty(ref virtualVariableExpanded, value); }
        }

        public bool UsersExpanded
        {
            get { return usersExpanded; }
            set { SetProperty(ref usersExpanded, value); }
        }

        public bool HasPersons
        {
            get { return hasPersons; }
            set
            {
                if (SetProperty(ref hasPersons, value))
                {
                    PersonsExpanded = hasPersons;
                    RecreateLogTypes();
                }
            }
        }

        public bool PersonsExpanded
        {
            get { return personsExpanded; }
            set { SetProperty(ref personsExpanded, value); }
        }

        /// <summary>
        /// Has no expander and only changes which application log types RecreateLogTypes includes.
        /// </summary>
        public bool HasApplication
        {
            get { return hasApplication; }
            set
            {
                if (SetProperty(ref hasApplication, value))
                {
                    RecreateLogTypes();
                }
            }
        }

        /// <summary>
        /// Reads and writes straight through to Filter.Name and raises the change by hand, because
        /// the value is not held in a backing field here.
        /// </summary>
        public string Name
        {
            get
            {
                return Filter.Name;
            }
            set
            {
                Filter.Name = value;
                OnPropertyChanged("Name");
            }
        }

        #endregion
        /// <summary>
        /// True only when at least one log-type adapter exists. RecreateLogTypes raises its change
        /// notification after each rebuild.
        /// </summary>
        public bool HasLogTypes
        {
            get { return logTypeAdapters != null && logTypeAdapters.Count != 0 ? true : false; }
        }
        #region Properties
        /// <summary>
        /// Default views over the adapter lists, each assigned once by its initializer through
        /// CollectionViewSource.GetDefaultView. Enumerating a view yields only the items that pass
        /// its Filter predicate.
        /// </summary>
        public ICollectionView CompositionZones
        {
            get;
            private set;
        }

        public ICollectionView VirtualZones
        {
            get;
            private set;
        }

        public ICollectionView Users
        {
            get;
            private set;
        }

        public ICollectionView Persons
        {
            get;
            private set;
        }

        public ICollectionView CompositePersons
        {
            get;
            private set;
        }

        public ICollectionView LogTypes
        {
            get;
            private set;
        }

        public ICollectionView VirtualVariables
        {
            get;
            private set;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Select-all and unselect-all commands, one pair per category. NewObject assigns them
        /// after all views exist.
        /// </summary>
        public RelayCommand SelectDevicesCommand
        {
            get;
            private set;
        }

        public RelayCommand UnselectDevicesCommand
        {
            get;
            private set;
        }

        public RelayCommand SelectUsersCommand
        {
            get;
            private set;
        }

        public RelayCommand UnselectUsersCommand
        {
            get;
            private set;
        }

        public RelayCommand SelectPersonsCommand
        {
            get;
            private set;
        }

        public RelayCommand UnselectPersonsCommand
        {
            get;
            private set;
        }

        public RelayCommand SelectVirtualZonesCommand
        {
            get;
            private set;
        }

        public RelayCommand UnselectVirtualZonesCommand
        {
            get;
            private set;
        }

        public RelayCommand SelectVirtualVariableCommand
        {
            get;
            private set;
        }

        public RelayCommand UnselectVirtualVariableCommand
        {
            get;
            private set;
        }

        public RelayCommand SelectCompositionsCommand
        {
            get;
            private set;
        }

        public RelayCommand UnselectCompositionsCommand
        {
            get;
            private set;
        }

        public RelayCommand SelectLogTypesCommand
        {
            get;
            private set;
        }

        public RelayCommand UnselectLogTypesCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Builds the device tree from devices with an AppObjectNodeFactory and stores it in
        /// AppObjectsTreeNode. It then adapts each child of the root and recurses through
        /// InitDeviceAdapterChild. The root node itself gets no adapter.
        /// </summary>
        void InitDeviceAdapers()
        {
            AppObjectNodeFactory avp = new AppObjectNodeFactory(true, null);
            _treeBuilder = new DeviceTreeBuilder<AppObjectNode>(avp);
            _treeBuilder.AddRange(devices);
			AppObjectsTreeNode = _treeBuilder.ToTree();
			foreach (var item in AppObjectsTreeNode.Children)
			{
				item.Value.HasCheckUncheckAll = true;
				// A node starts checked when its object id is in IncludedDeviceIds. The adapter
				// records the parent node's DeviceElementId as its parent id, which FilterPersons
				// later matches against a person's device.
				bool check = filter.IncludedDeviceIds.Contains(item.Value.AppObject.Id);
				DeviceAdapter deviceAdapter = new DeviceAdapter(item.Value.AppObject, check, item.Parent.Value.DeviceElementId);
				item.Value.IsChecked = check;
				deviceAdapters.Add(deviceAdapter);
				InitDeviceAdapterChild(item);
			}
		}
		/// <summary>
		/// Depth-first recursion that gives every descendant an adapter, the same checked state
		/// rule, and the select-all toggle. Leaves add nothing further.
		/// </summary>
		void InitDeviceAdapterChild(TreeNode<AppObjectNode> item)
		{
			if (item.HasChildren)
			{
				foreach (var child in item.Children)
				{
					child.Value.HasCheckUncheckAll = true;
					bool check = filter.IncludedDeviceIds.Contains(child.Value.AppObject.Id);
					DeviceAdapter childDeviceAdapter = new DeviceAdapter(child.Value.AppObject, check, child.Parent.Value.DeviceElementId);
					child.Value.IsChecked = check;
					deviceAdapters.Add(childDeviceAdapter);
					InitDeviceAdapterChild(child);
				}
			}
		}

		/// <summary>
		/// Collects the AppObject of every checked tree node, walking each enumerated node and all
		/// its descendants. A node reached more than once is added more than once.
		/// </summary>
		public List<AppObject> GetCheckedObjects()
		{
			List<AppObject> list = new List<AppObject>();
			foreach (var item in AppObjectsTreeNode)
			{
				SelectParentAndCheckChildren(list, item);
			}
			return list;
		}

		private void SelectParentAndCheckChildren(List<AppObject> list, TreeNode<AppObjectNode> parent)
		{
			// IsChecked is a nullable bool and .Value is read directly, so every visited node must
			// have a non-null checked state. Otherwise this throws InvalidOperationException.
			if (parent.Value.IsChecked.Value)
			{
				list.Add(parent.Value.AppObject);
			}
			foreach (var item in parent.Children)
			{
				SelectParentAndCheckChildren(list, item);
			}
		}
		/// <summary>
		/// Loads the current app objects and rebuilds deviceAdapters. With no objects the list
		/// stays empty and no tree is built. A new filter first includes every device id, so every
		/// node starts checked.
		/// </summary>
		private void InitializeDevices()
        {
            devices = ClientSide.Instance.CurrentAppObjects;
            deviceAdapters = new List<DeviceAdapter>();
            if (IsNew && devices != null)
            {
                Filter.IncludedDeviceIds.AddRange(devices.Select(x => x.Id));
            }
            if (devices != null)
            {
                InitDeviceAdapers();
            }
        }

        /// <summary>
        /// Marks a wheel event as handled and raises a copy of it on the sender's parent element,
        /// so the scroll reaches the enclosing container. The sender must be a Control whose parent
        /// is a UIElement.
        /// </summary>
        void element_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((System.Windows.Controls.Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }


        /// <summary>
        /// Flattens the VirtualZone elements of every panel into display entries that carry the
        /// panel and the zone name. With no panels it returns an empty list, never null.
        /// </summary>
        private List<DisplayElementWithPanelName> displayVirtualZoneList()
        {
            List<DisplayElementWithPanelName> displayElementsList = new List<DisplayElementWithPanelName>();
            if (this.panelsList != null)
            {
                foreach (Panel panel in this.panelsList)
                {
                    foreach (var virtualZone in panel.GetElementsOfType<VirtualZone>())
                    {
                        displayElementsList.Add(new DisplayElementWithPanelName(virtualZone, panel,
                          virtualZone.Name));
                    }
                }
            }

            return displayElementsList;
        }

        /// <summary>
        /// Builds one adapter per zone composition, checked when its id is in
        /// IncludedVirtualZoneCompositionIds. With no composition list the view is built over an
        /// empty list.
        /// </summary>
        private void InitializeCompositonVirtualZone()
        {
            virtualZoneCompostionAdapters = new List<VirtualZoneCompositionAdapter>();
            if (virtualZoneCompositionList != null)
            {
                if (IsNew)
                {
                    Filter.IncludedVirtualZoneCompositionIds.AddRange(virtualZoneCompositionList.Select(x => x.Id));
                }
                foreach (VirtualZoneComposition virtualZoneComposition in this.virtualZoneCompositionList)
                {
                    var check = Filter.IncludedVirtualZoneCompositionIds.Contains(virtualZoneComposition.Id);
                    VirtualZoneCompositionAdapter vZoneCompositionAdapter = new VirtualZoneCompositionAdapter(virtualZoneComposition, check);
                    this.virtualZoneCompostionAdapters.Add(vZoneCompositionAdapter);
                }
            }
            this.CompositionZones = CollectionViewSource.GetDefaultView(this.virtualZoneCompostionAdapters);
        }

        /// <summary>
        /// Fetches compositions through MessagesSender only when no list was supplied, so a list
        /// passed to the constructor is kept.
        /// </summary>
        private void GetVirtualZoneComposition()
        {
            if (this.virtualZoneCompositionList == null)
            {
                this.virtualZoneCompositionList = MessagesSender.Instance.GetVirtualZoneCompositions();
            }
        }

        /// <summary>
        /// Zone adapters are keyed by DisplayElementId, which is the id stored in
        /// IncludedVirtualZonesIds and written back by SaveVirtualZones.
        /// </summary>
        private void InitializeVirtualZones()
        {
            List<DisplayElementWithPanelName> displayElementsList = displayVirtualZoneList();
            if (IsNew)
            {
                Filter.IncludedVirtualZonesIds.AddRange(displayElementsList.Select(x => x.DisplayElementId));
            }
            this.virtualZoneAdapters = new List<VirtualZoneAdapter>();
            if (displayElementsList != null)
            {
                foreach (var virtualZone in displayElementsList)
                {
                    var check = Filter.IncludedVirtualZonesIds.Contains(virtualZone.DisplayElementId);
                    VirtualZoneAdapter virtualZoneAdapter = new VirtualZoneAdapter(virtualZone, check);
                    this.virtualZoneAdapters.Add(virtualZoneAdapter);
                }
            }
            this.VirtualZones = CollectionViewSource.GetDefaultView(this.virtualZoneAdapters);
        }

        /// <summary>
        /// Same pattern as the other categories. A new filter includes every variable id, and each
        /// adapter is checked when its id is in IncludedVirtualVariableIds.
        /// </summary>
        private void InitializeVirtualVariables()
        {
            this.virtualVariableAdapters = new List<VirtualVariableAdapter>();
            if (this.variableList != null)
            {
                if (IsNew)
                {
                    Filter.IncludedVirtualVariableIds.AddRange(variableList.Select(x => x.Id));
                }
                foreach (var variable in variableList)
                {
                    var check = Filter.IncludedVirtualVariableIds.Contains(variable.Id);
                    VirtualVariableAdapter virtualVariableAdapter = new VirtualVariableAdapter(variable, check);
                    this.virtualVariableAdapters.Add(virtualVariableAdapter);
                }
            }
            this.VirtualVariables = CollectionViewSource.GetDefaultView(this.virtualVariableAdapters);
        }

        /// <summary>
        /// The view must exist before RecreateLogTypes runs, because FillEventKinds refreshes it.
        /// The sort on Name keeps the list alphabetical even though adapters are added in
        /// EventsTypesAndColors order.
        /// </summary>
        private void InitializeLogTypes()
        {
            this.logTypeAdapters = new List<LogTypeAdapter>();
            LogTypes = CollectionViewSource.GetDefaultView(this.logTypeAdapters);
            LogTypes.Filter = FilterLogTypes;
            LogTypes.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            RecreateLogTypes();
        }

        /// <summary>
        /// A null user list leaves the view empty. FilterUsers then narrows the view by the user
        /// search text.
        /// </summary>
        private void InitializeUsers()
        {
            userAdapters = new List<UserAdapter>();
            if (users != null)
            {
                if (IsNew)
                {
                    Filter.IncludedUserIds.AddRange(users.Select(x => x.Id));
                }
                foreach (var item in users)
                {
                    var check = Filter.IncludedUserIds.Contains(item.Id);
                    UserAdapter userAdapter = new UserAdapter(item, check);
                    userAdapters.Add(userAdapter);
                }
            }
            Users = CollectionViewSource.GetDefaultView(userAdapters);
            Users.Filter = FilterUsers;
        }

        /// <summary>
        /// Each person is linked to the device adapter whose element id equals
        /// ConditionViewModel.GetSystemId for that person. An id of zero or less, or no match,
        /// leaves the device null, and FilterPersons then always hides that person.
        /// </summary>
        private void InitializePersons()
        {
            personAdapters = new List<PersonAdapter>();

            var stopWatch = new Stopwatch();
            stopWatch.Start();


            if (IsNew)
            {
                Filter.IncludedPersonIds.AddRange(persons.Select(x => x.Id));
            }
            foreach (Person p in persons)
            {
                bool check = filter.IncludedPersonIds.Contains(p.Id);
                long deviceId = ConditionViewModel.GetSystemId(p);
                AppObject device = deviceId > 0 ? deviceAdapters.Where(e => e.Element.Id == deviceId).Select(e => e.Element).FirstOrDefault() : null;
                PersonAdapter personAdapter = new PersonAdapter(p, device, check);
                personAdapters.Add(personAdapter);
            }
            // Writes the elapsed milliseconds of the adapter loop to the console, then restarts
            // the stopwatch.
            Console.WriteLine("start reading persons " + stopWatch.ElapsedMilliseconds);
            stopWatch.Restart();

            Persons = CollectionViewSource.GetDefaultView(personAdapters);
            Persons.Filter = FilterPersons;

            // Persons are grouped in the view by their DeviceName property.
            Persons.GroupDescriptions.Add(new PropertyGroupDescription("DeviceName"));
        }

        /// <summary>
        /// Composite persons share IncludedPersonIds with plain persons, so a composite is checked
        /// when its id appears there. A null source list becomes an empty one.
        /// </summary>
        private void InitializeCompositePersons()
        {
            if (compositePersons == null)
            {
                compositePersons = new List<CompositePerson>();
            }
            compositePersonAdapters = compositePersons.Select(p => new CompositePersonAdapter(p, Filter.IncludedPersonIds.Contains(p.Id))).ToList();
            CompositePersons = CollectionViewSource.GetDefaultView(compositePersonAdapters);
            CompositePersons.Filter = FilterCompositePersons;
        }

        /// <summary>
        /// Re-runs FilterPersons on every person, because person visibility depends on which
        /// devices are checked.
        /// </summary>
        private void RefreshPerson()
        {
            Persons.Refresh();
        }

        /// <summary>
        /// Gathers every log type allowed by the enabled categories into one set. Device log types
        /// come only from checked device adapters, and every other category contributes its fixed
        /// PossibleLogTypesList. FillEventKinds then syncs the Filter's event kinds to this set,
        /// and the person view is refreshed as well.
        /// </summary>
        public void RecreateLogTypes()
        {
            HashSet<LogType> types = new HashSet<LogType>();
            if (HasDevices)
            {
                FillElementLogTypes(types);
            }
            if (HasUsers)
            {
                FillLogTypes(types, UserLog.PossibleLogTypesList);
            }
            if (HasPersons)
            {
                FillLogTypes(types, ACLog.PossibleLogTypesList);
            }
            if (HasApplication)
            {
                FillLogTypes(types, AppLog.PossibleLogTypesList);
            }
            if (HasVirtualZones)
            {
                FillLogTypes(types, VirtualZoneLog.PossibleLogTypesList);
            }
            if (HasVirtualVariables)
            {
                FillLogTypes(types, VirtualVariableLog.PossibleLogTypesList);
            }
            FillEventKinds(types);
            RefreshPerson();
            OnPropertyChanged("HasLogTypes");
        }

        /// <summary>
        /// Adds the PossibleLogTypes of each checked device adapter to the set. Unchecked devices
        /// contribute nothing, so with no device checked, device log types drop out.
        /// </summary>
        private void FillElementLogTypes(HashSet<LogType> types)
        {
            foreach (var device in deviceAdapters)
            {
				if (device.IsChecked)
				{
                    List<LogType> logTypes = device.Element.PossibleLogTypes.ToList();
                    if (logTypes != null)
                    {
                        foreach (LogType logType in logTypes)
                        {
                            if (!types.Contains(logType))
                            {
                                types.Add(logType);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds every type in the array to the set. The Contains check only skips duplicates the
        /// HashSet would ignore anyway.
        /// </summary>
        private void FillLogTypes(HashSet<LogType> types, LogType[] possibleTypes)
        {
            foreach (LogType item in possibleTypes)
            {
                if (!types.Contains(item))
                {
                    types.Add(item);
                }
            }
        }

        /// <summary>
        /// Walks every LogType enum value. An entry is added, enabled, when the type is in the set
        /// and has no entry, and an entry is removed when its type is not in the set. Existing
        /// entries keep their settings. With set {A, B} and entries {B, C}, B stays, C is removed
        /// and A is appended. The log-type adapters are then rebuilt from the resulting list.
        /// </summary>
        private void FillEventKinds(HashSet<LogType> types)
        {
            foreach (LogType logType in Enum.GetValues(typeof(LogType)))
            {
                // The null list is replaced inside the loop so that the lookup below always has a
                // list to search.
                if (Filter.EventsTypesAndColors == null)
                {
                    Filter.EventsTypesAndColors = new List<EvkindColor>();
                }
                EvkindColor evkind = Filter.EventsTypesAndColors.
                    Where(e => e.Kind == logType).FirstOrDefault();
                if (evkind == null)
                {
                    if (types.Contains(logType))
                    {
                        Filter.EventsTypesAndColors.Add(new EvkindColor(logType, true));
                    }
                }
                else
                {
                    if (!types.Contains(logType))
                    {
                        Filter.EventsTypesAndColors.Remove(evkind);
                    }
                }
            }
            logTypeAdapters.Clear();
			foreach (EvkindColor item in Filter.EventsTypesAndColors)
			{
				LogTypeAdapter x = new LogTypeAdapter(item);
				logTypeAdapters.Add(x);
            }
            LogTypes.Refresh();
        }

        /// <summary>
        /// Rejects anything that is not a UserAdapter and shows every user while the search text is
        /// empty. During a search a user with an empty name is hidden, and otherwise the name must
        /// contain the text, honouring the match-case flag.
        /// </summary>
        private bool FilterUsers(object item)
        {
            if (!(item is UserAdapter))
            {
                return false;
            }
            if (String.IsNullOrEmpty(userText))
            {
                return true;
            }
            UserAdapter user = (UserAdapter)item;
            if (String.IsNullOrEmpty(user.Name))
            {
                return false;
            }
            return user.Name.StringContains(userText, userMatchCase);
        }

        /// <summary>
        /// A person is visible only when some checked device adapter's ParentId equals the person's
        /// device id, and, during a search, the person's name contains the search text. A person
        /// with no device is never visible.
        /// </summary>
        private bool FilterPersons(object item)
        {
            if (!(item is PersonAdapter))
            {
                return false;
            }
            PersonAdapter person = (PersonAdapter)item;
            bool selected = deviceAdapters.Any(x => person.Device != null && x.ParentId == person.Device.Id && x.IsChecked);

            if (selected)
            {
                if (string.IsNullOrEmpty(personText))
                {
                    return true;
                }

                if (String.IsNullOrEmpty(person.Name))
                {
                    return false;
                }
                return person.Name.StringContains(personText, personMatchCase);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Composite persons are not tied to devices and are filtered only by the shared person
        /// search text and match-case flag.
        /// </summary>
        private bool FilterCompositePersons(object item)
        {
            if (!(item is CompositePersonAdapter))
            {
                return false;
            }
            if (String.IsNullOrEmpty(personText))
            {
                return true;
            }
            return ((CompositePersonAdapter)item).Name.StringContains(personText, personMatchCase);
        }

        /// <summary>
        /// Same rules as FilterUsers, applied to log-type names with their own search text and
        /// match-case flag.
        /// </summary>
        private bool FilterLogTypes(object item)
        {
            if (!(item is LogTypeAdapter))
            {
                return false;
            }
            if (String.IsNullOrEmpty(logTypeText))
            {
                return true;
            }
            LogTypeAdapter logType = (LogTypeAdapter)item;
            if (String.IsNullOrEmpty(logType.Name))
            {
                return false;
            }
            return logType.Name.StringContains(logTypeText, logTypeMatchCase);
        }

		/// <summary>
		/// Sets the node's checked state from whether its object id appears in IncludedDeviceIds,
		/// then repeats this for every descendant. It never writes IncludedDeviceIds.
		/// </summary>
		private void SetFilterRecurency(TreeNode<AppObjectNode> node)
		{
			node.Value.IsChecked = Filter.IncludedDeviceIds.Cast<long>().Where(id => id == node.Value.AppObject.Id).Count() > 0;
			if (node.HasChildren)
			{
				foreach (var item in node.Children)
				{
					SetFilterRecurency(item);
				}
			}
		}

		/// <summary>
		/// Pushes IncludedDeviceIds onto every node reached from the tree root, so the tree's
		/// checked state matches the id list.
		/// </summary>
		public void SetFilter()
		{
			foreach (var item in AppObjectsTreeNode)
			{
				SetFilterRecurency(item);
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Checks every device adapter and rewrites IncludedDeviceIds with all their ids. This must
		/// happen before SetFilter, which reads that list to check the tree nodes. The log types
		/// are rebuilt last so they include every device's log types.
		/// </summary>
		private void CheckAllDevices(object paramter)
        {
            Check(deviceAdapters, true);
			Filter.IncludedDeviceIds.Clear();
			foreach (var item in deviceAdapters)
			{
				Filter.IncludedDeviceIds.Add(item.Element.Id);
			}
            SetFilter();
            RecreateLogTypes();
        }

        /// <summary>
        /// Clears the adapters and the id list, unchecks every tree node, and rebuilds log types,
        /// which drops all device log types.
        /// </summary>
        private void UncheckAllDevices(object parameter)
        {
			Check(deviceAdapters, false);
			Filter.IncludedDeviceIds.Clear();
			SetFilter();
            RecreateLogTypes();
        }

        /// <summary>
        /// Passes the view rather than the list, so select-all and unselect-all touch only the
        /// users currently shown by the search filter. The other category commands below follow the
        /// same rule.
        /// </summary>
        private void CheckAllUsers(object parameter)
        {
            Check<UserAdapter>(Users, true);
        }

        private void UncheckAllUsers(object parameter)
        {
            Check<UserAdapter>(Users, false);
        }

        /// <summary>
        /// Enables the person commands only when at least one plain person adapter exists, whatever
        /// the composite count.
        /// </summary>
        private bool CanCheckAllPersons(object parameter)
        {
            return this.personAdapters.Count > 0;
        }

        private bool CanCheckAllVirtualZones(object parameter)
        {
            return this.virtualZoneAdapters.Count > 0;
        }

        private bool CanCheckAllCompostions(object parameter)
        {
            return this.virtualZoneCompostionAdapters.Count > 0;
        }

        private bool CanCheckAllVirtualVariable(object parameter)
        {
            return this.virtualVariableAdapters.Count > 0;
        }

        private void CheckAllCompositions(object parameter)
        {
            Check<VirtualZoneCompositionAdapter>(CompositionZones, true);
        }

        private void UncheckAllCompositions(object parameter)
        {
            Check<VirtualZoneCompositionAdapter>(CompositionZones, false);
        }

        private void CheckAllVirtualZones(object parameter)
        {
            Check<VirtualZoneAdapter>(VirtualZones, true);
        }

        private void UncheckVirtualZones(object parameter)
        {
            Check<VirtualZoneAdapter>(VirtualZones, false);
        }

        /// <summary>
        /// Applies to both visible plain persons and visible composite persons, because they share
        /// one section and one search box.
        /// </summary>
        private void CheckAllPersons(object parameter)
        {
            Check<PersonAdapter>(Persons, true);
            Check<CompositePersonAdapter>(CompositePersons, true);
        }

        private void UncheckAllPersons(object parameter)
        {
            Check<PersonAdapter>(Persons, false);
            Check<CompositePersonAdapter>(CompositePersons, false);
        }

        private void CheckAllVirtualVariable(object parameter)
        {
            Check<VirtualVariableAdapter>(VirtualVariables, true);
        }

        private void UncheckVirtualVariable(object parameter)
        {
            Check<VirtualVariableAdapter>(VirtualVariables, false);
        }

        private void CheckAllLogs(object parameter)
        {
            Check<LogTypeAdapter>(LogTypes, true);
        }

        private void UncheckAllLogs(object parameter)
        {
            Check<LogTypeAdapter>(LogTypes, false);
        }

        /// <summary>
        /// Chooses the search state by the sending box's Name. Any other name is ignored. The
        /// person box drives two views, so both share personText and personMatchCase.
        /// </summary>
        public void OnSearchRequest(object sender, SearchEventArgs e)
        {
            SearchTextBox searchBox = sender as SearchTextBox;
            if (searchBox.Name.Equals("userSearchBox"))
            {
                OnSearch(searchBox, e, ref userText, ref userMatchCase, Users);
            }
            else if (searchBox.Name.Equals("personSearchBox"))
            {
                OnSearch(searchBox, e, ref personText, ref personMatchCase, Persons);
                OnSearch(searchBox, e, ref personText, ref personMatchCase, CompositePersons);
            }
            else if (searchBox.Name.Equals("logTypeSearchBox"))
            {
                OnSearch(searchBox, e, ref logTypeText, ref logTypeMatchCase, LogTypes);
            }
        }

        /// <summary>
        /// The text and match-case flag are passed by ref so this method updates the field the
        /// caller chose. Refresh re-runs the view's Filter predicate. Clearing sets the text to
        /// null, which shows every item and leaves the match-case flag unchanged.
        /// </summary>
        private void OnSearch(SearchTextBox searchBox, SearchEventArgs e, ref string text, ref bool matchCase, ICollectionView view)
        {
            switch (e.Operation)
            {
                case SearchOperation.Search:
                    text = e.Text;
                    matchCase = e.MatchCase;
                    view.Refresh();
                    searchBox.CompleteSearch();
                    break;
                case SearchOperation.ClearSearch:
                    text = null;
                    view.Refresh();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds every included-id list from the adapters' checked states, copies the category
        /// switches into the Show flags, and returns the same Filter instance that was edited in
        /// place.
        /// </summary>
        internal Filter SaveFilter()
        {
            SaveDevices();
            SaveUsers();
            SavePersons();
            SaveVirtualZones();
            SaveVirtualZoneComposition();
            SaveVirtualVariables();

            Filter.ShowDevices = HasDevices;
            Filter.ShowUsers = HasUsers;
            Filter.ShowAC = HasPersons;
            Filter.ShowApplications = HasApplication;
            Filter.ShowVirtualZones = HasVirtualZones;
            Filter.ShowVirtualVariables = HasVirtualVariables;

            return Filter;
        }

        /// <summary>
        /// Reads the checked state from deviceAdapters, not from the tree nodes, and keeps only the
        /// ids of checked adapters.
        /// </summary>
        private void SaveDevices()
        {
            Filter.IncludedDeviceIds.Clear();
            foreach (var item in deviceAdapters)
            {
                if (item.IsChecked)
                {
                    Filter.IncludedDeviceIds.Add(item.Element.Id);
                }
            }
        }

        private void SaveVirtualZones()
        {
            Filter.IncludedVirtualZonesIds.Clear();
            foreach (var item in virtualZoneAdapters)
            {
                if (item.IsChecked)
                {
                    Filter.IncludedVirtualZonesIds.Add(item.Element.DisplayElementId);
                }
            }
        }

        private void SaveVirtualZoneComposition()
        {
            Filter.IncludedVirtualZoneCompositionIds.Clear();
            foreach (var item in virtualZoneCompostionAdapters)
            {
                if (item.IsChecked)
                {
                    Filter.IncludedVirtualZoneCompositionIds.Add(item.Element.Id);
                }
            }
        }

        private void SaveUsers()
        {
            Filter.IncludedUserIds.Clear();
            foreach (var item in userAdapters)
            {
                if (item.IsChecked)
                {
                    Filter.IncludedUserIds.Add(item.Element.Id);
                }
            }
        }

        /// <summary>
        /// Plain person ids are written first and composite ids are appended after them, into the
        /// same IncludedPersonIds list.
        /// </summary>
        private void SavePersons()
        {
            Filter.IncludedPersonIds.Clear();
            foreach (var item in personAdapters)
            {
                if (item.IsChecked)
                {
                    Filter.IncludedPersonIds.Add(item.Element.Id);
                }
            }
            foreach (var item in compositePersonAdapters)
            {
                if (item.IsChecked)
                {
                    Filter.IncludedPersonIds.Add(item.Element.Id);
                }
            }
        }

        private void SaveVirtualVariables()
        {
            Filter.IncludedVirtualVariableIds.Clear();
            foreach (var item in virtualVariableAdapters)
            {
                if (item.IsChecked)
                {
                    Filter.IncludedVirtualVariableIds.Add(item.Element.Id);
                }
            }
        }

        #endregion

        #region static helpers
        /// <summary>
        /// List overload: sets the checked state on every item, including items a view would hide.
        /// </summary>
        private static void Check<T>(List<T> items, bool value) where T : CheckableBase
        {
            foreach (var item in items)
            {
                item.IsChecked = value;
            }
        }

        /// <summary>
        /// View overload: casts each enumerated item to T, so the view must contain only T items or
        /// an InvalidCastException is thrown.
        /// </summary>
        private static void Check<T>(IEnumerable items, bool value) where T : CheckableBase
        {
            foreach (var item in items)
            {
                ((T)item).IsChecked = value;
            }
        }
        #endregion
    }
}
