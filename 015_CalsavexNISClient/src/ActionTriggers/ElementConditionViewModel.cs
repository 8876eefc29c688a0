/*
 * Edits a trigger condition based on device elements. The user checks devices in a tree and picks
 * either a log type, optionally narrowed to a person or a damage, or a state. GetConditions then
 * turns each checked device into a condition token, with the selected operator placed between the
 * tokens. Tree nodes are hidden by the search text and by whether their device supports the
 * current choice. While nothing is chosen yet, checking devices narrows the log or state list to
 * the features that all checked devices share. Check changes reach that narrowing through
 * ProcessPropertyChange, which _ignoreChanges mutes during bulk edits, and ChangePolonView
 * rebuilds the tree in zone or line layout while keeping check marks by element id.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Helpers;
using Calsavex.NIS.Client.Actions.DevLogConfigurationCtrl;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.DeviceTrouble;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using Utilities.ExtensionMethods;

namespace Calsavex.NIS.Client.ActionTriggers
{
    /// <summary>
    /// Relies on the base class for SelectedTrigger, SelectedOperator, GetTupleFromList and the
    /// property-change plumbing. FilterAvaliableOptions dereferences SelectedTrigger, so it must be
    /// set before any device check is processed.
    /// </summary>
    class ElementConditionViewModel : ConditionViewModelBase
    {
        #region members
        /// <summary>
        /// Replaced by ChangePolonView whenever the layout changes, so every member reads this
        /// field instead of caching its nodes.
        /// </summary>
        private TreeNodeView<AppObjectAdapter> _treeView;
        private string _searchedText;
        private bool _matchCase;
        private Tuple<LogCategory, string> _selectedCategory;
        private Tuple<Logs.Enum.LogType, string> _selectedLog;
        private Tuple<string, string> _selectedDamage;
        private List<Tuple<string, string>> _rawDamages;
        private List<AppObject> _appObjects;
        private List<Tuple<Logs.Enum.LogType, string>> _rawLogs;
        private List<Tuple<State, string>> _rawStates;
        /// <summary>
        /// These key sets back the Filter predicates of the Logs, Categories, States and Damages
        /// views. A tuple is shown only while its Item1 is in the matching set.
        /// </summary>
        private HashSet<Logs.Enum.LogType> _logFilter;
        private HashSet<LogCategory> _categoryFilter;
        private HashSet<DorsaTor.Essential.User> _userFilter;
        private HashSet<State> _stateFilter;
        private Tuple<State, string> selectedState;
        private bool _falseToTrue;
        private IIdentifiable _selectedPerson;
        private HashSet<string> _damageFilter;

        /// <summary>
        /// ContainsDamage treats the first _polonLines entries of _rawDamages as tied to line
        /// numbers. A damage at index i applies only to a Polon that has more than i lines.
        /// </summary>
        int _polonLines;
        /// <summary>
        /// Set while code changes many check marks at once, so that ProcessPropertyChange does not
        /// recompute the option filters for every single node.
        /// </summary>
        private bool _ignoreChanges;

        /// <summary>
        /// Cached configuration control. It is created lazily in the getter and replaced through
        /// the setter when a saved condition is loaded.
        /// </summary>
        private Control _deviceLogConfigurationCtrl;

        private List<Person> _persons;
        private List<CompositePerson> _compositePersons;
        private List<Tuple<LogCategory, string>> logCategories;
        private List<DorsaTor.Essential.User> _users;
        #endregion

        public List<UserAdapter> UsersAdapters { get; private set; }

        /// <summary>
        /// The tree filter and all the collection-view filters are wired here, and every key set
        /// starts full, so all logs, states, categories and damages are visible until devices are
        /// checked.
        /// </summary>
        public ElementConditionViewModel(List<AppObject> appObjects, TreeNodeView<AppObjectAdapter> treeView,
            List<Tuple<Logs.Enum.LogType, string>> logs, List<Tuple<State, string>> states, List<Person> persons, 
            List<CompositePerson> compositePersons, List<Tuple<string, string>> damages, int polonLines, List<Tuple<LogCategory, string>> categories, List<DorsaTor.Essential.User> users)
        {
            _users = users;

            UsersAdapters = CreateUserAdapters(users);

            logCategories = categories;

            _searchedText = string.Empty;

            _treeView = treeView;
            // Each tree refresh runs FilterNode on every node, so text search and the current
            // selection both decide which nodes stay visible.
            _treeView.Filter = AppObjectAdapter.GetTreeNodeViewFilter<AppObjectAdapter>(FilterNode);

            _appObjects = appObjects;

            _rawLogs = logs;
            _rawDamages = damages;

            Users = System.Windows.Data.CollectionViewSource.GetDefaultView(users);

            Categories = System.Windows.Data.CollectionViewSource.GetDefaultView(logCategories);
            // CreateFilter collects the Item1 keys of the list. Duplicate keys collapse into one,
            // and a null list yields an empty set that hides every item.
            _categoryFilter = CreateFilter(logCategories);
            Categories.Filter = FilterCategories;
            Logs = System.Windows.Data.CollectionViewSource.GetDefaultView(_rawLogs);
            _logFilter = CreateFilter(_rawLogs);


            _rawStates = states;
            States = System.Windows.Data.CollectionViewSource.GetDefaultView(_rawStates);
            _stateFilter = CreateFilter(_rawStates);
            States.Filter = FilterStates;

            Logs.Filter = FilterLogs;

            Damages = System.Windows.Data.CollectionViewSource.GetDefaultView(_rawDamages);
            _damageFilter = CreateFilter(_rawDamages);
            Damages.Filter = FilterDamages;

            _polonLines = polonLines;

            // A new condition defaults to firing on the false-to-true transition.
            FalseToTrue = true;

            _rawDamages = damages;
            _persons = persons;

            _compositePersons = compositePersons;

            // Only single persons that GetSystemId maps to a non-negative system are offered,
            // followed by every composite person with no filtering.
            Persons = new List<IIdentifiable>();

            Persons.AddRange(FilterPersons(_persons));
            Persons.AddRange(_compositePersons);

            // Every adapter starts out checkable. ResetDeviceFilters, OnTriggerChanged and
            // Uninitialize restore the same state.
            foreach(AppObjectAdapter obj in _treeView.Source.Values)
            {
                obj.CanCheck = true;
            }

            SearchRequestCmd = new RelayCommand<SearchEventArgs>(SearchRequest);

            SetVisiblePolonViewTypeCommand = new RelayCommand(
                          SetVisiblePolonViewType,
                          CanSetVisiblePolonViewType);

            ChangePolonViewTypeCommand = new RelayCommand(
                          ChangePolonView,
                          CanchangePolonView);
            // The view-type selector starts hidden. SetVisiblePolonViewType shows it only for
            // nodes whose element GlobalMethods.IsPolon6000Element accepts.
            PolonViewVisibility = System.Windows.Visibility.Collapsed;

            // "Line view" is offered only when at least one Polon6000Line exists, and "Zone view"
            // is always added after it. The Initialize overloads select index 0, which is
            // therefore the line view whenever it exists.
            if (_appObjects.Any(x => x is Polon6000Line))
            {
                polonViews.Add(Translation.dictionary.Instance["Line view"]);
            }

            polonViews.Add(Translation.dictionary.Instance["Zone view"]);
        }
        /// <summary>
        /// Field initializers run before the constructor body, so this list already exists when the
        /// constructor adds to it.
        /// </summary>
        List<string> polonViews = new List<string>();
        /// <summary>
        /// Pairs each access-control log type with its display text, in the form of tuples the
        /// constructor's logs parameter expects.
        /// </summary>
        public static List<Tuple<Logs.Enum.LogType, string>> CreateLogsAccess()
        {
            var result = new List<Tuple<Logs.Enum.LogType, string>>();

            foreach (Logs.Enum.LogType type in ACLog.PossibleLogTypesList)
            {
                result.Add(new Tuple<Logs.Enum.LogType, string>(type, Log.GetTypeDescription(type)));
            }

            return result;
        }

        /// <summary>
        /// A null or empty user list gives an empty adapter list rather than null.
        /// </summary>
        static List<UserAdapter> CreateUserAdapters(List<DorsaTor.Essential.User> usersList)
        {
            var tmpList = new List<UserAdapter>();

            if (usersList != null && usersList.Count > 0)
            {
                foreach (var user in usersList)
                {
                    tmpList.Add(new UserAdapter(user));
                }

            }
            return tmpList;
        }
        /// <summary>
        /// Category filter predicate for the Categories view. It uses the same tuple-key test as
        /// the log, state and damage filters.
        /// </summary>
        bool FilterCategories(object obj)
        {
            return FilterTuple<LogCategory, string>(obj, _categoryFilter);
        }

        /// <summary>
        /// Rebuilds the tree for the chosen layout. The old nodes' handlers and commands are
        /// detached first, so the discarded tree no longer drives option filtering.
        /// </summary>
        void ChangePolonView(object obj)
        {
            // The old tree is kept so that check state can be copied onto the new nodes by element
            // id.
            var oldTree = _treeView;
            if (obj != null)
            {
                foreach (var oldNode in oldTree.Source)
                {
                    if (oldNode.Value != null)
                    {
                        oldNode.Value.PropertyChanged -= ProcessPropertyChange;
                        oldNode.Value.CheckAllCommand = null;
                        oldNode.Value.UncheckAllCommand = null;
                    }
                }

                var valueObj = (string)obj;

                // The zone layout groups elements through AppObjectByLogicalParentsProvider, and
                // the line layout uses the builder's default parents. Any other text leaves the
                // current tree in place, and the code below reattaches its handlers.
                if (valueObj == Translation.dictionary.Instance["Zone view"])
                {
                    _treeView = CreateTreeView(_appObjects, new AppObjectByLogicalParentsProvider());
                    _treeView.Refresh();
                }
                else if (valueObj == Translation.dictionary.Instance["Line view"])
                {
                    _treeView = CreateTreeView(_appObjects, null);
                    _treeView.Refresh();
                }
                // The new tree needs the same filter as the one set in the constructor, or search
                // and selection filtering would stop working after a layout change.
                _treeView.Filter = AppObjectAdapter.GetTreeNodeViewFilter<AppObjectAdapter>(FilterNode);

                foreach (var adapter in _treeView.Source.Values)
                {
                    adapter.CanCheck = true;
                }

                // Check marks are copied before PropertyChanged is subscribed, so the copy does
                // not trigger FilterAvaliableOptions. Each new node is compared with every old
                // node, which costs old-count times new-count.
                foreach (var node in _treeView.Source)
                {
                    if (node.Value != null)
                    {
                        node.Value.IsChecked = false;
                        node.Value.CanCheck = true;
                        // If several old nodes share an element id, the last match wins. A node
                        // with no match stays unchecked and checkable.
                        foreach (var oldNode in oldTree.Source)
                        {
                            if (oldNode.Value != null && oldNode.Value.DeviceElementId == node.Value.DeviceElementId)
                            {
                                node.Value.CanCheck = oldNode.Value.CanCheck;
                                node.Value.IsChecked = oldNode.Value.IsChecked;
                            }
                        }
                        node.Value.CheckAllCommand = new RelayCommand<TreeNode<AppObjectAdapter>>(CheckAll);
                        node.Value.UncheckAllCommand = new RelayCommand<TreeNode<AppObjectAdapter>>(UncheckAll);


                        node.Value.PropertyChanged += ProcessPropertyChange;
                    }
                }

                // The bound tree reads Roots from the new _treeView only after this notification.
                OnPropertyChanged("Roots");
            }
        }

        bool CanchangePolonView(object obj)
        {
            return true;
        }

        /// <summary>
        /// Builds an adapter tree from the flat object list. With a provider, parents come from
        /// that provider; otherwise they come from the builder's default.
        /// </summary>
        static TreeNodeView<AppObjectAdapter> CreateTreeView(List<AppObject> appObjects, IParentsProvider<AppObject> provider = null)
        {
            var brokerFactory = new AppObjectAdapterFactory();
            var builder = new DeviceTreeBuilder<AppObjectAdapter>(brokerFactory);

            if (provider != null)
            {
                builder = new DeviceTreeBuilder<AppObjectAdapter>(brokerFactory, provider);
            }

            builder.AddRange(appObjects);

            var root = builder.ToTree();

            // The view is created with no extra options; its filter is assigned afterwards by the
            // callers.
            return TreeNodeView<AppObjectAdapter>.CreateView(
                root,
                null,
                null,
                null);
        }

        public string PolonViewTypeLabel { get => Translation.dictionary.Instance["Select view type"]; }

        public List<string> PolonViewTypes
        {
            get { return polonViews; }
        }

        /// <summary>
        /// Children of the current tree's root. Callers raise "Roots" after swapping the tree so
        /// the binding picks up the new nodes.
        /// </summary>
        public IList<TreeNode<AppObjectAdapter>> Roots
        {
            get { return _treeView.Root.Children; }
        }

        public System.ComponentModel.ICollectionView States { get; private set; }

        public System.ComponentModel.ICollectionView Logs { get; private set; }

        public System.ComponentModel.ICollectionView Categories { get; private set; }

        public System.ComponentModel.ICollectionView Users { get; private set; }

        public System.ComponentModel.ICollectionView Damages { get; private set; }

        public List<IIdentifiable> Persons { get; private set; }

        public List<LogCategoryEventItem> EventsInCategory { get; set; }

        #region ProprtyChangedNotification
        public Tuple<string, string> SelectedDamage
        {
            get
            {
                return _selectedDamage;
            }
            set
            {
                // The tree is refreshed only for a non-null damage. Clearing the damage leaves the
                // current node filtering until the next refresh.
                if (SetProperty(ref _selectedDamage, value))
                {
                    if (_selectedDamage != null)
                    {
                        _treeView.Refresh();
                    }
                }
            }
        }

        public Tuple<Logs.Enum.LogType, string> SelectedLog
        {
            get
            {
                return _selectedLog;
            }

            set
            {
                // Changing the log type always drops the chosen damage. The field is written
                // directly and SelectedDamage is announced by hand below.
                if (SetProperty(ref _selectedLog, value))
                {
                    _selectedDamage = null;
                    if (_selectedLog != null)
                    {
                        _treeView.Refresh();
                    }

                    OnPropertyChanged("HasPersons");
                    OnPropertyChanged("HasDamages");
                    OnPropertyChanged("SelectedDamage");
                    OnPropertyChanged("DeviceLogConfigurationCtrl");
                }
            }
        }

        public bool HasStates { get { return SelectedTrigger != null && SelectedTrigger.Item1 == TriggerType.State; } }

        public bool HasLogs { get { return SelectedTrigger != null && SelectedTrigger.Item1 == TriggerType.Log; } }

        /// <summary>
        /// Persons apply only to access-attempt logs. For example, picking AC_ACCESS_ATTEMPT under
        /// a log trigger makes this true and shows the person picker.
        /// </summary>
        public bool HasPersons { get { return HasLogs && SelectedLog != null && SelectedLog.Item1 == global::Logs.Enum.LogType.AC_ACCESS_ATTEMPT; } }

        /// <summary>
        /// Besides requiring a D_DEVICE_DAMAGE log, this is false when the damage list is null or
        /// empty, so FilterNode never uses ContainsDamage without damage entries.
        /// </summary>
        public bool HasDamages { get { return HasLogs && SelectedLog != null && SelectedLog.Item1 == global::Logs.Enum.LogType.D_DEVICE_DAMAGE && Damages != null && _rawDamages != null && _rawDamages.Count > 0; } }

        public Tuple<State, string> SelectedState
        {
            get
            {
                return selectedState;
            }

            set
            {
                // Once a state is chosen, a state list that device checks had narrowed is restored
                // in full, so every state can be picked again.
                if (SetProperty(ref selectedState, value))
                {
                    if (selectedState != null)
                    {
                        _treeView.Refresh();
                        if (_stateFilter.Count != _rawStates.Count)
                        {
                            _stateFilter = CreateFilter(_rawStates);
                            States.Refresh();
                        }
                    }

                    // Every state change resets the transition direction to false-to-true.
                    FalseToTrue = true;
                }
            }
        }

        public IIdentifiable SelectedPerson
        {
            get
            {
                return _selectedPerson;
            }

            set
            {
                if (SetProperty(ref _selectedPerson, value))
                {
                    if (_selectedPerson != null)
                    {
                        _treeView.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of FalseToTrue that holds no storage of its own. The FalseToTrue setter raises
        /// the change for both properties.
        /// </summary>
        public bool TrueToFalse
        {
            get
            {
                return !FalseToTrue;
            }

            set
            {
                FalseToTrue = !value;
            }
        }

        public bool FalseToTrue
        {
            get
            {
                return _falseToTrue;
            }

            set
            {
                // TrueToFalse is derived, so its notification must follow every real change of
                // _falseToTrue.
                if (SetProperty(ref _falseToTrue, value))
                {
                    OnPropertyChanged("TrueToFalse");
                }
            }
        }

        public RelayCommand<SearchEventArgs> SearchRequestCmd { get; private set; }
        

        Visibility _polonViewVisibility;

        public Visibility PolonViewVisibility
        {
            get { return _polonViewVisibility; }
            set { SetProperty(ref _polonViewVisibility, value); }
        }

        string _selectedPolonViewType;

        public string SelctedPolonViewType
        {
            get { return _selectedPolonViewType; }
            set { SetProperty(ref _selectedPolonViewType, value); }
        }

        System.Windows.Input.ICommand _setVisiblePolonViewTypeCommand;
        System.Windows.Input.ICommand _changePolonViewTypeCommand;

        #endregion

        public System.Windows.Input.ICommand SetVisiblePolonViewTypeCommand
        {
            get { return _setVisiblePolonViewTypeCommand; }
            set
            {
                _setVisiblePolonViewTypeCommand = value;
            }
        }

        public System.Windows.Input.ICommand ChangePolonViewTypeCommand
        {
            get { return _changePolonViewTypeCommand; }
            set
            {
                _changePolonViewTypeCommand = value;
            }
        }

        public bool CanSetVisiblePolonViewType(object obj)
        {
            return false;
        }

        public void SetVisiblePolonViewType(object obj)
        {
            // Anything other than a tree node is ignored, and visibility stays as it was.
            if (obj is TreeNode<AppObjectAdapter>)
            {
                TreeNode<AppObjectAdapter> compName = (TreeNode<AppObjectAdapter>)obj;
                if(compName != null)
                {
                    if(GlobalMethods.IsPolon6000Element(compName.Value.DeviceElement))
                    {
                        PolonViewVisibility = Visibility.Visible;
                    }
                    else
                        PolonViewVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns a control only when a log is selected and the cached control's processor is
        /// connected to that same log type. Otherwise it returns null while keeping the cached
        /// control.
        /// </summary>
        public Control DeviceLogConfigurationCtrl
        {
            get
            {
                if (SelectedLog == null)
                {
                    return null;
                }

                // The first request creates the control with no processor for the current log
                // type. Later requests reuse it even after the log type changes, and then the type
                // check below makes the getter return null.
                if (_deviceLogConfigurationCtrl == null)
                {
                    _deviceLogConfigurationCtrl = DeviceLogConfigurationFactory.CreateCfgCtrl(null, SelectedLog.Item1);
                }

                // SaveLogs attaches this processor to each event condition, so the type check
                // keeps a processor set up for one log type off conditions of another.
                if (_deviceLogConfigurationCtrl != null && (_deviceLogConfigurationCtrl as IProcessorConfgurator).GetProcessor().ConnectedLogType == SelectedLog.Item1)
                {
                    return _deviceLogConfigurationCtrl;
                }

                return null;
            }
            set
            {
                _deviceLogConfigurationCtrl = value;
                OnPropertyChanged("DeviceLogConfigurationCtrl");
            }
        }

        /// <summary>
        /// Log conditions come first, then state conditions. Each part adds tokens only when its
        /// selection is set and at least one non-group device is checked.
        /// </summary>
        public override List<ConditionToken> GetConditions()
        {
            var result = new List<ConditionToken>();

            SaveLogs(result);

            SaveStates(result);

            return result;
        }

        /// <summary>
        /// A trigger change clears every check mark and both selections, so old choices cannot leak
        /// into the new trigger type.
        /// </summary>
        protected override void OnTriggerChanged()
        {
            // The muting flag stops each IsChecked reset from running FilterAvaliableOptions while
            // the whole tree is cleared.
            _ignoreChanges = true;
            foreach (var node in _treeView.Source)
            {
                if (node.Value != null)
                {
                    node.Value.CanCheck = true;
                    node.Value.IsChecked = false;
                }
            }
            _ignoreChanges = false;

            // Both setters run here and raise their own notifications. The SelectedLog setter also
            // clears the chosen damage.
            SelectedLog = null;
            SelectedState = null;

            _treeView.Refresh();

            OnPropertyChanged("HasLogs");
            OnPropertyChanged("HasCategories");
            OnPropertyChanged("HasStates");
            OnPropertyChanged("HasPersons");
            OnPropertyChanged("HasDamages");
            OnPropertyChanged("SelectedDamage");

            OnPropertyChanged("DeviceLogConfigurationCtrl");
        }

        /// <summary>
        /// Detaches this object from every node and resets check state, so the shared adapters stop
        /// calling back into this view model.
        /// </summary>
        public void Uninitialize()
        {
            foreach (var node in _treeView.Source)
            {
                if (node.Value != null)
                {
                    node.Value.PropertyChanged -= ProcessPropertyChange;
                    node.Value.CheckAllCommand = null;
                    node.Value.UncheckAllCommand = null;
                    node.Value.CanCheck = true;
                    node.Value.IsChecked = false;
                }
            }

            // Drops the predicate that captures this instance's category filter.
            if (Categories != null)
            {
                Categories.Filter = null;
            }
        }

        /// <summary>
        /// Restores a saved state condition. The state comes first because the SelectedState setter
        /// resets FalseToTrue, and the saved direction is applied after it.
        /// </summary>
        public void Initialize(AppObjectStateCondition stateCondition)
        {
            PolonViewVisibility = Visibility.Collapsed;
            if (polonViews.Any())
            {
                SelctedPolonViewType = polonViews[0];
            }
            SelectedState = GetTupleFromList(stateCondition.AppObjectState, _rawStates);

            // A stored value of 1 means false-to-true, and any other value means true-to-false,
            // which matches the 1/0 that SaveStates writes.
            FalseToTrue = stateCondition.StateValue == 1;

            CheckAppObjectAdapter(stateCondition.AppObjectId);
        }

        /// <summary>
        /// Attaches the check-all and uncheck-all commands and the check-change handler to every
        /// node of the current tree.
        /// </summary>
        public void Initialize()
        {
            PolonViewVisibility = Visibility.Collapsed;
            if (polonViews.Any())
            {
                SelctedPolonViewType = polonViews[0];
            }
            foreach (var node in _treeView.Source)
            {
                if (node.Value != null)
                {
                    node.Value.CheckAllCommand = new RelayCommand<TreeNode<AppObjectAdapter>>(CheckAll);
                    node.Value.UncheckAllCommand = new RelayCommand<TreeNode<AppObjectAdapter>>(UncheckAll);

                    node.Value.PropertyChanged += ProcessPropertyChange;
                }
            }
        }

        /// <summary>
        /// Keeps persons whose GetSystemId is zero or more, so persons without a system never
        /// appear in the picker.
        /// </summary>
        private static List<IIdentifiable> FilterPersons(List<Person> personList)
        {
            return personList.Where(person => ConditionViewModel.GetSystemId(person) >= 0).Select(person => person as IIdentifiable).ToList();
        }

        /// <summary>
        /// Collects the checked elements under the root, skipping ElementGroup nodes, because
        /// conditions are made only for concrete elements.
        /// </summary>
        private static List<AppObject> GetCheckedAppObjects(TreeNode<AppObjectAdapter> root)
        {
            var result = new List<AppObject>();

            if (root != null)
            {
                foreach (var node in root.Values)
                {
                    if (node != null)
                    {
                        if (node.IsChecked.Value)
                        {
                            if (!(node.DeviceElement is ElementGroup))
                                result.Add(node.DeviceElement);
                        }

                    }
                }
            }
            // With nothing checked this returns null rather than an empty list. FindCommonFeatures
            // treats null as "no restriction", and both save methods skip on null.
            if (result.Count > 0)
            {
                return result;
            }
            else
            {
                return null;
            }
        }




        /// <summary>
        /// Finds the person named in a saved access condition. It goes from the element id to that
        /// element's system, then to the person with that name on that system, and returns null if
        /// any step fails.
        /// </summary>
        private static IIdentifiable Find(string name, long id, List<Person> persons, List<AppObject> elements)
        {
            var elem = elements.Where(e => e.Id == id).FirstOrDefault();

            if (elem == null)
            {
                return null;
            }

            AppObject system;

            // A CommonSystem is its own system. For a SystemElem, the system is the topmost parent
            // that Tools.FindLastParent finds, and any other element type has no system.
            if (elem is CommonSystem)
            {
                system = elem;
            }
            else if (elem is SystemElem)
            {
                system = Tools.FindLastParent((SystemElem)elem, elements);
            }
            else
            {
                system = null;
            }

            if (system == null)
            {
                return null;
            }

            // The name alone is not enough, since the same name may exist on several systems; the
            // first person matching both name and system is used.
            return persons.Where(p => p.Name == name && ConditionViewModel.GetSystemId(p) == system.Id).FirstOrDefault();
        }

        /// <summary>
        /// Sets the flag on each adapter that root.Values yields, leaving nodes marked not
        /// checkable as they are.
        /// </summary>
        private static void Check(TreeNode<AppObjectAdapter> root, bool isChecked)
        {
            foreach (var node in root.Values)
            {
                if (node.CanCheck)
                    node.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Items that are not the expected tuple type are hidden. Otherwise the item shows when its
        /// Item1 key is in the filter set.
        /// </summary>
        private static bool FilterTuple<T1, T2>(object item, HashSet<T1> filter)
        {
            var tuple = item as Tuple<T1, T2>;

            if (tuple == null)
            {
                return false;
            }

            return filter.Contains(tuple.Item1);
        }

        /// <summary>
        /// Builds the full key set of a tuple list.
        /// </summary>
        private static HashSet<T1> CreateFilter<T1, T2>(List<Tuple<T1, T2>> values)
        {
            var result = new HashSet<T1>();

            if (values != null)
            {
                foreach (var item in values)
                {
                    result.Add(item.Item1);

                }
            }

            return result;
        }

        /// <summary>
        /// Intersects the feature lists of all given objects. For example, A offers {x,y,z}, B
        /// offers {y,z} and C offers {z}, giving {z}. A null or empty object list returns the keys
        /// of all features instead.
        /// </summary>
        static List<T1> FindCommonFeatures<T1, T2>(List<AppObject> appObjectList, List<Tuple<T1, T2>> allFeatures, Func<AppObject, List<T1>> featureProvider)
        {
            List<T1> avaliableFeatures = null;

            if (appObjectList == null || appObjectList.Count == 0)
            {
                avaliableFeatures = allFeatures.Select(t => t.Item1).ToList();
            }
            else
            {
                foreach (var obj in appObjectList)
                {
                    var features = featureProvider(obj);

                    if (avaliableFeatures == null)
                    {
                        avaliableFeatures = new List<T1>(features);
                    }
                    else
                    {
                        // Once the intersection is empty no later object can add to it, so the
                        // loop stops early with an empty list.
                        if (avaliableFeatures.Count == 0)
                        {
                            return new List<T1>();
                        }

                        // Runs backwards so that RemoveAt does not shift elements that have not
                        // been checked yet.
                        for (var i = avaliableFeatures.Count - 1; i >= 0; i--)
                        {
                            if (!features.Contains(avaliableFeatures[i]))
                            {
                                avaliableFeatures.RemoveAt(i);
                            }
                        }
                    }
                }
            }

            return avaliableFeatures;
        }

        /// <summary>
        /// Returns the same set instance when the common features equal the current filter, and a
        /// new set otherwise. Callers compare by reference to decide whether the view needs a
        /// refresh.
        /// </summary>
        private static HashSet<T1> CreateFilter<T1, T2>(List<AppObject> checkedElements, HashSet<T1> currentFilter, List<Tuple<T1, T2>> allFeatures, Func<AppObject, List<T1>> featureProvider)
        {
            var avaliableFeatures = FindCommonFeatures<T1, T2>(checkedElements, allFeatures, featureProvider);

            var hasDifferences = false;
            // Equal counts plus every available feature being in the current set mean the two sets
            // are equal, since features that repeat in the list would make the counts differ.
            if (currentFilter.Count != avaliableFeatures.Count)
            {
                hasDifferences = true;
            }
            else
            {
                foreach (var feature in avaliableFeatures)
                {
                    if (!currentFilter.Contains(feature))
                    {
                        hasDifferences = true;
                    }
                }
            }

            if (!hasDifferences)
            {
                return currentFilter;
            }

            return new HashSet<T1>(avaliableFeatures);
        }

        /// <summary>
        /// Picks the categories that contain at least one event of the given log type, ordered by
        /// category Id.
        /// </summary>
        public List<Tuple<LogCategory, string>> GetCategoriesByLogType(Logs.Enum.LogType l, List<Tuple<LogCategory, string>> list)
        {
            var result = new List<Tuple<LogCategory, string>>();



            result = list.Where(x => x.Item1.AllEvents.Any(y => y.Kind == l)).OrderBy(x => x.Item1.Id).ToList();
            if (result == null)
            {
                result = new List<Tuple<LogCategory, string>>();
            }
            return result;
        }

        /// <summary>
        /// Gathers the categories reachable from any of the element's log types. Each category Id
        /// is kept once, in the order first met.
        /// </summary>
        private List<LogCategory> GetCategories(AppObject element)
        {
            var result = new List<LogCategory>();

            foreach (var log in element.PossibleLogTypes)
            {
                var categories = GetCategoriesByLogType(log, logCategories);

                if (categories != null)
                {
                    foreach (var cat in categories)
                    {
                        if (!result.Any(x => x.Id == cat.Item1.Id))
                        {
                            result.Add(cat.Item1);
                        }
                    }
                }
            }

            return result;
        }

        private static List<State> GetStates(AppObject element)
        {
            return element.PossibleStates.ToList();
        }

        private static List<Logs.Enum.LogType> GetLogs(AppObject element)
        {
            return element.PossibleLogTypes.ToList();
        }

        /// <summary>
        /// Adds one event condition for each checked element. A composite person produces access
        /// conditions keyed by person id, and no person or a single person produces event
        /// conditions with an optional damage and person name.
        /// </summary>
        private void SaveLogs(List<ConditionToken> tokens)
        {
            if (SelectedLog != null)
            {
                var selected = GetCheckedAppObjects(_treeView.Root);

                if (selected != null)
                {
                    if (SelectedPerson == null || SelectedPerson is Person)
                    {
                        for (var i = 0; i < selected.Count; i++)
                        {
                            // The damage is stored only when damages apply and one is chosen, and
                            // the person name only when persons apply, so stale selections from
                            // another log type are not saved.
                            var eventCondition = new AppObjectEventCondition(selected[i].Id, SelectedLog.Item1, HasDamages && SelectedDamage != null ? SelectedDamage.Item1 : null, HasPersons && SelectedPerson is Person ? (SelectedPerson as Person).Name : null);
                            if (DeviceLogConfigurationCtrl != null)
                            {
                                eventCondition.Processor = (DeviceLogConfigurationCtrl as IProcessorConfgurator).GetProcessor();
                            }
                            tokens.Add(eventCondition);

                            // The operator follows each condition except the last, yet a single
                            // condition is also followed by one. For 3 elements this gives c1 op
                            // c2 op c3, and for 1 element it gives c1 op.
                            if (i < selected.Count - 1 || selected.Count == 1)
                            {
                                if (SelectedOperator != null)
                                {
                                    tokens.Add(SelectedOperator.Item1);
                                }
                            }
                        }
                    }
                    else if (SelectedPerson is CompositePerson)
                    {
                        // Access conditions carry the composite person's id and no processor,
                        // damage or name.
                        for (var i = 0; i < selected.Count; i++)
                        {
                            var eventCondition = new AccessEventCondition(selected[i].Id, SelectedLog.Item1, SelectedPerson.Id);

                            tokens.Add(eventCondition);

                            if (i < selected.Count - 1 || selected.Count == 1)
                            {
                                if (SelectedOperator != null)
                                {
                                    tokens.Add(SelectedOperator.Item1);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void SaveStates(List<ConditionToken> tokens)
        {
            if (SelectedState != null)
            {
                var selected = GetCheckedAppObjects(_treeView.Root);
                if (selected != null)
                {
                    for (var i = 0; i < selected.Count; i++)
                    {
                        var stateCondition = new AppObjectStateCondition(selected[i].Id, SelectedState.Item1, FalseToTrue == true ? 1 : 0);
                        tokens.Add(stateCondition);

                        // Unlike SaveLogs, there is no operator after the last state condition
                        // even when only one element is checked. For example, 2 elements give s1
                        // op s2.
                        if (i < selected.Count - 1)
                        {
                            if (SelectedOperator != null)
                            {
                                tokens.Add(SelectedOperator.Item1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bulk check. Handler calls are muted while the nodes change, and the options are filtered
        /// once afterwards.
        /// </summary>
        private void CheckAll(TreeNode<AppObjectAdapter> node)
        {
            _ignoreChanges = true;

            Check(node, true);

            FilterAvaliableOptions();

            _ignoreChanges = false;
        }

        private void UncheckAll(TreeNode<AppObjectAdapter> node)
        {
            _ignoreChanges = true;

            Check(node, false);

            FilterAvaliableOptions();

            _ignoreChanges = false;
        }

        /// <summary>
        /// Reacts only to IsChecked changes on checkable adapters, and not while a bulk edit is
        /// muting it.
        /// </summary>
        private void ProcessPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            var node = sender as AppObjectAdapter;
            if (!_ignoreChanges && node != null && node.CanCheck && e.PropertyName == "IsChecked")
            {
                FilterAvaliableOptions();
            }
        }

        private void FilterAvailableCategories()
        {
            var newFilter = CreateFilter(GetCheckedAppObjects(_treeView.Root), _categoryFilter, logCategories, GetCategories);
            if (newFilter != _categoryFilter)
            {
                _categoryFilter = newFilter;
                Categories.Refresh();
            }
        }

        private void FilterAvailableStates()
        {
            var newFilter = CreateFilter(GetCheckedAppObjects(_treeView.Root), _stateFilter, _rawStates, GetStates);
            if (newFilter != _stateFilter)
            {
                _stateFilter = newFilter;
                States.Refresh();
            }
        }

        private void FilterAvailableLogs()
        {
            var newFilter = CreateFilter(GetCheckedAppObjects(_treeView.Root), _logFilter, _rawLogs, GetLogs);
            if (newFilter != _logFilter)
            {
                _logFilter = newFilter;
                Logs.Refresh();
            }
        }

        /// <summary>
        /// Narrows options only until a choice is made. Once a log or state is selected, checking
        /// more devices no longer shrinks its list.
        /// </summary>
        private void FilterAvaliableOptions()
        {
            if (SelectedTrigger.Item1 == TriggerType.Log && SelectedLog == null)
            {
                FilterAvailableLogs();
            }
            else if (SelectedTrigger.Item1 == TriggerType.State && SelectedState == null)
            {
                FilterAvailableStates();
            }
        }

        private bool FilterLogs(object item)
        {
            return FilterTuple<Logs.Enum.LogType, string>(item, _logFilter);
        }

        private bool FilterStates(object item)
        {
            return FilterTuple<State, string>(item, _stateFilter);
        }

        private bool FilterDamages(object item)
        {
            return FilterTuple<string, string>(item, _damageFilter);
        }

        /// <summary>
        /// For a single person, the node matches only when it or one of its ancestors is the
        /// person's system. The climb stops at the top node, whose parent carries no Value.
        /// Composite persons match only ValbeBexDoor devices that report access attempts.
        /// </summary>
        private bool ContainsAccess(TreeNode<AppObjectAdapter> node)
        {
            // Only devices that can report access attempts are candidates for either kind of
            // person.
            if (node.Value.DeviceElement.PossibleLogTypes.Contains(global::Logs.Enum.LogType.AC_ACCESS_ATTEMPT))
            {
                var person = SelectedPerson as Person;

                if (person != null)
                {
                    var systemId = ConditionViewModel.GetSystemId(person);

                    // A negative system id means the person has no system, and the node falls
                    // through to no match.
                    if (systemId >= 0)
                    {
                        var current = node;

                        while (current.Value.DeviceElementId != systemId && current.Parent != null && current.Parent.Value != null)
                        {
                            current = current.Parent;
                        }

                        return current.Value.DeviceElementId == systemId;
                    }
                }
                else if (SelectedPerson is CompositePerson && node.Value.DeviceElement is ValbeBexDoor)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether a node fits the chosen damage. A trouble-reporting device that is not a
        /// Polon fits whenever the damage is in the list; otherwise the damage's position is
        /// compared against the line counts.
        /// </summary>
        private bool ContainsDamage(TreeNode<AppObjectAdapter> node)
        {
            var index = -1;
            if (node.Value.DeviceElement is IDeviceTrouble)
            {
                if (!(node.Value.DeviceElement is Polon))
                {
                    index = _rawDamages.IndexOf(SelectedDamage);

                    return index != -1;
                }
            }

            var polonLines = -1;

            Polon polon = node.Value.DeviceElement as Polon;

            if (polon != null)
            {
                polonLines = polon.GetPolonLines;
            }

            // Worked case with _polonLines = 4: a damage at index 2 fits a Polon with 3 lines but
            // not one with 2. A damage at index 5 fits any Polon, and a non-Polon keeps -1 lines
            // and never fits.
            index = _rawDamages.IndexOf(SelectedDamage);

            if (index < _polonLines)
            {
                return index < polonLines;
            }
            else if (polon != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is used only when SelectedLog is set, so Item1 is safe to read here.
        /// </summary>
        private bool ContainsLog(TreeNode<AppObjectAdapter> node)
        {
            return node.Value.DeviceElement.PossibleLogTypes.Contains(SelectedLog.Item1);
        }

        private bool ContainsState(TreeNode<AppObjectAdapter> node)
        {
            return node.Value.DeviceElement.PossibleStates.Contains(SelectedState.Item1);
        }

        /// <summary>
        /// Restores a saved event condition. When a person or damage is restored, the log field is
        /// written directly, skipping the SelectedLog setter's damage reset and notifications, and
        /// the person or damage setter then refreshes the tree.
        /// </summary>
        public void Initialize(AppObjectEventCondition eventCondition)
        {
            var logType = GetTupleFromList(eventCondition.ActivateLogType, _rawLogs);

            if (logType != null)
            {
                if (eventCondition is AccessEventCondition)
                {
                    var accessCondition = (AccessEventCondition)eventCondition;
                    var person = _compositePersons.Where(p => p.Id == accessCondition.PersonId).FirstOrDefault();

                    if (person != null)
                    {
                        // Sets the log without clearing state so the composite person can be shown
                        // straight away. When no such person exists, the full setter runs and only
                        // the log is restored.
                        _selectedLog = logType;
                        SelectedPerson = person;
                    }
                    else
                    {
                        SelectedLog = logType;
                    }
                }
                else if (eventCondition.ActivateLogType == global::Logs.Enum.LogType.AC_ACCESS_ATTEMPT && eventCondition.PersonName != null)
                {
                    var person = Find(eventCondition.PersonName, eventCondition.AppObjectId, _persons, _appObjects);

                    if (person != null)
                    {
                        _selectedLog = logType;
                        SelectedPerson = person;
                    }
                    else
                    {
                        SelectedLog = logType;
                    }
                }
                else if (eventCondition.ActivateLogType == global::Logs.Enum.LogType.D_DEVICE_DAMAGE && eventCondition.DamageType != null)
                {
                    // GetTupleFromList maps the stored damage key back to its list entry so the
                    // picker shows the same item.
                    _selectedLog = logType;
                    SelectedDamage = GetTupleFromList(eventCondition.DamageType, _rawDamages);
                }
                else
                {
                    // Plain log conditions rebuild their configuration control from the saved
                    // processor, replacing any cached control for this log type.
                    SelectedLog = logType;
                    DeviceLogConfigurationCtrl = DeviceLogConfigurationFactory.CreateCfgCtrl(eventCondition.Processor, SelectedLog.Item1);
                }
            }

            CheckAppObjectAdapter(eventCondition.AppObjectId);
        }

        /// <summary>
        /// Checks every adapter whose element id matches, so an element that appears in several
        /// nodes is checked in each of them.
        /// </summary>
        private void CheckAppObjectAdapter(long id)
        {
            foreach (var adapter in _treeView.Source.Values)
            {
                if (adapter != null && adapter.DeviceElementId == id)
                {
                    adapter.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Clears all device checks and, if the log or state filter differs in size from its raw
        /// list, restores it to the full list and refreshes the matching view.
        /// </summary>
        private void ResetDeviceFilters()
        {
            _ignoreChanges = true;

            foreach (var child in _treeView.Root)
            {
                if (child.Value != null)
                {
                    child.Value.CanCheck = true;
                    child.Value.IsChecked = false;
                }
            }

            _treeView.Refresh();

            if (_logFilter.Count != _rawLogs.Count)
            {
                _logFilter = CreateFilter(_rawLogs);
                Logs.Refresh();
            }

            if (_stateFilter.Count != _rawStates.Count)
            {
                _stateFilter = CreateFilter(_rawStates);
                States.Refresh();
            }

            _ignoreChanges = false;
        }

        /// <summary>
        /// Stores the search options, then refreshes so FilterByText applies them to every node.
        /// </summary>
        private void SearchRequest(SearchEventArgs searchArgs)
        {
            _matchCase = searchArgs.MatchCase;
            _searchedText = searchArgs.Text;

            _treeView.Refresh();
        }

        private bool FilterByText(TreeNode<AppObjectAdapter> node)
        {
            var text = _searchedText;

            if (string.IsNullOrEmpty(text))
                return true;

            // The root must pass, or filtering it out would hide the whole tree.
            if (node.IsRoot) // do not filter the root
                return true;

            return node.Value.Name.StringContains(text, _matchCase);
        }

        /// <summary>
        /// The text filter runs first. After it, at most one selection test applies, in priority
        /// order person, damage, log, state; for example, an access log with a person chosen uses
        /// only ContainsAccess.
        /// </summary>
        private bool FilterNode(TreeNode<AppObjectAdapter> node)
        {
            if (!FilterByText(node))
                return false;

            if (HasPersons && SelectedPerson != null)
            {
                return ContainsAccess(node);
            }
            else if (HasDamages && SelectedDamage != null)
            {
                return ContainsDamage(node);
            }
            else if (HasLogs && SelectedLog != null)
            {
                return ContainsLog(node);
            }
            else if (HasStates && SelectedState != null)
            {
                return ContainsState(node);
            }

            return true;
        }

        /// <summary>
        /// Returns the first event of the category whose kind the element can report, or null when
        /// there is none.
        /// </summary>
        private LogCategoryEventItem GetDeviceFormCategory(LogCategory c, AppObject ob)
        {
            return c.AllEvents.Where(x => ob.PossibleLogTypes.Contains(x.Kind)).FirstOrDefault();
        }
    }
}
