/*
 * Holds one restriction as a RestrictionType, the id of the element it applies to and an untyped
 * value; the XmlInclude list lets XmlSerializer write and read the listed derived types wherever a
 * Restriction is declared.
 */
using System;
using Calsavex.NIS.Common;


namespace DorsaTor.Essential
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(RestrictionWithBool))]
    [System.Xml.Serialization.XmlInclude(typeof(RestrictionWithList<OrderKind>))]
    [System.Xml.Serialization.XmlInclude(typeof(RestrictionWithList<long>))]
    [System.Xml.Serialization.XmlInclude(typeof(ObjectsFilter))]
    [System.Xml.Serialization.XmlInclude(typeof(RestrictionWithFilter))]
    [System.Xml.Serialization.XmlInclude(typeof(RestrictionWithLong))]
    public class Restriction
    {

        protected object value;
        public Restriction() { }
        public Restriction(RestrictionType type, object value,long elementId)
        {
            Type = type;
            this.value = value;
            ElementID = elementId;
        }

        public RestrictionType Type { get; set; }
        public long ElementID { get; set; }

        /// <summary>
        /// Casts the stored object straight to T, so asking for the wrong type throws
        /// InvalidCastException.
        /// </summary>
        public T GetValue<T>()
        {
            return (T)value;
        }
        public object Value { get { return value; } }
    }
}
