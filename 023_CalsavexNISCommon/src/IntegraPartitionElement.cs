/*
 * Keeps this partition element's own list of orders and answers order lookups from it. On first
 * read the list is filled from PossibleOrders. setOrderSettings takes incoming orders, finds the
 * stored order with the same Kind and copies the pin settings onto it. Only the two pin order
 * types have fields to copy; any other matched kind is left as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class IntegraPartitionElement : PartitionElement, ISettingOrder
    {
        public IntegraPartitionElement()
            : base()
        {
        }

        public IntegraPartitionElement(Partition partition)
            : base(partition)
        {
        }
       
        protected List<Order> settingOrders;
        [UserPropertyOrderSettings("Orders settings")]
        public List<Order> SettingOrder
        {
            get
            {
                // Lazy fill: until a list is assigned, the first read takes PossibleOrders.
                // Assigning null makes the next read fall back to PossibleOrders again.
                if(settingOrders == null)
                {
                    settingOrders = PossibleOrders;
                }
                return settingOrders;
            }
            set
            {
                settingOrders = value;
            }
        }

        private Order getFromSettingOrders(Order order)
        {
           // Returns the first stored order with the same Kind, or null. If several stored orders
           // share a Kind, only the first is ever updated.
           return  SettingOrder.Where(xx => xx.Kind == order.Kind).FirstOrDefault();            
        }
        private void setOrder(Order settingOrder, Order Order)
        {
            // The time-period type is tested first so that it also gets hours, minutes and
            // seconds. If the stored and incoming orders don't both match a branch, nothing is
            // copied.
            if(settingOrder is PinRequiredWitTimePeriodOrder && Order is PinRequiredWitTimePeriodOrder)
            {
                var settOrder = settingOrder as PinRequiredWitTimePeriodOrder;
                var order = Order as PinRequiredWitTimePeriodOrder;
                settOrder.CodeWithPrefixIsDeclared = order.CodeWithPrefixIsDeclared;
                settOrder.CodeWithPrefixIsRequired = order.CodeWithPrefixIsRequired;
                settOrder.CodeWithPrefix = order.CodeWithPrefix;
                settOrder.UserCanSetTimePeriod = order.UserCanSetTimePeriod;
                settOrder.Seconds = order.Seconds;
                settOrder.Minutes = order.Minutes;
                settOrder.Hours = order.Hours;
            }
            else if (settingOrder is PinRequiredOrder && Order is PinRequiredOrder)
            {
                var settOrder = settingOrder as PinRequiredOrder;
                var order = Order as PinRequiredOrder;
                settOrder.CodeWithPrefixIsDeclared = order.CodeWithPrefixIsDeclared;
                settOrder.CodeWithPrefixIsRequired = order.CodeWithPrefixIsRequired;
                settOrder.CodeWithPrefix = order.CodeWithPrefix;
            }
        }

        public override Order ObtainOrder(OrderKind kindOfOrder)
        {
            return SettingOrder.FirstOrDefault(x => x.Kind == kindOfOrder);
        }
        public void setOrderSettings(List<Order> orders)
        {
            // An incoming order whose Kind has no stored counterpart is skipped, so this can
            // update orders but never add them.
            for(int i = 0; i < orders.Count; i++)
            {
                var settingOrder = getFromSettingOrders(orders[i]);
                if (settingOrder != null)
                  setOrder(settingOrder, orders[i]);  
            }
        }
        /// <summary>
        /// Does the same Kind lookup as getFromSettingOrders, exposed for callers.
        /// </summary>
        public Order getSettingOrder(Order o)
        {
            return SettingOrder.Where(xx => xx.Kind == o.Kind).FirstOrDefault();
        }
    }
} 
