/*
 * Pairs a display name with an arbitrary value and an optional tag, and hangs under a hierarchy
 * parent from the base class. Name and Val are fixed after construction while Tag stays writable.
 * ToString shows the name, which is "Unknown" when the parameterless constructor is used, and
 * comparison sorts by name.
 */
using System;
using System.ComponentModel;

namespace Quasaren.Common.Base.Config
{
    /// <summary>
    /// IValueDesc with hierarchy link and comparator.
    /// </summary>
    [Serializable]
    [Editor(typeof(global::Quasaren.Common.CtrlsProperty.ListBoxUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class ValueDescObj : HierarchyObject, IComparable
    {
        protected object tag = null;
        protected object val = null;
        protected string name = "Unknown";

        public ValueDescObj()
        {
        }

        public ValueDescObj(string name, object val)
        {
            this.name = name;
            this.val = val;
        }

        public ValueDescObj(string name, object val, object tag)
        {
            this.name = name;
            this.val = val;
            this.tag = tag;
        }


        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public object Val
        {
            get { return val; }
        }

        public string Name
        {
            get { return name; }
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// An argument that is not a ValueDescObj, including null, returns 0. Otherwise the result
        /// is the culture-sensitive comparison of both names, which throws if this name is null.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            int res = 0;
            if (obj is ValueDescObj)
            {
                var other = (ValueDescObj) obj;
                res = Name.CompareTo(other.Name);
            }

            return res;
        }
    }
}
