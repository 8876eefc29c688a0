/*
 * An order listing subscription entries for one target identified by UniteId. Two such orders are
 * equal when kind, UniteId and the entry lists match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable, XmlInclude(typeof(UniteSubscriptionOrderItem))]
    public class UniteSubscriptionsOrder : Order
    {
        public List<UniteSubscriptionOrderItem> Subscriptions { get; set; }
        public long UniteId { get; set; }

        public UniteSubscriptionsOrder(OrderKind kind, long id):this(kind)
        {
            this.UniteId = id;
        }

        public UniteSubscriptionsOrder(OrderKind kind)
            : base(kind)
        {

        }
        
        public UniteSubscriptionsOrder() { }


        /// <summary>
        /// Returns true, meaning the lists count as equal, when either list is null; an order
        /// without a list therefore equals any order of the same kind and id. Otherwise the counts
        /// must match. With duplicate keys only the first new entry with that key is checked, so
        /// old [A:true, A:true] and new [A:true, A:false] pass.
        /// </summary>
        private bool CompareActions(List<UniteSubscriptionOrderItem> newActions)
        {
            if (Subscriptions == null)
            {
                return true;
            }
            if (newActions == null)
            {
                return true;
            }
            if (Subscriptions.Count != newActions.Count)
            {
                return false;
            }
            // Every old entry must have an entry with the same key and an equal value in the new list.
            foreach (var old in Subscriptions)
            {
                var newSubscr =
                    newActions.Where(x => x.Key == old.Key).FirstOrDefault();
                if (newSubscr == null)
                {
                    return false;
                }
                else if (old.CompareTo(newSubscr) != 0)
                {
                    // Any differing entry means the lists have changed.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks kind first, then UniteId, then the lists. Only objects of this type can return 0,
        /// and null returns 1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj != null)
            {
                var o = obj as UniteSubscriptionsOrder;
                if (o != null)
                {
                    if (base.CompareTo(obj) == 0)
                    {
                        if (UniteId == o.UniteId)
                        {
                            if (CompareActions(o.Subscriptions))
                            {
                                return 0;
                            }
                        }
                    }
                    return 1;
                }
            }
            return 1;
        }

    }
}
