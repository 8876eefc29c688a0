/*
 * Builds and keeps current the list of restriction editors shown for a selection of visual
 * elements, then turns the edited values back into Restriction objects. RestrictionProperties
 * takes the elements and the full restriction list, and wraps each element with its own
 * restrictions in a VERestrictions. It creates one RestrictionProperty per restriction type found
 * among those wrappers. The RestrictionProperty.GetRestrictionProperty factory picks a subclass
 * from the property descriptor's type and attributes. Each subclass reads and writes every
 * selected element through the descriptor, and ObtainActualRestrictions gathers their output
 * together with the restrictions of elements that are not being edited.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DorsaTor.Essential;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Holds one RestrictionProperty per restriction type and reconciles that set in place, so
    /// items whose type and elements did not change keep their identity and their event
    /// subscriptions.
    /// </summary>
    public class RestrictionProperties : BindableBase, IEnumerable<RestrictionProperty>
    {
        /// <summary>
        /// Bound list of editors, at most one per RestrictionType; its order is kept across updates
        /// except for removals and appended new types.
        /// </summary>
        private ObservableCollection<RestrictionProperty> collection;
        /// <summary>
        /// Elements currently being edited, each paired with its restrictions; this and the next
        /// field stay null until ActualiseCollection or RenewCollection has run.
        /// </summary>
        private List<VERestrictions> veRestrictions;
        /// <summary>
        /// Full restriction list passed in, including restrictions for elements that are not in
        /// veRestrictions.
        /// </summary>
        private List<Restriction> restrictions;

        /// <summary>
        /// Raised whenever any property of any item added to the collection by the reconciling code
        /// changes, including changes in the list entries of list-based items.
        /// </summary>
        public event EventHandler CollectionItemHasChanged;

        /// <summary>
        /// The setter does not raise PropertyChanged; ActualiseCollection raises it explicitly
        /// after the contents are settled.
        /// </summary>
        public ObservableCollection<RestrictionProperty> Collection
        {
            get { return collection; }
            private set { collection = value; }
        }

        public RelayCommand CheckAllCmd { get; private set; }

        public RelayCommand UncheckAllCmd { get; private set; }

        public RestrictionProperties()
        {
            Collection = new ObservableCollection<RestrictionProperty>();
            CheckAllCmd = new RelayCommand(CheckAll);
            UncheckAllCmd = new RelayCommand(UncheckAll);
        }

        /// <summary>
        /// Requires an earlier ActualiseCollection call. The result is the untouched restrictions
        /// of elements outside the edited set followed by whatever each editor produces, so
        /// restrictions of unselected elements are never lost.
        /// </summary>
        internal List<Restriction> ObtainActualRestrictions()
        {
            // VisualElements is rebuilt from veRestrictions for every restriction tested here.
            var restrictionsWithOutFilter = new List<Restriction>(restrictions.Where(r => !VisualElements.Exists(ve => ve.Id == r.ElementID)));
            var restrictionsWithFilter = Collection.SelectMany(x => x.GetRestrictions());
            restrictionsWithOutFilter.AddRange(restrictionsWithFilter);
            return restrictionsWithOutFilter;
        }

        /// <summary>
        /// Starting from an empty collection makes every editor count as new in the reconcile step,
        /// so all items are replaced and freshly subscribed.
        /// </summary>
        internal void RenewCollection(List<VisualElement> veElements, List<Restriction> restrictionsList)
        {
            Collection = new ObservableCollection<RestrictionProperty>();
            ActualiseCollection(veElements, restrictionsList);
        }

        /// <summary>
        /// Reconciles the existing collection with the given elements; Initialize must come first
        /// because the reconcile step reads veRestrictions.
        /// </summary>
        internal void ActualiseCollection(List<VisualElement> veElements, List<Restriction> restrictionsList)
        {
            Initialize(veElements, restrictionsList);
            ActualiseExistingCollection();
            // Needed because Collection may have been replaced by RenewCollection, and the private
            // setter raises nothing.
            OnPropertyChanged("Collection");
        }

        private void Initialize(List<VisualElement> veElements, List<Restriction> restrictionsList)
        {
            restrictions = restrictionsList;
            // Each element gets only the restrictions whose ElementID equals its Id, so an element
            // with none still gets a wrapper with an empty sequence.
            veRestrictions = veElements.Select(x => new VERestrictions(x, restrictions.Where(r => r.ElementID == x.Id))).ToList();
        }

        /// <summary>
        /// Works in three passes over indexes taken from the original collection. It first replaces
        /// changed items at the same index, then removes types that vanished, then appends new
        /// types. Replacements keep the count, so the removal indexes stay valid when that pass
        /// runs afterwards.
        /// </summary>
        private void ActualiseExistingCollection()
        {
            var actualRestrictions = ObtainActualRestrictionProperties();
            var indexesToRemove = new List<int>();
            Dictionary<int, RestrictionProperty> indexToUpdatedRestrictionsMap = new Dictionary<int, RestrictionProperty>();
            for (int i = 0; i < Collection.Count; i++)
            {
                var existingRestriction = Collection[i];
                RestrictionType existingRestrictionType = existingRestriction.RestrictionType;
                // A type no longer produced by any selected element is marked for removal rather
                // than removed now, since removing here would shift the index i.
                if (!actualRestrictions.Select(x => x.RestrictionType).Contains(existingRestrictionType))
                {
                    indexesToRemove.Add(i);
                    continue;
                }
                var actualRestriction = actualRestrictions.First(x => x.RestrictionType == existingRestrictionType);
                // Equal means same type and the same sequence of VERestrictions; an equal item is
                // kept as it is, so its existing subscription and bound state survive.
                if (actualRestriction.Equals(existingRestriction))
                    continue;
                // Only replacement items get a new handler here; the handler on the item being
                // replaced is not detached.
                actualRestriction.PropertyChanged += (s, e) => FireCollectionItemHasChangedEvent();
                indexToUpdatedRestrictionsMap.Add(i, actualRestriction);
            }

            // Replacing by RemoveAt plus Insert at the same index keeps the item's position for
            // the bound view.
            foreach (var index in indexToUpdatedRestrictionsMap.Keys)
            {
                Collection.RemoveAt(index);
                Collection.Insert(index, indexToUpdatedRestrictionsMap[index]);
            }

            // Removing from the highest index down keeps lower indexes valid; for example, with
            // indexes 1 and 3 marked, removing 3 first leaves index 1 still pointing at the right
            // item.
            indexesToRemove.Reverse();
            foreach (var index in indexesToRemove)
                Collection.RemoveAt(index);

            // Types not yet present after replacements and removals are appended at the end with
            // an event handler attached.
            var newRestrictions = actualRestrictions.Where(x => !Collection.Select(y => y.RestrictionType).Contains(x.RestrictionType));
            foreach (var newRestriction in newRestrictions)
            {
                newRestriction.PropertyChanged += (s, e) => FireCollectionItemHasChangedEvent();
                Collection.Add(newRestriction);
            }
        }

        /// <summary>
        /// Builds a fresh editor for each distinct restriction type present on at least one
        /// element, covering exactly the elements that carry that type, with the type's property
        /// descriptor deciding the editor subclass.
        /// </summary>
        private List<RestrictionProperty> ObtainActualRestrictionProperties()
        {
            var actualRestrictions = new List<RestrictionProperty>();
            foreach (RestrictionType restrictionType in AllRestrictionsTypes)
            {
                // With elements A (types X, Y) and B (type Y), type X gets an editor over [A] and
                // type Y one over [A, B].
                var veRestrictionsToBeProcessed = veRestrictions.Where(x => x.RestrictionsTypes.Contains(restrictionType)).ToList();
                if (veRestrictionsToBeProcessed.Count > 0)
                {
                    var pd = RestrictionsDictionaries.GetPropertyDescriptorFor(restrictionType);
                    var restrictionProperty = RestrictionProperty.GetRestrictionProperty(restrictionType, veRestrictionsToBeProcessed, pd);
                    actualRestrictions.Add(restrictionProperty);
                }
            }
            return actualRestrictions;
        }

        /// <summary>
        /// Null-conditional invoke makes firing with no subscribers a no-op.
        /// </summary>
        private void FireCollectionItemHasChangedEvent()
        {
            CollectionItemHasChanged?.Invoke(this, EventArgs.Empty);
        }

        private List<VisualElement> VisualElements
        {
            get
            {
                return veRestrictions.Select(x => x.VElement).ToList();
            }
        }

        /// <summary>
        /// Flattens every element's types and keeps each type once, so each type yields at most one
        /// editor.
        /// </summary>
        private List<RestrictionType> AllRestrictionsTypes
        {
            get { return veRestrictions.SelectMany(x => x.RestrictionsTypes).ToList().Distinct().ToList(); }
        }

        /// <summary>
        /// Delegates to each item's Check, whose effect depends on the subclass; the base
        /// RestrictionProperty does nothing.
        /// </summary>
        private void CheckAll(Object param)
        {
            foreach (var item in Collection)
                item.Check();
        }

        private void UncheckAll(Object param)
        {
            foreach (var item in Collection)
                item.Uncheck();
        }

        /// <summary>
        /// Enumerates the current Collection instance, which RenewCollection may later replace.
        /// </summary>
        public IEnumerator<RestrictionProperty> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Edits one restriction type across several elements at once through a PropertyDescriptor
    /// applied to each VERestrictions; subclasses decide how values are converted into Restriction
    /// objects.
    /// </summary>
    public class RestrictionProperty : BindableBase, IEquatable<RestrictionProperty>
    {
        /// <summary>
        /// Elements sharing this restriction type; never empty when created by
        /// RestrictionProperties, which Value relies on for _items[0].
        /// </summary>
        protected List<VERestrictions> _items;
        protected PropertyDescriptor _propertyDescriptor;
        protected RestrictionType _restrictionType;

        internal RestrictionProperty(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
        {
            _restrictionType = restrictionType;
            _items = items;
            _propertyDescriptor = pd;
        }

        /// <summary>
        /// Shared value across all elements: null when they disagree, otherwise the common value.
        /// </summary>
        public object Value
        {
            get
            {
                // For example, element values true, false, true give two distinct values, so the
                // getter returns null and the view shows a mixed state.
                if (_items.Select(x => GetValueFor(x)).Distinct().Count() >= 2)
                    return null;

                // Reached when all elements agree, so the first element stands for all.
                return GetValueFor(_items[0]);
            }
            set
            {
                // Writing happens only when the new value differs from the current shared value; a
                // mixed (null) current value therefore lets any non-null value through, and the
                // write reaches every element.
                var oldValue = Value;
                if (!value.Equals(oldValue))
                {
                    foreach (var item in _items)
                    {
                        SetValueFor(item, value);
                    }
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Reads the UserPropertyDescription attribute from the descriptor and returns its Desc
        /// text.
        /// </summary>
        public string Description
        {
            get
            {
                return ((UserPropertyDescription)_propertyDescriptor.Attributes[typeof(UserPropertyDescription)]).Desc;
            }
        }

        /// <summary>
        /// Chooses the editor subclass by testing in a fixed order: bool type,
        /// List&lt;OrderKind&gt; type, then the log filter, readers, app objects filter, streams
        /// filter and measure filter attributes. The first match wins, and anything else falls back
        /// to the bool editor.
        /// </summary>
        internal static RestrictionProperty GetRestrictionProperty(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
        {
            var restrictionPropertyDefault = new RestrictionPropertyWithBool(restrictionType, items, pd);
            var propertyType = pd.PropertyType;
            if (propertyType == typeof(bool))
                return restrictionPropertyDefault;
            if (propertyType == typeof(List<OrderKind>))
                return new RestrictionPropertyWithOrders(restrictionType, items, pd);
            if (pd.Attributes[typeof(AttributeLogsFilterTemplate)] != null)
                return new RestrictionPropertyWithLogFilter(restrictionType, items, pd);
            if (pd.Attributes[typeof(AttributeReaders)] != null)
                return new RestrictionPropertyWithReaders(restrictionType, items, pd);
            // The app objects filter attribute is tested before the streams and measure
            // attributes, so a descriptor carrying it together with either of those gets the plain
            // app objects filter editor.
            if (pd.Attributes[typeof(AttributeAppObjectsFilter)] != null)
                return new RestrictionPropertyWithAppObjectsFilter(restrictionType, items, pd);
            if (pd.Attributes[typeof(AttributeStreamsSelectionFilter)] != null)
                return new RestrictionPropertyWithStreamsFilter(restrictionType, items, pd);
            if (pd.Attributes[typeof(AttributeMeasureElementsFilter)] != null)
                return new RestrictionPropertyWithMeasureFilter(restrictionType, items, pd);
            return restrictionPropertyDefault;
        }

        /// <summary>
        /// Base yields an empty list, which subclasses use as the start of their own result.
        /// </summary>
        public virtual List<Restriction> GetRestrictions()
        {
            return new List<Restriction>();
        }

        protected virtual object GetValueFor(VERestrictions item)
        {
            return _propertyDescriptor.GetValue(item);
        }

        protected virtual void SetValueFor(VERestrictions item, object value)
        {
            _propertyDescriptor.SetValue(item, value);
        }

        internal RestrictionType RestrictionType
        {
            get { return _restrictionType; }
        }

        /// <summary>
        /// Uses SequenceEqual, so the same elements in a different order count as unequal and cause
        /// a replacement during reconcile.
        /// </summary>
        public bool Equals(RestrictionProperty other)
        {
            return _restrictionType == other._restrictionType &&
                _items.SequenceEqual(other._items);
        }

        /// <summary>
        /// No-op hooks that CheckAll and UncheckAll call; subclasses override them to set their own
        /// notion of checked.
        /// </summary>
        internal virtual void Check()
        {

        }

        internal virtual void Uncheck()
        {

        }
    }

    /// <summary>
    /// Editor for a boolean restriction type; also the fallback editor from the factory.
    /// </summary>
    public class RestrictionPropertyWithBool : RestrictionProperty
    {
        public RestrictionPropertyWithBool(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor property)
            :base(restrictionType, items, property)
        {

        }

        /// <summary>
        /// Emits a RestrictionWithBool only for elements whose value
        /// RestrictionWithBool.IsNotDefault accepts, so elements at the default value produce no
        /// restriction.
        /// </summary>
        public override List<Restriction> GetRestrictions()
        {
            var result = base.GetRestrictions();
            foreach (var item in _items)
            {
                var val = (bool)GetValueFor(item);
                if (!RestrictionWithBool.IsNotDefault(val))
                    continue;
                var r = new RestrictionWithBool(_restrictionType, val, item.VElement.Id);
                result.Add(r);
            }
            return result;
        }

        /// <summary>
        /// Assigning Value writes true to every element and raises PropertyChanged, which
        /// RestrictionProperties relays as CollectionItemHasChanged.
        /// </summary>
        internal override void Check()
        {
            Value = true;
        }

        internal override void Uncheck()
        {
            Value = false;
        }

    }

    /// <summary>
    /// Editor whose state is a list of checkable entries; check and uncheck here apply to the
    /// entries, not to Value.
    /// </summary>
    public class RestrictionPropertyWithList : RestrictionProperty
    {
        public List<RestrictionPropertyListItem> RestrictionPropertiesList { get; set; }

        public RestrictionPropertyWithList(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
            : base(restrictionType, items, pd)
        {
            RestrictionPropertiesList = new List<RestrictionPropertyListItem>();
            // Commands for the editor's own buttons, separate from the CheckAllCmd and
            // UncheckAllCmd on RestrictionProperties.
            CheckAllCmd = new RelayCommand((param) => Check());
            UncheckAllCmd = new RelayCommand((param) => Uncheck());
        }

        public RelayCommand CheckAllCmd { get; private set; }

        public RelayCommand UncheckAllCmd { get; private set; }

        internal override void Check()
        {
            RestrictionPropertiesList.ForEach(x => x.Value = true);
        }

        internal override void Uncheck()
        {
            RestrictionPropertiesList.ForEach(x => x.Value = false);
        }
    }

    /// <summary>
    /// Fills the entry list with one entry per possible item of type T and converts each element's
    /// List&lt;T&gt; value into a RestrictionWithList&lt;T&gt;.
    /// </summary>
    public class RestrictionPropertyWithListOf<T> : RestrictionPropertyWithList
    {
        public RestrictionPropertyWithListOf(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd) :
            base(restrictionType, items, pd)
        {
            // AllPossibleItems and GetPropertyItem are virtual and run here before any derived
            // constructor body. The overrides in this document read only _items and
            // _propertyDescriptor, which the base constructor has already set.
            InitRestrictionPropertiesList();
        }

        /// <summary>
        /// Empty by default, which leaves the entry list empty unless a subclass overrides it.
        /// </summary>
        protected virtual IEnumerable<T> AllPossibleItems
        {
            get { return Enumerable.Empty<T>(); }
        }

        private void InitRestrictionPropertiesList()
        {
            foreach (T item in AllPossibleItems)
            {
                var ePropertyItem = GetPropertyItem(item);
                // Re-raises entry changes as a PropertyChanged on this editor, so the
                // RestrictionProperties handler sees them and fires CollectionItemHasChanged.
                ePropertyItem.PropertyChanged += (s, e) =>
                {
                    OnPropertyChanged("InitRestrictionPropertiesList");
                };
                RestrictionPropertiesList.Add(ePropertyItem);
            }
        }

        protected virtual RestrictionPropertyListItem GetPropertyItem(T obj)
        {
            return new RestrictionPropertyListItem(_propertyDescriptor);
        }

        /// <summary>
        /// Casts each element's value to List&lt;T&gt; and skips values that
        /// RestrictionWithList&lt;T&gt;.IsNotDefault rejects.
        /// </summary>
        public override List<Restriction> GetRestrictions()
        {
            var result = base.GetRestrictions();
            foreach (var item in _items)
            {
                var val = (List<T>)GetValueFor(item);
                if (!RestrictionWithList<T>.IsNotDefault(val))
                    continue;
                var r = new RestrictionWithList<T>(_restrictionType, val, item.VElement.Id);
                result.Add(r);
            }
            return result;
        }
    }

    /// <summary>
    /// Editor whose value is a filter id stored as long, offered as a choice among the filters from
    /// ConfigGroupsAndUsersViewModel.AllFilters.
    /// </summary>
    public class RestrictionPropertyWithLogFilter : RestrictionProperty
    {
        public RestrictionPropertyWithLogFilter(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
            : base(restrictionType, items, pd)
        {

        }

        public override List<Restriction> GetRestrictions()
        {
            var result = base.GetRestrictions();
            foreach (var item in _items)
            {
                // The descriptor value is unboxed to long here, so the underlying property must
                // hold a long.
                var val = (long)GetValueFor(item);
                if (!RestrictionWithLong.IsNotDefault(val))
                    continue;
                var r = new RestrictionWithLong(_restrictionType, val, item.VElement.Id);
                result.Add(r);
            }
            return result;
        }

        public IEnumerable<Filter> Filters
        {
            get { return ConfigGroupsAndUsersViewModel.AllFilters; }
        }

        /// <summary>
        /// Maps between the id in Value and a Filter object for a selector control.
        /// </summary>
        public Filter SelectedFilter 
        {
            get
            {
                // A null Value means the elements hold different ids, so no single filter is
                // shown; an id with no matching filter also gives null.
                if (Value != null)
                   return Filters.FirstOrDefault(x => x.Id == (long)Value);
                return null;
            }
            set
            {
                // Goes through the Value setter, so the id is written to every element.
                Value = value.Id;
               
            }
        }
    }

    /// <summary>
    /// List editor with one entry per current application object id, where Check and Uncheck affect
    /// only the entries whose id is in FilteredItems.
    /// </summary>
    public class RestrictionPropertyWithAppObjects : RestrictionPropertyWithListOf<long>
    {
        public RestrictionPropertyWithAppObjects(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
            : base(restrictionType, items, pd)
        {
        }

        protected override RestrictionPropertyListItem GetPropertyItem(long objId)
        {
            return new RestrictionPropertyListItemWithAppObject(objId, _items, _propertyDescriptor);
        }

        /// <summary>
        /// Delegate for the view to test whether an id belongs to FilteredItems; it re-evaluates
        /// FilteredItems on each call.
        /// </summary>
        public Func<long, bool> IsFiltered { get { return (appObjId) => FilteredItems.Contains(appObjId); } }

        protected virtual IEnumerable<long> FilteredItems { get { return AllPossibleItems; } }

        /// <summary>
        /// Read from the ClientSide singleton on every access, so results follow its current
        /// objects.
        /// </summary>
        protected List<AppObject> CurrentAppObjects { get { return ClientSide.Instance.CurrentAppObjects; } }

        protected override IEnumerable<long> AllPossibleItems
        {
            get
            {
                var allIds = CurrentAppObjects.Select(x => x.Id).ToList();
                // Adds an extra entry with id 0 besides the ids of the current application
                // objects.
                allIds.Add(0L);
                return allIds;
            }
        }

        internal override void Check()
        {
            CheckForFilteredRestrictions(true);
        }

        internal override void Uncheck()
        {
            CheckForFilteredRestrictions(false);
        }

        /// <summary>
        /// Sets Value only on entries whose Item is in FilteredItems, leaving the others unchanged.
        /// </summary>
        private void CheckForFilteredRestrictions(bool value)
        {
            var restrictionsCast = RestrictionPropertiesList;
            // Assumes every entry is a RestrictionPropertyListItemWithAppObject; FilteredItems is
            // evaluated again for each entry tested.
            var filteredResrictions = restrictionsCast.Cast<RestrictionPropertyListItemWithAppObject>().Where(x => FilteredItems.Contains(x.Item));
            foreach (var item in filteredResrictions)
            {
                item.Value = value;
            }
        }
    }

    /// <summary>
    /// App object list editor whose Check and Uncheck are limited to readers available on the
    /// selected elements.
    /// </summary>
    public class RestrictionPropertyWithReaders : RestrictionPropertyWithAppObjects
    {
        public RestrictionPropertyWithReaders(RestrictionType restrictionType, List<VERestrictions> items,  PropertyDescriptor pd)
            :base(restrictionType, items, pd)
        {

        }

        protected override RestrictionPropertyListItem GetPropertyItem(long doorId)
        {
            return new RestrictionPropertyListItemWithReader(doorId, _items, _propertyDescriptor);
        }

        /// <summary>
        /// Collects PossibleReaders from elements implementing IReaders, dropping duplicate readers
        /// before taking their ids.
        /// </summary>
        protected override IEnumerable<long> FilteredItems
        {
            get 
            {
                return _items.Select(x => x.VElement).OfType<IReaders>().SelectMany(x => x.PossibleReaders).Distinct().Select(x => x.Id); 
            }
        }
    }

    /// <summary>
    /// List editor for order kinds, offering only kinds that some selected device element can take.
    /// </summary>
    public class RestrictionPropertyWithOrders : RestrictionPropertyWithListOf<OrderKind>
    {
        public RestrictionPropertyWithOrders(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
            : base(restrictionType, items, pd)
        {

        }

        protected override RestrictionPropertyListItem GetPropertyItem(OrderKind obj)
        {
            return new OrderRestrictionProperty(obj, _items, _propertyDescriptor);
        }

        /// <summary>
        /// Elements that are not DeviceElement add nothing, so a selection without device elements
        /// gives an empty entry list.
        /// </summary>
        protected override IEnumerable<OrderKind> AllPossibleItems
        {
            get
            {
                return _items.Select(x => x.VElement).OfType<DeviceElement>().SelectMany(x => x.PossibleOrders).Select(o => o.Kind).Distinct();
            }
        }
    }

    /// <summary>
    /// Editor whose element values are ObjectsFilter instances. Value maps to each filter's
    /// UseFilter flag, while the list entries edit the filters' object selections.
    /// </summary>
    public class RestrictionPropertyWithAppObjectsFilter : RestrictionPropertyWithAppObjects
    {
        public RestrictionPropertyWithAppObjectsFilter(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
            : base(restrictionType, items, pd)
        {
        }

        protected override RestrictionPropertyListItem GetPropertyItem(long appObjId)
        {
            return new ObjectsFilterRestrictionProperty(appObjId, _items, _propertyDescriptor);
        }

        /// <summary>
        /// Builds its own list instead of calling the base, and emits the whole ObjectsFilter, not
        /// only the UseFilter flag, for every element that RestrictionWithFilter.IsNotDefault
        /// accepts.
        /// </summary>
        public override List<Restriction> GetRestrictions()
        {
            var result = new List<Restriction>();
            foreach (var item in _items)
            {
                // Uses GetObjectsFilter directly because the overridden GetValueFor returns only
                // the bool flag.
                var val = GetObjectsFilter(item);
                if (!RestrictionWithFilter.IsNotDefault(val))
                    continue;
                var r = new RestrictionWithFilter(_restrictionType, val, item.VElement.Id);
                result.Add(r);
            }
            return result;
        }

        private ObjectsFilter GetObjectsFilter(VERestrictions item)
        {
            return base.GetValueFor(item) as ObjectsFilter;
        }

        /// <summary>
        /// Redirects the shared Value logic to UseFilter, so the mixed-state null and the
        /// write-to-all behaviour apply to the flag.
        /// </summary>
        protected override object GetValueFor(VERestrictions item)
        {
            return GetObjectsFilter(item).UseFilter;
        }

        /// <summary>
        /// Turns the filter on for every element, then checks the entries whose id is in
        /// FilteredItems.
        /// </summary>
        internal override void Check()
        {
            Value = true;
            base.Check();
        }

        internal override void Uncheck()
        {
            Value = false;
            base.Uncheck();
        }

        /// <summary>
        /// Writes the flag on the existing ObjectsFilter instance instead of replacing the
        /// descriptor value.
        /// </summary>
        protected override void SetValueFor(VERestrictions item, object value)
        {
            GetObjectsFilter(item).UseFilter = (bool)value;
        }
    }

    /// <summary>
    /// Filter editor whose Check and Uncheck touch only entries for application objects that are
    /// Common.Stream instances.
    /// </summary>
    public class RestrictionPropertyWithStreamsFilter : RestrictionPropertyWithAppObjectsFilter
    {
        public RestrictionPropertyWithStreamsFilter(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
            : base(restrictionType, items, pd)
        {
        }

        protected override IEnumerable<long> FilteredItems
        {
            get { return CurrentAppObjects.OfType<Common.Stream>().Select(x => x.Id); }
        }
    }

    /// <summary>
    /// Filter editor whose Check and Uncheck touch only entries for application objects
    /// implementing IMeasurment.
    /// </summary>
    public class RestrictionPropertyWithMeasureFilter : RestrictionPropertyWithAppObjectsFilter
    {
        public RestrictionPropertyWithMeasureFilter(RestrictionType restrictionType, List<VERestrictions> items, PropertyDescriptor pd)
            : base(restrictionType, items, pd)
        {
        }

        protected override IEnumerable<long> FilteredItems
        {
            get
            {
                return CurrentAppObjects.OfType<IMeasurment>().Select(x => x.Id);
            }
        }
    }
}
