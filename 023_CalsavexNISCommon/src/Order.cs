/*
 * The base of the order hierarchy. An order is identified by its OrderKind and displayed as that
 * kind's translation. XmlInclude names each subclass, so XML serialization can write and read any
 * of them through the base type under the element name Order.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable, XmlType("Order")]
    [XmlInclude(typeof(PinRequiredOrder)),
     XmlInclude(typeof(PinRequiredWitTimePeriodOrder)),
     XmlInclude(typeof(NumericOrder)),
     XmlInclude(typeof(TimeSetOrder)),
     XmlInclude(typeof(RangeSelectedOrder)),
     XmlInclude(typeof(StentofonCallOrder)),
     XmlInclude(typeof(AmbientRangeSelectedOrder)),
     XmlInclude(typeof(UniteSubscriptionsOrder)),
     XmlInclude(typeof(UniteSendBaseMessageOrder)),
     XmlInclude(typeof(EnableAfterRestartOrder)),
     XmlInclude(typeof(OffsetOrder))]
    public class Order : IComparable
    {
        /// <summary>
        /// NonSerialized keeps binary serialization from writing it. The field is private, so XML
        /// serialization skips it too; it is set only through SetSource.
        /// </summary>
        [NonSerialized]
        private object source;
        internal object Source => source;

        public OrderKind Kind { get; set; }

        public Order(OrderKind kind)
        {
            Kind = kind;
        }

        public Order()
        {
        }

        public override string ToString()
        {
            return Kind.ObtainTranslation();
        }

        /// <summary>
        /// An equality test, not an ordering: it returns 0 when obj is any Order, subclasses
        /// included, of the same kind, and 1 otherwise, including for null.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj is Order)
            {
                var o = obj as Order;
                if (Kind == o.Kind)
                {
                    return 0;
                }
            }
            return 1;
        }

        public void SetSource(object sourceObj)
        {
            source = sourceObj;
        }
    }
}
