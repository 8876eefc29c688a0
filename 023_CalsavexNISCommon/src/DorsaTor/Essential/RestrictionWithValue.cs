using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorsaTor.Essential
{
    /// <summary>
    /// A restriction whose value has the type T; StoredValue is the value as written to the
    /// configuration.
    /// </summary>
    [Serializable]
    public class RestrictionWithValue<T> : Restriction
    {
        public RestrictionWithValue()
        {
        }

        public RestrictionWithValue(RestrictionType type, object value, long elementId)
            : base(type, value, elementId)
        {
        }

        [XmlElement("Value")]
        public T StoredValue
        {
            get { return value is T typed ? typed : default(T); }
            set { this.value = value; }
        }
    }

    [Serializable]
    public class RestrictionWithBool : RestrictionWithValue<bool>
    {
        public RestrictionWithBool()
        {
        }

        public RestrictionWithBool(RestrictionType type, object value, long elementId)
            : base(type, value, elementId)
        {
        }

        /// <summary>
        /// False is the unset value.
        /// </summary>
        public static bool IsNotDefault(bool value)
        {
            return value;
        }
    }

    [Serializable]
    public class RestrictionWithList<T> : RestrictionWithValue<List<T>>
    {
        public RestrictionWithList()
        {
        }

        public RestrictionWithList(RestrictionType type, object value, long elementId)
            : base(type, value, elementId)
        {
        }

        /// <summary>
        /// A null or empty list is the unset value.
        /// </summary>
        public static bool IsNotDefault(List<T> value)
        {
            return value != null && value.Count > 0;
        }
    }
}
