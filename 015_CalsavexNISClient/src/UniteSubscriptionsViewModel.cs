/*
 * Backs a dialog that lists the subscriptions of a Unite server for a UniteSubscriptionsOrder. The
 * constructor looks up the server by Order.UniteId through MessagesSender and wraps each of its
 * subscriptions in a UniteSubscriptionOrderItemViewModel. It also listens to PropertyChanged on
 * itself and on every item, so any change enables the OK button. MakeOrders writes the chosen
 * items back into Order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Collections.Specialized;

namespace Calsavex.NIS.Client
{
    class UniteSubscriptionsViewModel : ValidatableViewModelBase
    {
        public UniteSubscriptionsOrder Order;
        private bool buttonOkEnabled = false;
        public bool ButtonOkEnabled
        {
            get { return buttonOkEnabled; }
            set { SetProperty(ref buttonOkEnabled, value); }
        }

        /// <summary>
        /// Returns false when the collection is null or empty. It is computed on each read and
        /// raises no change notification of its own.
        /// </summary>
        public bool SubscriptionsExists
        {
            get
            {
                if(Subscriptions == null)
                {
                    return false;
                }
                return Subscriptions.Count > 0;
            }
        }
        private ObservableCollection<UniteSubscriptionOrderItemViewModel> subscriptions = null;
        public ObservableCollection<UniteSubscriptionOrderItemViewModel> Subscriptions
        {
            get { return subscriptions; }
            set { SetProperty(ref subscriptions, value); }
        }

        public UniteSubscriptionsViewModel(UniteSubscriptionsOrder o) : base(new Navigator())
        {
            PropertyChanged += UniteSubscriptionsViewModel_PropertyChanged;

            Order = o;
            fillSubscriptions();
            // Filling assigns Subscriptions, which raises PropertyChanged and turns the button on
            // through the handler, so it is switched off again here.
            ButtonOkEnabled = false;
        }

        /// <summary>
        /// This handler is shared by this view model and by every item. It skips ButtonOkEnabled's
        /// own notification, so setting the flag does not count as an edit.
        /// </summary>
        private void UniteSubscriptionsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ButtonOkEnabled")
            {
                ButtonOkEnabled = true;
            }
        }

        /// <summary>
        /// Replaces Order.Subscriptions rather than merging into it, and skips items whose State is
        /// null. For example, states true, null and false produce two order items.
        /// </summary>
        public void MakeOrders()
        {
            List<UniteSubscriptionOrderItem> list = new List<UniteSubscriptionOrderItem>();
            foreach(UniteSubscriptionOrderItemViewModel i in Subscriptions)
            {
                if(i.State != null)
                {
                    list.Add(i.MakeOrderItem());
                }
            }

            Order.Subscriptions = list;
        }

        /// <summary>
        /// If Order is null, or the looked-up object is not a UniteServer, the collection is left
        /// empty.
        /// </summary>
        private void fillSubscriptions()
        {
            if (Subscriptions == null)
            {
                Subscriptions = new ObservableCollection<UniteSubscriptionOrderItemViewModel>();
            }
            Subscriptions.CollectionChanged += OnChangeCol;

            if (Order != null)
            {
                UniteServer us = MessagesSender.Instance.GetAppObject(Order.UniteId) as UniteServer;
                if (us != null)
                {
                    foreach (UniteSubscriptionOrderItem s in us.Subscriptions)
                    {
                        var o = new UniteSubscriptionOrderItemViewModel(s);
                        // Any edit to an item enables the OK button.
                        o.PropertyChanged += UniteSubscriptionsViewModel_PropertyChanged;
                        Subscriptions.Add(o);
                    }
                }
            }
        }

        private void OnChangeCol(object sender, NotifyCollectionChangedEventArgs e)
        {

        }
    }
}
