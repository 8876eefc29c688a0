/*
 * Gives a property editor access to the order settings of selected visual elements. The two
 * getters read only the first element in the selection. SetOrders writes the given list to every
 * selected element that implements ISettingOrder.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Comunication;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Both getters return null when the selection list is null or its first element does not
	/// implement ISettingOrder.
	/// </summary>
	public class UserPopertyWithOrderSettings: UserProperty
    {
        #region Constructor
        public UserPopertyWithOrderSettings(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            
        }
        #endregion


        #region Getters

        public List<Order> GetSettingOrder
        {
            get {
                List<Order> orders = null;
                // Only _instance[0] decides the result, even when several elements are selected.
                if (_instance != null && _instance[0] is ISettingOrder)
                {
                    orders = (_instance[0] as ISettingOrder).SettingOrder;
                }
                return orders;
            }
        }

        public List<Order> GetPossibleOrders
        {
            get
            {
                List<Order> orders = null;
                if (_instance != null && _instance[0] is ISettingOrder)
                {
                    orders = (_instance[0] as ISettingOrder).PossibleOrders;
                }
                return orders;
            }
        }


        #endregion

        /// <summary>
        /// Elements that do not implement ISettingOrder are skipped, so a mixed selection updates
        /// only the elements that support order settings.
        /// </summary>
        public void SetOrders(List<Order> orders)
        {
            foreach (VisualElement element in _instance)
            {
                if (element is ISettingOrder)
                {
                    (element as ISettingOrder).setOrderSettings(orders);
                }
            }
        }



    }
}
