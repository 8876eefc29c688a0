/*
 * Wraps a UniteSubscriptionOrderItem so it can be bound to the UI, copying Key, Name and State in
 * and back out. Each property setter goes through SetProperty, so listeners such as
 * UniteSubscriptionsViewModel hear every edit. Availability and Delivery live only on this object
 * and are never copied into or out of the order item.
 */
using System.ComponentModel;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client
{
    public class UniteSubscriptionOrderItemViewModel : ViewModelBase
    {
        string name = "";
        string key = "";
        bool? state = null;
        bool? availability = null;
        bool? delivery = null;

        public UniteSubscriptionOrderItemViewModel() : base()
        { }
        /// <summary>
        /// Copies only Key, Name and State, so Availability and Delivery stay null.
        /// </summary>
        public UniteSubscriptionOrderItemViewModel(UniteSubscriptionOrderItem o) : this()
        {
            Key = o.Key;
            Name = o.Name;
            State = o.State;
        }

        private void UniteSubscriptionOrderItemViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        public string Key
        {
            get { return key; }
            set { SetProperty(ref key, value); }
        }
        public bool? State 
        {
            get { return state; }
            set { SetProperty(ref state, value); }
        }
        public bool? Availability
        {
            get { return availability; }
            set { SetProperty(ref availability, value); }
        }
        public bool? Delivery
        {
            get { return delivery; }
            set { SetProperty(ref delivery, value); }
        }

        /// <summary>
        /// Returns a new order item carrying Name, Key and State; a null State is copied as null.
        /// </summary>
        public UniteSubscriptionOrderItem MakeOrderItem()
        {
            return new UniteSubscriptionOrderItem()
            {
                Name = this.Name,
                Key = this.Key,
                State = this.State,
            };
        }
    }
}
