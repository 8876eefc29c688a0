/*
 * Binds a visual panel element to one device object and keeps it in step with packets from the
 * server. State and trouble packets are applied only when their id matches the bound object's Id.
 * A state packet updates the object's state table, redraws, and for display and measure elements
 * reports a change of the noLicense state. Orders, event visibility and password checks come from
 * the bound object and user restrictions, or, once SetSynopticBoardMode has run, from the flags it
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using DorsaTor.Essential;

using Seldelor.Utilities.Bindable;

using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.DeviceTrouble;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DeviceElement : VisualElement, IPassword
    {
        /// <summary>
        /// The bound device; null until assigned, and the members below test it before
        /// dereferencing it.
        /// </summary>
        protected AppObject appObject;

        /// <summary>
        /// Raised by OnNewState for one packet and cleared after the license callback runs, so it
        /// is false between calls.
        /// </summary>
        private bool isLicenseChanged = false;
        public DeviceElement() : base()
        {
        }

        public DeviceElement(bool generateId) : base(generateId)
        {
        }

        [CheckPropertyChange]
        public AppObject _AppObject
        {
            get { return appObject; }
            set
            {
                // When SetProperty reports a change through its bool result, the newly bound
                // object refreshes its string states; a null value skips that refresh.
                if (SetProperty(ref appObject, value, "_AppObject"))
                {
                    if (appObject != null)
                    {
                        appObject.UpdateStringStates();
                    }
                }
            }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            base.Init(initParameters);
        }

        public List<Calsavex.NIS.Common.Order> LOrders { get; set; }

        public virtual void OnNewState(StateChangePacket packet)
        {
            if (appObject != null && appObject.Id == packet.AppObId)
            {
                // The license check must run before the state is written below, because it
                // compares the packet value with the value still stored for noLicense.
                isLicenseChanged = CheckIfLicenseChanged(packet);
                appObject.States[packet.NewState] = packet.Value;
                // Redraw first so the element shows the new state; then, if the noLicense value
                // changed, notify the concrete display or measure element and clear the flag for
                // the next packet.
                Redraw();
                if (isLicenseChanged)
                {
                    SetLicenseToDisplayElement();
                    isLicenseChanged = false;
                }
            }
        }

        public virtual void OnNewTrouble(TroublePacket packet)
        {
            if (appObject != null && appObject.Id == packet.id)
            {
                // The packet applies itself to the device through the IDeviceTrouble view of the
                // bound object.
                packet.HandleDevice(appObject as IDeviceTrouble);
            }
        }

        /// <summary>
        /// True only for DisplayElement or MeasureElement instances, when the packet targets the
        /// noLicense state and carries a value that differs from the one stored now.
        /// </summary>
        private bool CheckIfLicenseChanged(StateChangePacket packet)
        {
            bool result = false;
            if (this is DisplayElement || this is MeasureElement)
            {
                if (packet.NewState == State.noLicense && packet.Value != appObject.States[State.noLicense])
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Dispatches to LicenseChanged on the concrete subclass; any other element type does
        /// nothing here.
        /// </summary>
        private void SetLicenseToDisplayElement()
        {
            if (this is DisplayElement)
            {
                var display = this as DisplayElement;
                if (display != null)
                {
                    display.LicenseChanged();
                   
                }
            }
            else if (this is MeasureElement)
            {
                var measure = this as MeasureElement;
                if (measure != null)
                {
                    measure.LicenseChanged();
                }
            }
            
        }

        /// <summary>
        /// False when no device is bound; otherwise defers to the device's own HasActive for the
        /// given state.
        /// </summary>
        protected bool HasActive(State state)
        {
            if (appObject == null)
            {
                return false;
            }
            return appObject.HasActive(state);
        }

        protected virtual void ImageBackground_MouseDown(object ob, MouseButtonEventArgs ea)
        {
            // Only a left press outside edit mode opens the popup, so clicks while the panel is
            // being edited do not trigger it.
            if (ea.LeftButton == MouseButtonState.Pressed && !editedShownPanel.InEditMode)
            {
                Calsavex.NIS.Common.ClientSide.ClientMethods.ShowPopup.Invoke(this, canvas);
            }
        }

        /// <summary>
        /// Both branches derive the same vertical scale from the configured element size; only the
        /// width ratio differs. With VisualElementSize 30, the description branch gives (30 / 1.5)
        /// * 30 = 600 and the other gives 30 / 30 = 1.
        /// </summary>
        protected override void SetDefaultScale()
        {
            if (Calsavex.NIS.Common.ClientSide.ClientSide.Instance.DescriptionEnabledByDefault)
            {
                originalScaleY =
                    Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize/
                    Calsavex.NIS.Common.ClientSide.Visualization.DEFAULT_HEIGHT;
                relativeWidthToHeight =
                (Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize/1.5)*
                Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize;
                return;
            }
            originalScaleY =
                Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize/
                Calsavex.NIS.Common.ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight =
                (Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize)/
                Calsavex.NIS.Common.ClientSide.ClientSide.Instance.VisualElementSize;
        }

        [System.Xml.Serialization.XmlIgnore]
        public virtual List<Order> PossibleOrders
        {
            get
            {
                // A fresh list is built on every read, so callers can add or remove entries
                // without touching the device's own order list; with no bound device it is empty.
                List<Order> possibleOrders = new List<Order>();
                if (appObject != null)
                {
                    possibleOrders.AddRange(appObject.PossibleOrders);
                }
                return possibleOrders;
            }
        }

        public virtual Order ObtainOrder(OrderKind kindOfOrder)
        {
            // Returns the first possible order of the given kind, or the default when none matches
            // or no device is bound.
            return PossibleOrders.FirstOrDefault(x => x.Kind == kindOfOrder);
        }

        public virtual void DevChanged(AppObject ob)
        {

        }
        public virtual void ValueChanged(AppObject ob)
        {
        }

        public virtual bool ElementIsOwnedOfDevice(AppObject ob)
        {
            // Ownership is decided by matching Id, not by object identity; with no bound device
            // the answer is false.
            return ((appObject != null) && (ob.Id == appObject.Id));
        }

        public bool PasswordRequired { get; set; }

        public override string ToString()
        {
            if (appObject == null)
            {
                return base.ToString();
            }
            return appObject.ToString();
        }

        public override string TranslatedTypeName
        {
            get
            {
                if (appObject != null)
                {
                    // Strips trailing digits from the device's text, so "Zone12" becomes "Zone"
                    // and numbered instances share one type name.
                    return appObject.ToString().TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
                }
                return base.TranslatedTypeName;
            }
        }

        /// <summary>
        /// Synoptic board flags. Once SetSynopticBoardMode sets isSynopticBoardMode, nothing in
        /// this class clears it, and the stored flags then override restrictions in OrderKinds,
        /// IsPasswordRequired and ShowEvents.
        /// </summary>
        bool isSynopticBoardMode;
        bool synopticBoardPasswordRequired;
        bool synopticBoardShowOrders;
        bool synopticBoardShowEvents;

        internal void SetSynopticBoardMode(bool isPasswordRequired, bool isOrdersEnabled, bool isShowEventsHidden)
        {
            isSynopticBoardMode = true;
            synopticBoardPasswordRequired = isPasswordRequired;
            synopticBoardShowOrders = isOrdersEnabled;
            // The third argument is inverted here: isShowEventsHidden true stores false.
            synopticBoardShowEvents = !isShowEventsHidden;
        }

        [System.Xml.Serialization.XmlIgnore]
		public List<OrderKind> OrderKinds { 
			get {
                // In synoptic mode the kinds come straight from PossibleOrders, or are empty when
                // orders are disabled. Otherwise the first OrderKinds restriction supplies the
                // list, and without one the list is empty.
                if (isSynopticBoardMode)
                {
                    if (synopticBoardShowOrders)
                    {
                        return PossibleOrders.Select(x => x.Kind).ToList();
                    }
                    return new List<OrderKind>();
                }
                var orderKindsRestriction = ObtainRestrictions().FirstOrDefault(x => x.Type == RestrictionType.OrderKinds);
				if(orderKindsRestriction != null)
					return (orderKindsRestriction.Value as List<OrderKind>);
				return new List<OrderKind>();
			}
        }

        protected override bool IsPasswordRequired
        {
            get
            {
                // Synoptic mode replaces the inherited password rule with the stored flag.
                if (isSynopticBoardMode)
                {
                    return synopticBoardPasswordRequired;
                }
                return base.IsPasswordRequired;
            }
        }

        public bool ShowEvents {
            get
            {
                if (isSynopticBoardMode)
                {
                    return synopticBoardShowEvents;
                }
                // Events are shown unless a restriction of type IsShowEventsHidden exists.
                return !ObtainRestrictions().Exists(x => x.Type == RestrictionType.IsShowEventsHidden);
            }
        }
    }
}
