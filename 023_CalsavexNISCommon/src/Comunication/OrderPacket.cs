/*
 * Pairs an Order with an app object id; the parameterless constructor leaves both unset.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class OrderPacket
    {
        public Order MyOrder { get; set; }
        public long AppObjectId { get; set; }

        public OrderPacket() { }

        public OrderPacket(Order order, long appObjectId)
        {
            MyOrder = order;
            AppObjectId = appObjectId;
        }
    }
}
