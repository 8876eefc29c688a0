/*
 * ArrayList-based collections typed by T that make themselves the Parent of every HierarchyObject
 * they take in, both at construction and through AddItem.
 */
using System;
using System.Collections;

namespace Quasaren.Common.Base.Config
{
    [Serializable]
    public class ValueDescCollection<T> : ArrayList
    {
        public ValueDescCollection(T[] source)
        {
            AddRange(source);
            // Each element must be a HierarchyObject, or this cast throws InvalidCastException; a
            // null source already fails in AddRange.
            foreach (HierarchyObject hob in this)
            {
                hob.Parent = this;
            }
        }

        /// <summary>
        /// Unchecked cast: an element added through the untyped ArrayList members that is not a T
        /// throws here.
        /// </summary>
        public T GetItem(int index)
        {
            return (T)this[index];
        }

        public void AddItem(T item)
        {
            // Items that are not HierarchyObjects are dropped silently, so the collection holds
            // only elements that have a Parent.
            if (item is HierarchyObject)
            {
                (item as HierarchyObject).Parent = this;
                Add(item);
            }
        }

    }
    /// <summary>
    /// Typed collection for ValueInt entries, with the same Parent assignment.
    /// </summary>
    public class ValueIntCollection : ValueDescCollection<ValueInt>
    {
        public ValueIntCollection(ValueInt[] values)
            : base(values)
        {

        }
    }
}
