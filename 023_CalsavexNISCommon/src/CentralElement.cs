/*
 * A map element for a central unit that chooses its image from active states by priority and keeps
 * per-kind order settings. RedrawAction checks alarm first, then damage or sabotage, then, for
 * Galaxy objects only, access-denied and technical-alarm states. The order settings list is filled
 * lazily from PossibleOrders. Incoming orders update matching settings by Kind, and lookups return
 * the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CentralElement : AlarmableElement, IImages, ISettingOrder
    {
        public CentralElement()
        {
            ImagePath = "Central\\";
            ImageFolder = @"Default";
        }

        public CentralElement(CommonSystem central)
            : this()
        {
            this.appObject = central;
        }

        /// <summary>
        /// Earlier branches win: an active alarm shows the alarm image even with damage active, and
        /// access-denied reuses the damage image.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage) || HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if ( appObject is Galaxy && HasActive(State.accessDenied))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (appObject is Galaxy && HasActive(State.techAlarm))
            {
                SetImageSourceAsync(ObtainImage("techAlarm"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
        /// <summary>
        /// Registers the five image names the redraw looks up.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("techAlarm");
        }

        protected List<Order> settingOrders;

        /// <summary>
        /// On first read a null list is filled from PossibleOrders; setting null makes the next
        /// read fill it again.
        /// </summary>
        [UserPropertyOrderSettings("Orders settings")]
        public List<Order> SettingOrder
        {
            get
            {
                if (settingOrders == null)
                {
                    settingOrders = this.PossibleOrders;
                }
                return settingOrders;
            }
            set
            {
                settingOrders = value;
            }
        }
        /// <summary>
        /// Matches by Kind only; with duplicate kinds the first one in the list wins.
        /// </summary>
        private Order getFromSettingOrders(Order order)
        {
            return (from xx in SettingOrder
                    where xx.Kind == order.Kind
                    select xx).FirstOrDefault();
        }
        /// <summary>
        /// Incoming orders with no matching Kind are skipped.
        /// </summary>
        public void setOrderSettings(List<Order> orders)
        {
            for (int i = 0; i < orders.Count; i++)
            {

                var x = getFromSettingOrders(orders[i]);
                if (x != null)
                {
                    setOrder(x, orders[i]);
                }
            }
        }
        /// <summary>
        /// Copies the PIN prefix fields only when both orders are PinRequiredOrder; any other pair
        /// is left as it is.
        /// </summary>
        private void setOrder(Order settingOrder, Order Order)
        {


            if (settingOrder is PinRequiredOrder && Order is PinRequiredOrder)
            {
                PinRequiredOrder xx = (settingOrder as PinRequiredOrder);
                PinRequiredOrder zz = (Order as PinRequiredOrder);

                xx.CodeWithPrefixIsDeclared = zz.CodeWithPrefixIsDeclared;
                xx.CodeWithPrefixIsRequired = zz.CodeWithPrefixIsRequired;
                xx.CodeWithPrefix = zz.CodeWithPrefix;
            }
        }

        /// <summary>
        /// Returns the first setting order with the same Kind as o, or null.
        /// </summary>
        public Order getSettingOrder(Order o)
        {
            var tmpOrder = (from xx in SettingOrder
                            where xx.Kind == o.Kind
                            select xx).FirstOrDefault();

            return tmpOrder;
        }
        /// <summary>
        /// Looks up the settings list rather than the possible orders, so edits from
        /// setOrderSettings are what callers get.
        /// </summary>
        public override Order ObtainOrder(OrderKind kindOfOrder)
        {
            return (from x in SettingOrder
                    where x.Kind == kindOfOrder
                    select x).FirstOrDefault();

        }
    }
}
