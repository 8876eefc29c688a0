/*
 * One subscription entry with a name, a key and a nullable state; Change overwrites all three with
 * another entry's values.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class UniteSubscriptionOrderItem : IComparable
    {
        public UniteSubscriptionOrderItem()
        {
        }

        public void Change(UniteSubscriptionOrderItem newEl)
        {
            this.State = newEl.State;
            Key = newEl.Key;
            Name = newEl.Name;
        }

        public string Name { get; set; }
        public string Key { get; set; }
        public bool? State { get; set; }

        /// <summary>
        /// An equality test on Key and State only, ignoring Name. It returns 0 on a match and -1
        /// otherwise, including for null or another type. A null State equals only null.
        /// </summary>
        public int CompareTo(object obj)
        {
            var o = obj as UniteSubscriptionOrderItem;
            if (o != null && Key == o.Key)
            {
                if (State == o.State)
                {
                    return 0;
                }
            }
            return -1;
        }
    }
}
