/*
 * A WPF user control that shows application objects as a filtered, checkable tree and keeps that
 * tree in step with additions, removals, merged updates and live state changes. Init builds a tree
 * from a list and assigns Root, whose property callback wraps it in a TreeNodeView that applies
 * FilterByName and exposes RootChildren for binding. Add, Remove and Update change the view's
 * Source under the _syncRoot lock, which is also handed to the view, and then call Refresh, which
 * marshals to the UI thread and re-runs the filter asynchronously. While IsConnectionStatus is
 * true, the control listens to ClientSide state and update events and refreshes the matching
 * nodes' states. Search requests swap the current and previous search parameters before
 * refreshing, and the check-box helpers walk the node hierarchy recursively.
 */
namespace Calsavex.NIS.Client.Controls;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading.Tasks;

using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Helpers;

using Calsavex.NIS.Client.Configuration;

/// <summary>
/// Класс отображающий объекты приложения иерархично (в виде дерева).
/// </summary>
public partial class NAppObjectsTree : UserControl, IAppObjectsTree
{
    /// <summary>
    /// Holds one search request; a default instance has null Text, which MatchPattern treats as
    /// matching every named node.
    /// </summary>
    private struct SearchParams
    {
        private string _text;
        private bool _matchCase;

        public SearchParams(
            string? text = null,
            bool matchCase = false)
        {
            _text = text;
            _matchCase = matchCase;
        }

        public string Text { get => _text; set => _text = value; }

        public bool MatchCase { get => _matchCase; set => _matchCase = value; }
    }

    /// <summary>
    /// Cache behind SelectedAppObjects; it is kept only while the tree has no selected items and
    /// can be null.
    /// </summary>
    private List<AppObject> selectedAppObjects;
    /// <summary>
    /// Restored by a CancelSearch request so the filter goes back to the search before the current
    /// one.
    /// </summary>
    private SearchParams _previousSearch;
    /// <summary>
    /// Read by FilterByName on every refresh, so changing it has no effect until Refresh runs.
    /// </summary>
    private SearchParams _currentSearch;
    /// <summary>
    /// Reports search progress from the view; Progress&lt;T&gt; posts to the synchronization
    /// context current when it was created, which is the one the constructor runs on, so OnProgress
    /// can touch the search box.
    /// </summary>
    private Progress<double> _progress;
    /// <summary>
    /// Lock shared by every tree mutation and state refresh here and passed to the TreeNodeView, so
    /// the view's refresh and these edits do not interleave.
    /// </summary>
    private object _syncRoot;

    /// <summary>
    /// Контент дерева.
    /// </summary>
    private DeviceTreeBuilder<AppObjectNode> _treeBuilder = null;

    private bool _isLoaded;

    public IParentsProvider<AppObject> p;

    private bool _showCheckBoxes;
    private bool _showOnlyName;
    private Type _type;

    /// <summary>
    /// Callback for changing <see cref="SearchText"/>.
    /// </summary>
    static void OnSearchTextProp(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is NAppObjectsTree target)
        {
            // Pushes the new dependency property value into the search box so code or bindings can
            // set the visible text.
            target.searchTextBox.SetText((string)e.NewValue);
        }
    }

    /// <summary>
    /// Gets or sets the search text.
    /// </summary>
    public string SearchText
    {
        get { return (string)GetValue(SearchTextProperty); }
        // Writes only when the value differs, avoiding a redundant property change and callback.
        set { if ((string)GetValue(SearchTextProperty) != value) SetValue(SearchTextProperty, value); }
    }

    public bool HasSetCheckboxAll
    {
        get { return (bool)GetValue(HasSetCheckboxAllProperty); }
        set
        {
            SetValue(HasSetCheckboxAllProperty, value);
            // Only this CLR setter reaches SetHasCheckUncheckAll; WPF bindings and XAML write
            // through SetValue directly and bypass it.
            SetHasCheckUncheckAll(value);
        }
    }

    public Visibility HeaderSelectVisible
    {
        get => (Visibility)GetValue(HeaderSelectVisibleProperty);
        set => SetValue(HeaderSelectVisibleProperty, value);
    }

    public TreeNodeView<AppObjectNode> AppObjectsTreeNodeView
    {
        get => appObjectsTreeNodeView;
        // Assigning a view while connected refreshes every node state at once and then subscribes;
        // removing each handler before adding it keeps repeated assignments from subscribing
        // twice.
        set
        {
            appObjectsTreeNodeView = value;
            if (value != null && IsConnectionStatus)
            {
                CheckTreeNodeStates(null);
                ClientSide.Instance.AppObjectsStateChanged -= AppObjectStatesChanged;
                ClientSide.Instance.AppObjectUpdated -= AppObjectUpdated;
                ClientSide.Instance.AppObjectsStateChanged += AppObjectStatesChanged;
                ClientSide.Instance.AppObjectUpdated += AppObjectUpdated;
            }
        }
    }

    public event RoutedEventHandler AfterClickedElement
    {
        add => AddHandler(AfterClickedElementEvent, value);
        remove => RemoveHandler(AfterClickedElementEvent, value);
    }

    void RaiseAfterClickedElementEvent()
    {
        var args = new RoutedEventArgs(AfterClickedElementEvent);

        RaiseEvent(args);
    }

    public bool IsConnectionStatus
    {
        get => (bool)GetValue(IsConnectionStatusProperty);
        set => SetValue(IsConnectionStatusProperty, value);
    }

    /// <summary>
    /// Runs from the Root property callback, so it fires whenever a different tree object is
    /// assigned, including the one built by Init.
    /// </summary>
    protected void OnRootChange(object newVal)
    {
        if (newVal is TreeNode<AppObjectNode> rootNode)
        {
            // Wraps the raw tree in a filtered view that calls FilterByName for nodes, reports
            // progress through _progress, marshals through this control's Dispatcher and shares
            // _syncRoot.
            AppObjectsTreeNodeView = TreeNodeView<AppObjectNode>.CreateView(rootNode,
                FilterByName, _progress, Dispatcher, 32, _syncRoot);

            if (AppObjectsTreeNodeView != null)
            {
                // RootChildren is what the XAML tree presumably binds to; it is set from the
                // view's root, not from the unfiltered tree.
                RootChildren = AppObjectsTreeNodeView.Root.Children;
            }

            EnableDisableSearchBox();
            // Same refresh-then-resubscribe step as the AppObjectsTreeNodeView setter, repeated
            // because that setter already ran once above with the new view.
            if (IsConnectionStatus)
            {
                CheckTreeNodeStates(null);
                ClientSide.Instance.AppObjectsStateChanged -= AppObjectStatesChanged;
                ClientSide.Instance.AppObjectUpdated -= AppObjectUpdated;
                ClientSide.Instance.AppObjectsStateChanged += AppObjectStatesChanged;
                ClientSide.Instance.AppObjectUpdated += AppObjectUpdated;
            }
        }
    }

    static void OnRootChangePropertyCallback(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is NAppObjectsTree target)
        {
            target.OnRootChange(e.NewValue);
        }
    }

    /// <summary>Корневой узел дерева.</summary>
    public TreeNode<AppObjectNode>? Root
    {
        get => (TreeNode<AppObjectNode>)GetValue(RootProperty);
        set => SetValue(RootProperty, value);
    }

    /// <summary>Список дочерних узлов корневого уздла.</summary>
    public IList<TreeNode<AppObjectNode>>? RootChildren
    {
        // Reads the dependency property through a synchronous Dispatcher.Invoke so callers on
        // worker threads can read it; the placeholder list is discarded once the invoke returns.
        get
        {
            IList<TreeNode<AppObjectNode>> res = new List<TreeNode<AppObjectNode>>();
            Dispatcher.Invoke(() =>
            {
                res = (IList<TreeNode<AppObjectNode>>)GetValue(RootChildrenProperty);
            });
            return res;
        }
        set => SetValue(RootChildrenProperty, value);
    }

    #region DependencyProperties

    public static readonly DependencyProperty SearchTextProperty =
        DependencyProperty.Register(
            nameof(SearchText),
            typeof(string),
            typeof(NAppObjectsTree),
            new FrameworkPropertyMetadata(
                OnSearchTextProp)
            );

    public static readonly DependencyProperty HasSetCheckboxAllProperty =
        DependencyProperty.Register(
            "HasSetCheckBoxAll",
            typeof(bool),
            typeof(NAppObjectsTree),
            new PropertyMetadata(
                false)
            );

    public static readonly DependencyProperty HeaderSelectVisibleProperty =
        DependencyProperty.Register(
            nameof(HeaderSelectVisible),
            typeof(Visibility),
            typeof(NAppObjectsTree),
            new PropertyMetadata(
                Visibility.Collapsed)
            );

    public static readonly RoutedEvent SelectionChangedEvent =
        Selector.SelectionChangedEvent
        .AddOwner(
            typeof(NAppObjectsTree));

    /// <summary>
    /// When true the search bar is shown; the CLR setter also copies SearchText into the box.
    /// </summary>
    public static readonly DependencyProperty HasSearchBarProperty =
        DependencyProperty.Register(
            nameof(HasSearchBar),
            typeof(bool),
            typeof(NAppObjectsTree),
            new FrameworkPropertyMetadata(
                false)
            );

    public static readonly RoutedEvent AfterClickedElementEvent =
        EventManager.RegisterRoutedEvent(
            nameof(AfterClickedElement),
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(NAppObjectsTree));

    /// <summary>
    /// Shares MultiSelectTreeView's property so the inner tree can bind to it; Single is the
    /// default, and SelectAll requires Multiple.
    /// </summary>
    public static readonly DependencyProperty SelectionMethodProperty =
    MultiSelectTreeView.SelectionMethodProperty
        .AddOwner(typeof(NAppObjectsTree),
            new FrameworkPropertyMetadata(SelectionMethod.Single));

    /// <summary>
    /// Changing this value calls OnOffLights, which subscribes or unsubscribes the live state
    /// handlers.
    /// </summary>
    public static readonly DependencyProperty IsConnectionStatusProperty =
        DependencyProperty.Register(
            nameof(IsConnectionStatus),
            typeof(bool),
            typeof(NAppObjectsTree),
            new PropertyMetadata(
                false,
                OnIsConnectionStatusPropertyChanged)
            );

    public static readonly DependencyProperty RootProperty =
        DependencyProperty.Register(
            nameof(Root),
            typeof(TreeNode<AppObjectNode>),
            typeof(NAppObjectsTree),
            new FrameworkPropertyMetadata(
                OnRootChangePropertyCallback)
            );

    TreeNodeView<AppObjectNode> appObjectsTreeNodeView;

    static DependencyProperty RootChildrenProperty =
        DependencyProperty.Register(
            nameof(RootChildren),
            typeof(IList<TreeNode<AppObjectNode>>),
            typeof(NAppObjectsTree),
            new PropertyMetadata());
    #endregion

    List<AppObject> AppobjectsToInit;

    static void OnIsConnectionStatusPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is NAppObjectsTree target)
        {
            target.OnOffLights();
        }
    }


    public NAppObjectsTree()
    {
        // Initialized before InitializeComponent so the field is never null while XAML-wired
        // handlers may already run.
        this.AppobjectsToInit = new List<AppObject>();

        this.InitializeComponent();

        // Created here, in the constructor, so progress callbacks come back on this control's
        // thread.
        this._progress = new Progress<double>(OnProgress);
        this._syncRoot = new object();
        // Builds an initial tree from no objects so Root and the view exist before any caller uses
        // the control.
        this.Init(null);
    }

    /// <summary>
    /// Puts a usage count into each node's name: for every node in the view it counts the device
    /// elements, excluding display and measure elements, whose AppObject has the node's Id. For
    /// example three such elements pointing at Id 7 give that node AddCountToName(3), and nodes
    /// with no match get 0.
    /// </summary>
    internal void SetNumbers(IEnumerable<VisualElement> visualElements)
    {
        var displayElements = visualElements.OfType<DisplayElement>();
        var measureElements = visualElements.OfType<MeasureElement>();

        var deviceElements = visualElements.OfType<DeviceElement>().Except(displayElements)
            .Except(measureElements);

        var appObjects = deviceElements.Select(x => x._AppObject).ToList();

        if (AppObjectsTreeNodeView != null)
        {
            foreach (TreeNode<AppObjectNode> node in AppObjectsTreeNodeView)
            {
                AppObject appObject = node.Value.AppObject;

                // Elements without an AppObject are skipped so the Id comparison never reads a
                // null object.
                int count = appObjects.Where(a => a != null).Count(
                    x => x.Id == appObject.Id);

                node.Value.AddCountToName(count);
            }
        }
    }

    #region SelectionChanged

    /// <summary>
    /// возникает при изменении выделения
    /// </summary>
    public event SelectionChangedEventHandler SelectionChanged
    {
        add { AddHandler(SelectionChangedEvent, value); }
        remove { RemoveHandler(SelectionChangedEvent, value); }
    }

    #endregion

    public bool HasSearchBar
    {
        get { return (bool)GetValue(HasSearchBarProperty); }
        set
        {
            SetValue(HasSearchBarProperty, value);
            if (searchTextBox != null)
            {
                searchTextBox.Text = SearchText;
            }
        }
    }

    /// <summary>выделенные объекты</summary>
    public List<AppObject> SelectedAppObjects
    {
        get
        {
            // Rebuilds the cache from the tree's current selection each time there is one; with no
            // selection it returns whatever the cache last held, possibly null.
            var items = treeView.SelectedItems;
            if (items != null && items.Count > 0)
            {
                selectedAppObjects = new List<AppObject>(items.Count);
                foreach (var item in items)
                {
                    // Items that are not TreeNode<AppObjectNode> are skipped, so the list can be
                    // shorter than items.Count.
                    if (item is TreeNode<AppObjectNode> node)
                    {
                        selectedAppObjects.Add(node.Value.AppObject);
                    }
                }
            }
            return selectedAppObjects;
        }
        set => selectedAppObjects = value;
    }

    internal AppObjectNode? SelectedNode
    {
        get
        {
            if (treeView.SelectedTreeViewItem != null
                && treeView.SelectedTreeViewItem.DataContext is TreeNode<AppObjectNode> node)
            {
                return node.Value;
            }
            // Returns null when nothing is selected or the selected item's DataContext is not a
            // tree node.
            return null!;
        }
    }

    internal TreeNode<AppObjectNode>? Source => AppObjectsTreeNodeView?.Source;

    public void ShowProgresBar()
    {
        // Posted at Background priority so it is safe from any thread; VisibleOnRefresh receives
        // false while the bar is shown and true when it is hidden again.
        Dispatcher?.BeginInvoke(DispatcherPriority.Background, () =>
        {
            progresBar.Visibility = Visibility.Visible;
            VisibleOnRefresh?.Invoke(this, false);
        });
    }

    public EventHandler<bool> VisibleOnRefresh { get; set; }

    /// <summary>
    /// Resets the control to a new object list: stores the display options, builds a fresh tree
    /// through a node factory and assigns Root, which triggers OnRootChange to create the filtered
    /// view.
    /// </summary>
    public void Init(List<AppObject>? appObjects, bool showCheckBoxes = false,
        bool showOnlyName = true, Type? type = null)
    {
        _showCheckBoxes = showCheckBoxes;
        _showOnlyName = showOnlyName;
        _type = type;

        AppobjectsToInit = appObjects;

        // The factory gets the check-box flag and the optional type, so nodes built here carry
        // those settings; nodes created later by AddElement do not use it.
        AppObjectNodeFactory nodeFactory = new(_showCheckBoxes, _type);
        _treeBuilder = new DeviceTreeBuilder<AppObjectNode>(nodeFactory);
        _treeBuilder.AddRange(AppobjectsToInit);
        Root = _treeBuilder.ToTree();
        EnableDisableSearchBox();
    }

    /// <summary>
    /// Attaches the live state handlers when connected, refreshing all node states first so the
    /// tree is current before events arrive; otherwise detaches them.
    /// </summary>
    public void OnOffLights()
    {
        if (IsConnectionStatus)
        {
            CheckTreeNodeStates(null);
            ClientSide.Instance.AppObjectsStateChanged -= AppObjectStatesChanged;
            ClientSide.Instance.AppObjectUpdated -= AppObjectUpdated;
            ClientSide.Instance.AppObjectsStateChanged
                += AppObjectStatesChanged;
            ClientSide.Instance.AppObjectUpdated += AppObjectUpdated;
        }
        else
        {
            ClientSide.Instance.AppObjectsStateChanged -= AppObjectStatesChanged;
            ClientSide.Instance.AppObjectUpdated -= AppObjectUpdated;
        }
    }

    /// <summary>
    /// Appends a new unchecked node under every parent that FindParents returns for the object, so
    /// an object with several parents appears several times; it returns true only when at least one
    /// parent was found. No duplicate check is made, and the caller must hold _syncRoot.
    /// </summary>
    bool AddElement(AppObject appObject)
    {
        var parents = _treeBuilder.FindParents(AppObjectsTreeNodeView.Source, appObject);

        foreach (var parent in parents)
        {
            // добавляем нового потомка
            TreeNode<AppObjectNode> newNode = new(new AppObjectNode(
                appObject, false, null));

            parent.Children.Add(newNode);
        }

        return parents.Count != 0;
    }

    /// <summary>
    /// Добавляет новый объект для отображения в дереве.
    /// </summary>
    /// <param name="appObject">Объект добаляется для отображения в дереве.</param>
    public void Add(AppObject appObject)
    {
        bool changed = false;
        lock (_syncRoot)
        {
            // changed is the negation of "a parent was found", so Refresh below runs only when the
            // object was actually inserted somewhere.
            changed = !AddElement(appObject);
        }

        if (!changed)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Runs on the thread pool; Add takes the lock itself and Refresh marshals back to the UI
    /// thread.
    /// </summary>
    public Task AddAsync(AppObject appObject) => Task.Run(() => this.Add(appObject));

    /// <summary>Добавляет новый объект для отображения в дереве.</summary>
    /// <param name="appObjects">Список объектов для добавления.</param>
    public void Add(List<AppObject> appObjects)
    {
        // Starts true and becomes false as soon as any object is inserted, which is the condition
        // for the single Refresh at the end.
        var added = true;
        var treeBuilder = new DeviceTreeBuilder<AppObjectNode>(
            _treeBuilder.BrokerFactory);

        // Builds a throwaway tree from the incoming list alone to decide between inserting objects
        // one by one and grafting the built tree's top-level subtrees.
        DeviceTreeBuilder<AppObjectNode> treeBefore = new(_treeBuilder.BrokerFactory);
        
        treeBefore.AddRange(appObjects);
        var before = treeBefore.ToTree();

        lock (_syncRoot)
        {
            // The per-object path runs when the built tree's Count is 1 or its Count minus one
            // differs from the number of objects; otherwise its top-level children are moved whole
            // into the source root.
            if (before.Count == 1 || before.Count - 1 != appObjects.Count)
            {
                foreach (var appObject in appObjects)
                {
                    var gTrue = AddElement(appObject);
                    added = added && !gTrue;
                }
            }
            else
            {
                //from the last element
                for (int i = before.Children.Count - 1; i >= 0; i--)
                {
                    var toMove = before.Children[i];
                    before.Children.RemoveAt(i);
                    AppObjectsTreeNodeView.Source.Children.Add(toMove);

                    // Any moved subtree counts as a change, so the tree is refreshed.
                    added = false;
                }
            }
        }

        if (!added)
        {
            Refresh();
        }
    }

    public Task AddAsync(List<AppObject> appObjects) => Task.Run(() => Add(appObjects));

    /// <summary>Удаляет объект из отображения в дереве.</summary>
    /// <param name="appObject">Удаляемый объект.</param>
    public void Remove(AppObject appObject)
    {
        // Cleared only when FindParents returns parents, so a refresh follows even if no child
        // with that Id was present under them.
        bool removed = true;
        lock (_syncRoot)
        {
            var parents = _treeBuilder.FindParents(AppObjectsTreeNodeView.Source, appObject);
            if (parents.Count > 0)
            {
                foreach (var parent in parents)
                {
                    // Removes only the first child with the Id under each parent; FindIndexById
                    // stops at the first match.
                    int index = FindIndexById(parent.Children, appObject.Id);
                    if (index >= 0)
                    {
                        parent.Children.RemoveAt(index);
                    }
                }
                removed = false;
            }
        }

        if (!removed)
        {
            Refresh();
        }
    }

    public Task RemoveAsync(AppObject appObject) => Task.Run(() => Remove(appObject));


    /// <summary>Удаляет список объектов из отображения в дереве.</summary>
    /// <param name="appObjects">Список объектов для удаления из отображения в дереве.</param>
    public void Remove(List<AppObject> appObjects)
    {
        // Groups objects by the parent they sit under so each parent's child list is edited in one
        // pass and the tree refreshes once for the whole batch.
        Dictionary<TreeNode<AppObjectNode>,
            List<AppObject>> linkedAppObject = new();

        lock (_syncRoot)
        {
            // вычисляет родителей и тех, кого нужно удалить 
            foreach (var appObject in appObjects)
            {
                var parents = _treeBuilder.FindParents(AppObjectsTreeNodeView.Source, appObject);

                foreach (var parent in parents)
                {
                    // The same parent node is found again for each object beneath it, so the
                    // dictionary key reuses the existing list instead of adding a duplicate entry.
                    if (!linkedAppObject.TryGetValue(parent, out List<AppObject> nodes))
                    {
                        nodes = new List<AppObject>();
                        linkedAppObject.Add(parent, nodes);
                    }
                    nodes.Add(appObject);
                }
            }

            foreach (var parent in linkedAppObject)
            {
                foreach (var item in parent.Value)
                {
                    int index = FindIndexById(parent.Key.Children, item.Id);
                    if (index >= 0)
                    {
                        parent.Key.Children.RemoveAt(index);
                    }
                }
            }
        }
        // одно обновление дерева
        if (linkedAppObject.Count > 0)
        {
            Refresh();
        }
    }

    public Task RemoveAsync(List<AppObject> appObjects) => Task.Run(() => Remove(appObjects));

    /// <summary>
    /// Обновляет объекты в дереве по обновленным состояниям в списке.
    /// </summary>
    /// <param name="appObjects">
    /// Список объектов с обновленными состояниям, который сливается с текущим деревом.
    /// </param>
    /// <param name="provider">
    /// Провайдер, позволяющий восстановить необходимых родителей, которые еще не приходили
    /// </param>
    public void Update(List<AppObject> appObjects, IParentsProvider<AppObject>? provider = null)
    {
        DeviceTreeBuilder<AppObjectNode> treeBefore;

        if (provider != null)
        {
            treeBefore = new DeviceTreeBuilder<AppObjectNode>(_treeBuilder.BrokerFactory, provider);
        }
        else
        {
            treeBefore = new DeviceTreeBuilder<AppObjectNode>(_treeBuilder.BrokerFactory);
        }

        treeBefore.AddRange(appObjects);

        var updated = treeBefore.ToTree();

        // The merge runs under the lock because the view reads Source during its asynchronous
        // refresh.
        lock (_syncRoot)
        {
            if (AppObjectsTreeNodeView != null)
            {
                var source = AppObjectsTreeNodeView.Source;
                Combine(source, updated);
            }
        }

        Refresh();
    }

    /// <summary>
    /// No provider is passed here, so missing parents are not restored on this path.
    /// </summary>
    public Task UpdateAsync(List<AppObject> appObjects) => Task.Run(() => Update(appObjects));

    /// <summary>
    /// Объединяет два дерева описывающих объекты.
    /// </summary>
    void Combine(TreeNode<AppObjectNode> target, TreeNode<AppObjectNode> source)
    {
        // добавляем если их нет
        if (source.HasChildren)
        {
            for (int i = 0; i < source.Children.Count; i++)
            {
                int index = FindIndexById(target.Children, source.Children[i].Value.AppObject.Id);
                if (index == -1)
                {
                    // Inserting at the source index keeps a new child near its position in source,
                    // but an existing target order is not rearranged.
                    target.Children.Insert(i, new TreeNode<AppObjectNode>(source.Children[i].Value));
                }
            }
        }

        if (target.HasChildren)
        {
            if (source.HasChildren)
            {
                // Walks backwards so RemoveAt does not skip the entry that slides into index i.
                for (int i = target.Children.Count - 1; i >= 0; i--)
                {
                    int index = FindIndexById(source.Children, target.Children[i].Value.AppObject.Id);
                    if (index == -1)
                    {
                        target.Children.RemoveAt(i);
                    }
                }
            }
            else
            {
                // A source node with no children means the merged node keeps none of its old
                // children.
                target.Children.Clear();
            }
        }

        // обновление 
        if (target.HasChildren)
        {
            for (int i = 0; i < target.Children.Count; i++)
            {
                // After the two passes above every target child's Id exists in source, so index is
                // never -1 here.
                int index = FindIndexById(source.Children, target.Children[i].Value.AppObject.Id);
                Combine(target.Children[i], source.Children[index]);
            }
        }
    }


    /// <summary>
    /// В заданном списке объектов осуществляет поиск объекта по идентификатору.
    /// </summary>
    /// <param name="list">Список объектов.</param>
    /// <param name="id">Идентификатор объекта.</param>
    /// <returns>Индекс объекта в списке, если не найден - вернет -1.</returns>
    static int FindIndexById(IList<TreeNode<AppObjectNode>> list, long id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Value.AppObject.Id == id)
            {
                return i;
            }
        }

        return -1;
    }

    void OnProgress(double percent)
    {
        // Shows the percentage in the search box and closes its search state once the view reports
        // 100 or more.
        searchTextBox.Value = percent;

        if (percent >= 100)
        {
            searchTextBox.CompleteSearch();
        }
    }

    /// <summary>
    /// Predicate the view applies to nodes on each refresh; besides returning the name match it
    /// updates layout flags as a side effect. A node with a null Value never passes.
    /// </summary>
    bool FilterByName(TreeNode<AppObjectNode> node)
    {
        // Set "Last" property for all items at once.
        // Set "IsExpanded" property for all leafs to false,
        // so that level-2 tree items are always collapsed by default.
        if (!node.HasChildren)
        {
            if (node.Value != null)
            {
                node.Value.IsExpanded = false;
            }
        }
        else
        {
            // Every child except the last gets IsLast false and the last gets true, so the flag
            // stays right after insertions and removals; a node with children always has at least
            // one, so the last index is valid.
            for (var i = 0; i < node.Children.Count - 1; i++)
            {
                node.Children[i].Value.IsLast = false;
            }

            node.Children[node.Children.Count - 1].Value.IsLast = true;
        }

        // Filter by name.
        return node.Value != null
            && MatchPattern(
                node.Value.AppObject.Name,
                _currentSearch.Text,
                _currentSearch.MatchCase);
    }

    /// <summary>
    /// Determines whether the specified AppObject satisfies the specified search pattern.
    /// </summary>
    static bool MatchPattern(string? source, string? pattern, bool matchCase)
    {
        // An empty or null name matches only an empty search; otherwise an empty search matches
        // every name.
        if (string.IsNullOrEmpty(source))
        {
            return string.IsNullOrEmpty(pattern);
        }

        if (string.IsNullOrEmpty(pattern))
        {
            return true;
        }

        // Substring test: "Pump 1" with pattern "pump" returns true when MatchCase is false
        // (OrdinalIgnoreCase finds it at index 0) and false when MatchCase is true.
        var comparison = matchCase
            ? StringComparison.Ordinal
            : StringComparison.OrdinalIgnoreCase;

        return source.IndexOf(pattern, comparison) >= 0;
    }

    /// <summary>
    /// Pre-order walk that appends every node whose IsChecked is exactly true; unchecked and
    /// indeterminate (null) nodes are skipped but their children are still visited.
    /// </summary>
    void SelectParentAndCheckChildren(List<AppObject> list, TreeNode<AppObjectNode> parent)
    {
        if (parent.Value.IsChecked == true)
        {
            list.Add(parent.Value.AppObject);
        }

        foreach (TreeNode<AppObjectNode> child in parent.Children)
        {
            SelectParentAndCheckChildren(list, child);
        }
    }

    void UnselectedAppObjects(
        ref List<AppObject> appObjects,
        TreeNode<AppObjectNode> node)
    {
        if (node.Value.IsChecked.Value == false)
        {
            appObjects.Add(node.Value.AppObject);
        }

        foreach (TreeNode<AppObjectNode> child in node.Children)
        {
            UnselectedAppObjects(ref appObjects, child);
        }
    }

    public List<AppObject> UncheckedAppObjectsRecurency()
    {
        return new List<AppObject>();
    }

    /// <summary>
    /// возвращает выделенные объекты - полезно при использовании
    /// наследников с Множественным выбором
    /// </summary>
    public List<AppObject> CheckedAppObjectsRecurency
    {
        get
        {
            var checkedItems = new List<AppObject>();

            // Starts at the source's top-level children, so the invisible root itself is never
            // collected; the source is used, so nodes hidden by the filter are included.
            foreach (TreeNode<AppObjectNode> node in AppObjectsTreeNodeView?.Source.Children)
            {
                SelectParentAndCheckChildren(checkedItems, node);
            }

            return checkedItems;
        }
    }

    /// <summary>
    /// выделенные объекты
    /// </summary>
    public List<AppObject> GetSelectedAppObjects()
    {
        return SelectedAppObjects;
    }

    #region Transfer code from MultiSelectTreeView

    public SelectionMethod SelectionMethod
    {
        get => (SelectionMethod)GetValue(SelectionMethodProperty);
        set => SetValue(SelectionMethodProperty, value);
    }

    /// <summary>
    /// Exposes the inner tree view so callers can work with its selection directly.
    /// </summary>
    public TreeView TreeView => treeView;

    /// <summary>
    /// Looks only among RootChildren, so only top-level nodes are found; the result is null when no
    /// node has the Id or its container has not been generated yet.
    /// </summary>
    public TreeViewItem GetItem(long id)
    {
        return RootChildren.Cast<TreeNode<AppObjectNode>>()
            .Where(node => node.Value.AppObject.Id == id)
            .Select(node => treeView.ItemContainerGenerator
                .ContainerFromItem(node) as TreeViewItem)
            .FirstOrDefault();
    }

    void SetCheckedRecurency(TreeNode<AppObjectNode> node, List<long> ids)
    {
        // Inverse of the usual meaning: a node is checked only when its Id is NOT in ids. For ids
        // [5], node 5 becomes unchecked and every other node checked.
        node.Value.IsChecked = ids.Cast<long>().Where(id => id == node.Value.AppObject.Id).Count() == 0;
        if (node.HasChildren)
        {
            foreach (TreeNode<AppObjectNode> item in node.Children)
            {
                SetCheckedRecurency(item, ids);
            }
        }
    }

    public void CheckedByDeviceID(List<long> ids)
    {
        foreach (TreeNode<AppObjectNode> node in AppObjectsTreeNodeView?.Source.Children)
        {
            SetCheckedRecurency(node, ids);
        }
    }

    /// <summary>
    /// Selects the last child item of the top-level item with this Id; nothing happens if the item,
    /// a child, or the child's generated container is missing.
    /// </summary>
    public void SelectLastForParent(long id)
    {
        TreeViewItem item = GetItem(id);

        if (item != null)
        {
            if (item.Items.Count > 0)
            {
                TreeNode<AppObjectNode> lastChild = item.Items[item.Items.Count - 1]
                    as TreeNode<AppObjectNode>;

                if (lastChild != null)
                {
                    TreeViewItem tviLastChild = item.ItemContainerGenerator
                        .ContainerFromItem(lastChild) as TreeViewItem;

                    if (tviLastChild != null)
                    {
                        treeView.SelectOne(tviLastChild);
                    }
                }
            }

        }
    }

    public void SelectParent(long id)
    {
        TreeViewItem item = GetItem(id);
        if (item != null)
        {
            treeView.SelectOne(item);
        }
    }

    /// <summary>
    /// ContextIdle runs after higher-priority work such as layout, by which time the item
    /// containers GetItem depends on are more likely to exist.
    /// </summary>
    public void SelectWithDelay(long id) => Dispatcher.BeginInvoke(
            DispatcherPriority.ContextIdle, new Action<long>(SelectParent), id);

    void treeView_MouseMove(object sender, MouseEventArgs e)
    {
        // Clearing the cache while the button is up means SelectedAppObjects returns null when the
        // tree has no selection.
        if (e.LeftButton == MouseButtonState.Released)
        {
            SelectedAppObjects = null;
        }
    }

    public event MouseButtonEventHandler PreviewMouseDown
    {
        add { treeView.PreviewMouseDown += value; }
        remove { treeView.PreviewMouseDown -= value; }
    }

    public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged
    {
        add { treeView.SelectedItemChanged += value; }
        remove { treeView.SelectedItemChanged -= value; }
    }

    #endregion

    /// <summary>
    /// Shows the progress bar, makes sure it runs on the UI thread, then starts the view's
    /// asynchronous refresh and hides the bar when that task ends, whatever its result.
    /// </summary>
    public void Refresh()
    {
        // Called before the thread check, so a call from a worker thread shows the bar once here
        // and again when the posted Refresh runs.
        ShowProgresBar();

        if (Dispatcher != null && !Dispatcher.CheckAccess())
        {
            // Re-posts itself at Background priority and returns so RefreshAsync is always started
            // from the dispatcher thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(Refresh));
            return;
        }

        AppObjectsTreeNodeView?.RefreshAsync().ContinueWith(HideProgressBar);
        EnableDisableSearchBox();
    }

    void HideProgressBar(Task<bool> obj)
    {
        Dispatcher?.BeginInvoke(DispatcherPriority.Background, () =>
        {
            progresBar.Visibility = Visibility.Hidden;
            VisibleOnRefresh?.Invoke(this, true);
            EnableDisableSearchBox();
        });
    }

    /// <summary>
    /// The search box is enabled only when a view exists and its Source Count is greater than 1.
    /// </summary>
    void EnableDisableSearchBox()
    {
        searchTextBox.IsEnabled = AppObjectsTreeNodeView != null
            ? AppObjectsTreeNodeView.Source.Count > 1
            : false;
    }

    bool IsCheckingAll { get; set; }

    /// <summary>
    /// Sets the check state of a node and its whole subtree to value.
    /// </summary>
    void SelectTreeRecurent(TreeNode<AppObjectNode> node, bool value)
    {
        IsCheckingAll = true;

        node.Value.IsChecked = value;

        if (node.HasChildren)
        {
            foreach (var childNode in node.Children)
            {
                SelectTreeRecurent(childNode, value);
            }
        }

        IsCheckingAll = false;
    }

    /// <summary>
    /// Applies the check state to every top-level node and therefore to the entire tree.
    /// </summary>
    public void SelectTreeRecurent(bool value)
    {
        foreach (var node in RootChildren)
        {
            if(node is TreeNode<AppObjectNode> tn)
            {
                SelectTreeRecurent(tn, value);
            }
        }
    }

    void MyCheckBox_AfterClick(object sender, RoutedEventArgs e)
    {
        RaiseAfterClickedElementEvent();
    }

    /// <summary>
    /// Collects Ids of nodes that show a check box and whose IsChecked equals selected; passing
    /// null returns the indeterminate ones. Nodes without a check box are skipped, but their
    /// children are still visited.
    /// </summary>
    public List<long> GetListSelectedItem(bool? selected)
    {
        var list = new List<long>();

        if (AppObjectsTreeNodeView != null)
        {
            foreach (var node in AppObjectsTreeNodeView.Source.Children)
            {
                GetListSelectedNodeRecurency(node, list, selected);
            }
        }

        return list;
    }

    void GetListSelectedNodeRecurency(
        TreeNode<AppObjectNode> node,
        List<long> list,
        bool? selected)
    {
        if (node.Value.IsChecked == selected)
        {
            if (node.Value.HasCheckBox)
            {
                list.Add(node.Value.AppObject.Id);
            }
        }

        if (node.HasChildren)
        {
            foreach (var child in node.Children)
            {
                GetListSelectedNodeRecurency(child, list, selected);
            }
        }
    }

    /// <summary>
    /// Sets check states from two Id lists with inverted meaning: Ids in selectedList become
    /// unchecked, Ids in nullableList become indeterminate, and all other nodes become checked.
    /// </summary>
    public void SelectDevice(List<long> selectedList, List<long> nullableList)
    {
        foreach (var node in RootChildren)
        {
            if (node is TreeNode<AppObjectNode> tn)
            {
                SelectDeviceRecurency(tn, selectedList, nullableList);
            }
        }
    }

    void SelectDeviceRecurency(TreeNode<AppObjectNode> node,
        List<long> selectedList,
        List<long> nullableList)
    {
        // selectedList is tested first, so an Id in both lists ends up unchecked rather than
        // indeterminate.
        if (selectedList.Any(x => x == node.Value.AppObject.Id))
        {
            node.Value.IsThreeState = false;
            node.Value.IsChecked = false;
        }
        else if (nullableList.Any(x => x == node.Value.AppObject.Id))
        {
            // IsThreeState is enabled only for the null case so the check box can display the
            // indeterminate state.
            node.Value.IsThreeState = true;
            node.Value.IsChecked = null;
        }
        else
        {
            node.Value.IsThreeState = false;
            node.Value.IsChecked = true;
        }

        if (node.HasChildren)
        {
            foreach (var child in node.Children)
            {
                SelectDeviceRecurency(child, selectedList, nullableList);
            }
        }
    }

    /// <summary>
    /// Expands every node below the root; FilterByName collapses leaves again on the next refresh,
    /// but not nodes with children.
    /// </summary>
    public void ExpandAllTree()
    {
        foreach (var node in RootChildren)
        {
            if (node is TreeNode<AppObjectNode> tn)
            {
                ExpandAllTreeNode(tn);
            }
        }
    }

    void ExpandAllTreeNode(TreeNode<AppObjectNode> node)
    {
        node.Value.IsExpanded = true;

        if (node.HasChildren)
        {
            foreach (TreeNode<AppObjectNode> currentNode in node.Children)
            {
                ExpandAllTreeNode(currentNode);
            }
        }
    }

    private void SearchTextBox_SearchRequest(object? sender, SearchEventArgs e)
    {
        switch (e.Operation)
        {
            // The old current search becomes the previous one, so a later CancelSearch goes back
            // exactly one step.
            case SearchOperation.Search:
                _previousSearch = _currentSearch;
                _currentSearch = new SearchParams(e.Text, e.MatchCase);
                break;
            case SearchOperation.CancelSearch:
                _currentSearch = _previousSearch;
                break;
            // Both searches are reset to defaults, whose null text matches every node.
            case SearchOperation.ClearSearch:
                _previousSearch = new SearchParams();
                _currentSearch = new SearchParams();
                break;
        }

        // The filter reads _currentSearch only during a refresh, so every operation ends with one.
        Refresh();
    }

    public void SetCheckBoxes(List<long> listOfIDs)
    {
        foreach (TreeNode<AppObjectNode> node in AppObjectsTreeNodeView.Root)
        {
            SetCheckBoxesTreeViewNode(node, listOfIDs);
        }
    }

    /// <summary>
    /// Post-order walk that checks nodes whose Id is in the list; nodes not listed keep their
    /// existing state.
    /// </summary>
    void SetCheckBoxesTreeViewNode(TreeNode<AppObjectNode> parent, List<long> listOfIDs)
    {
        if (parent.HasChildren)
        {
            foreach (TreeNode<AppObjectNode> child in parent.Children)
            {
                SetCheckBoxesTreeViewNode(child, listOfIDs);
            }
        }

        if (listOfIDs.Contains(parent.Value.AppObject.Id))
        {
            parent.Value.IsChecked = true;
        }
    }

    public void HideCheckBoxes(Type type)
    {
        foreach (TreeNode<AppObjectNode> node in AppObjectsTreeNodeView.Root)
        {
            HideCheckBoxesTreeViewNode(node, type);
        }
    }

    void HideCheckBoxesTreeViewNode(TreeNode<AppObjectNode> node, Type type)
    {
        if (node.HasChildren)
        {
            foreach (var child in node.Children)
            {
                HideCheckBoxesTreeViewNode(child, type);
            }
        }
        // Compares the exact runtime type, so objects of a derived type keep their check boxes.
        if (node.Value.AppObject.GetType() == type)
        {
            node.Value.HasCheckBox = false;
        }
    }

    public void SetHasCheckUncheckAll(bool visible)
    {
        foreach (TreeNode<AppObjectNode> node in AppObjectsTreeNodeView.Source)
        {
            SetHasCheckUncheckAll(node, visible);
        }
    }

    /// <summary>
    /// Only nodes with children receive the flag, since leaves have nothing to check or uncheck in
    /// bulk.
    /// </summary>
    void SetHasCheckUncheckAll(TreeNode<AppObjectNode> node, bool visible)
    {
        if (node.HasChildren)
        {
            node.Value.HasCheckUncheckAll = visible;
            foreach (var childNode in node.Children)
            {
                SetHasCheckUncheckAll(childNode, visible);
            }
        }
    }

    public void SetHasCheckUncheckAll(bool visible, bool checkState)
    {
        foreach (TreeNode<AppObjectNode> node in AppObjectsTreeNodeView.Root)
        {
            SetHasCheckUncheckAll(node, visible, checkState);
        }
    }

    /// <summary>
    /// Unlike the overload above, this one also sets IsChecked on every node, leaves included,
    /// while the visibility flag still goes only to nodes with children.
    /// </summary>
    void SetHasCheckUncheckAll(TreeNode<AppObjectNode> node, bool visible, bool checkState)
    {
        node.Value.IsChecked = checkState;

        if (node.HasChildren)
        {
            node.Value.HasCheckUncheckAll = visible;
            foreach (var childNode in node.Children)
            {
                SetHasCheckUncheckAll(childNode, visible, checkState);
            }
        }
    }

    void SelectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Select All is offered only in multiple-selection mode with a view Count greater than 1;
        // marking the event handled stops the query from routing further.
        e.CanExecute = SelectionMethod == SelectionMethod.Multiple
            && AppObjectsTreeNodeView.Count > 1;

        e.Handled = true;
    }

    void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        treeView.SelectAll();
    }

    void CheckNode(object sender, EventArgs e)
    {
        // The CheckUncheckControl's DataContext is the tree node it sits on, so the subtree under
        // it is checked and listeners are told through AfterClickedElement.
        var node = (TreeNode<AppObjectNode>)((CustomControls.CheckUncheckControl)sender).DataContext;
        SelectTreeRecurent(node, true);
        RaiseAfterClickedElementEvent();
    }

    void UncheckNode(object sender, EventArgs e)
    {
        var node = (TreeNode<AppObjectNode>)((CustomControls.CheckUncheckControl)sender).DataContext;
        SelectTreeRecurent(node, false);
        RaiseAfterClickedElementEvent();
    }

    void CheckAll(object sender, EventArgs e)
    {
        SelectTreeRecurent(true);
    }

    void UncheckAll(object sender, EventArgs e)
    {
        SelectTreeRecurent(false);
    }

    /// <summary>
    /// Refreshes node states for the given Ids, or for every node when the list is null. Once a
    /// node matches, its children get a null list, so the whole subtree under it is refreshed.
    /// IsPermanentDisconnect flows downward: each refreshed node takes its parent's value, and
    /// top-level nodes take their own checkPermanentDisconnect result. Example: with Ids [7], node
    /// 3 is skipped and its children are tested against [7]; node 7 matches and every descendant is
    /// refreshed.
    /// </summary>
    void RefreshTreeNodesStates(
        TreeNode<AppObjectNode> node,
        List<long> LAppObjectsId,
        bool isParentPermanentDisconnect)
    {
        bool found = false;
        if (LAppObjectsId == null || LAppObjectsId.Contains(node.Value.AppObject.Id))
        {
            found = true;
            // RefreshStates is posted to the UI thread because this walk runs under the lock and
            // may be reached from event threads.
            Dispatcher?.BeginInvoke(DispatcherPriority.Background, () =>
            {
                node.Value.RefreshStates();
            });

            if (node.Value.IsPermanentDisconnect != isParentPermanentDisconnect)
            {
                node.Value.IsPermanentDisconnect = isParentPermanentDisconnect;
            }
        }
        if (node.HasChildren)
        {
            if (found)
            {
                LAppObjectsId = null;
            }

            foreach (TreeNode<AppObjectNode> child in node.Children)
            {
                RefreshTreeNodesStates(child, LAppObjectsId, node.Value.IsPermanentDisconnect);
            }
        }
    }

    /// <summary>
    /// A state packet names one object, so only that object and its subtree are refreshed.
    /// </summary>
    void AppObjectStatesChanged(object s, GenericEventArgs<StateChangePacket> e)
    {
        if (e != null)
        {
            CheckTreeNodeStates(new List<long>() { e.EventData.AppObId });
        }
    }

    void CheckTreeNodeStates(List<long> LAppObjectsId)
    {
        lock (_syncRoot)
        {
            // Walks the unfiltered source under the lock, so nodes hidden by the search are
            // updated too.
            foreach (var node in AppObjectsTreeNodeView?.Source.Children)
            {
                RefreshTreeNodesStates(node, LAppObjectsId, node.Value.checkPermanentDisconnect());
            }
        }
    }

    void control_Unloaded(object sender, RoutedEventArgs e)
    {
        _isLoaded = false;

        // Handlers are removed on unload so the ClientSide singleton does not keep calling into a
        // control that is no longer shown; control_Loaded adds them again.
        if (IsConnectionStatus)
        {
            ClientSide.Instance.AppObjectsStateChanged -= AppObjectStatesChanged;
            ClientSide.Instance.AppObjectUpdated -= AppObjectUpdated;
        }
    }

    void AppObjectUpdated(object sender, AOUpdateEventArgs e)
    {
        if (e != null)
        {
            CheckTreeNodeStates(e.ListAOId);
        }
    }

    void buttonChangeView_Click(object sender, RoutedEventArgs e)
    {

    }

    void nComboBoxNameType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

    }

    /// <summary>
    /// Disables the search box, re-subscribes when connected, and refreshes. The disable is posted
    /// at Normal priority, so it runs after Refresh's own synchronous enable check, and the box
    /// stays disabled until HideProgressBar re-evaluates it when the refresh completes.
    /// </summary>
    void control_Loaded(object sender, RoutedEventArgs e)
    {
        Dispatcher?.BeginInvoke(() => searchTextBox.IsEnabled = false);

        if (IsConnectionStatus)
        {
            OnOffLights();
        }

        Refresh();
    }
}
