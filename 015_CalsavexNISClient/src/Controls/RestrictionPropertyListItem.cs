/*
 * Represents one candidate value, an enum member or a long id, against a group of VERestrictions
 * objects, and reports as a three-state Value whether each restriction's list holds that
 * candidate. The list is read from each restriction through the PropertyDescriptor given at
 * construction. Setting Value adds or removes the candidate in every restriction of the group and
 * raises a change notice. Subclasses narrow the group to restrictions whose element can take the
 * candidate, read the ids of an ObjectsFilter instead of a plain list, or supply the Description
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using DorsaTor.Essential;
using Translation;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// In this base row Description is empty and Value is a plain auto-property; the generic
    /// subclass replaces the Value logic.
    /// </summary>
    public class RestrictionPropertyListItem : BindableBase
    {
        protected PropertyDescriptor _propertyDescriptor;
        /// <summary>
        /// Filled by the generic subclass's constructor, not by this class.
        /// </summary>
        protected List<VERestrictions> _items;

        public virtual String Description
        {
            get { return String.Empty; }
        }

        public virtual Nullable<bool> Value { get; set; }

        public RestrictionPropertyListItem(PropertyDescriptor pd)
        {
            _propertyDescriptor = pd;
        }
    }

    public abstract class RestrictionPropertyListItemWith<T> : RestrictionPropertyListItem
    {
        protected T _objItem;

        public RestrictionPropertyListItemWith(T objItem, List<VERestrictions> items, PropertyDescriptor pd)
            : base(pd)
        {
            // The candidate is stored before GetItemsWithObjectItem runs because the overrides
            // filter on it.
            _objItem = objItem;
            _items = GetItemsWithObjectItem(items);
        }

        public override Nullable<Boolean> Value
        {
            get
            {
                // One flag per restriction in the group: whether its list contains the candidate.
                List<Boolean> x = _items.Select(item => GetList(item).Contains(_objItem)).ToList();

                // Mixed flags give null: [true, false, true] has two distinct values, so the state
                // is indeterminate, while [true, true] gives true. With no restrictions in the
                // group the list is empty and FirstOrDefault yields false.
                if (x.Distinct().Count() >= 2)
                    return null;
                return x.FirstOrDefault();
            }

            set
            {
                // Compares with the computed state, so setting the current state writes nothing
                // and raises no notice. Setting true on a mixed (null) state writes to every
                // restriction.
                if (!value.Equals(Value))
                {
                    foreach (VERestrictions veRestrictions in _items)
                        SetRestriction(veRestrictions, (bool)value);
                    OnPropertyChanged("Value");
                }
            }
        }

        protected virtual List<T> GetList(VERestrictions veRestrictions)
        {
            return _propertyDescriptor.GetValue(veRestrictions) as List<T>;
        }

        private void SetRestriction(VERestrictions veRestrctions, Boolean shouldExists)
        {
            List<T> x = GetList(veRestrctions);
            Boolean exists = x.Contains(_objItem);

            // Adds only when absent and removes only when present, so repeated sets never
            // duplicate the candidate.
            if (shouldExists && !exists)
                x.Add(_objItem);
            else
                if (!shouldExists && exists)
                    x.Remove(_objItem);
        }

        protected virtual List<VERestrictions> GetItemsWithObjectItem(List<VERestrictions> items)
        {
            return items;
        }

        public T Item
        {
            get { return _objItem; }
        }
    }

    public class RestrictionPropertyListItemWithEnum<TEnum> : RestrictionPropertyListItemWith<TEnum>
        where TEnum : struct, IConvertible
    {
        public RestrictionPropertyListItemWithEnum(TEnum objItem, List<VERestrictions> items, PropertyDescriptor pd)
            : base(objItem, items, pd)
        { }

        public override String Description
        {
            // Text is the dictionary.Instance entry keyed by the enum member's name.
            get { return dictionary.Instance[_objItem.ToString()]; }
        }
    }

    public class RestrictionPropertyListItemWithAppObject : RestrictionPropertyListItemWith<long>
    {
        public RestrictionPropertyListItemWithAppObject(long objItemId, List<VERestrictions> items, PropertyDescriptor pd)
            : base(objItemId, items, pd)
        { }
    }

    public class RestrictionPropertyListItemWithReader : RestrictionPropertyListItemWithAppObject
    {
        public RestrictionPropertyListItemWithReader(long objItemId, List<VERestrictions> items, PropertyDescriptor pd)
            : base(objItemId, items, pd)
        {
        }

        /// <summary>
        /// Keeps only restrictions whose element lists a possible reader with this id, so the row
        /// edits only elements that can use that reader.
        /// </summary>
        protected override List<VERestrictions> GetItemsWithObjectItem(List<VERestrictions> items)
        {
            return items.Where(x => (x.VElement as IReaders).PossibleReaders.Select(d => d.Id).Contains(_objItem)).ToList();
        }
    }

    public class OrderRestrictionProperty : RestrictionPropertyListItemWithEnum<OrderKind>
    {
        public OrderRestrictionProperty(OrderKind orderKind, List<VERestrictions> items, PropertyDescriptor pd)
            : base(orderKind, items, pd)
        { }

        protected override List<VERestrictions> GetItemsWithObjectItem(List<VERestrictions> items)
        {
            // Keeps only restrictions whose DeviceElement offers an order of this kind.
            return items.Where(x => (x.VElement as DeviceElement).PossibleOrders.Select(o => o.Kind).Contains(_objItem)).ToList();
        }

        public override String Description
        {
            get { return _objItem.ObtainTranslation(); }
        }
    }

    public class ObjectsFilterRestrictionProperty : RestrictionPropertyListItemWithAppObject
    {
        public ObjectsFilterRestrictionProperty(long appObjectId, List<VERestrictions> items, PropertyDescriptor pd)
            : base(appObjectId, items, pd)
        { }

        protected override List<long> GetList(VERestrictions veRestrictions)
        {
            // The descriptor yields an ObjectsFilter here, and its ObjectsIds list is the one read
            // and edited.
            return (_propertyDescriptor.GetValue(veRestrictions) as ObjectsFilter).ObjectsIds;
        }
    }
}
