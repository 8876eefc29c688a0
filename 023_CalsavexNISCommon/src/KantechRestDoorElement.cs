/*
 * Shows a door as an icon from the KantechRestDoor image set, picked in RedrawAction from the
 * alarm, reader-enabled, open-too-long, closed and locked states. DelayTime is a user-editable
 * value that ObtainOrder copies into temporary-unlock orders. DevChanged accepts only
 * KantechRestDoor updates for the same held object.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{ 
	[System.Serializable()]
	public class KantechRestDoorElement : AlarmableElement,IImages
    {
        /// <summary>
        /// Starting value of DelayTime, 10.
        /// </summary>
        private double delayTime = 10;

        public KantechRestDoorElement()
        {
            ImagePath = "KantechRestDoor\\";
            ImageFolder = "Default";
        }
        public KantechRestDoorElement(Door door) : this()
        {
            appObject = door;
        }

        public override void DevChanged(AppObject ob)
        {
            var device = ob as KantechRestDoor;
            if (device != null && _AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }

        /// <summary>
        /// The setter stores the value as given; it is not checked here.
        /// </summary>
        [UserPropertyNumeric("DelayTime", 1, 255, 1, null)]
        public double DelayTime
        {
            get 
            { 
                return delayTime; 
            }
            set
            {
                delayTime = value;
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("openLock", "open_lock.png");
            bitmapEntries.Add("openUnlock", "open_unlock.png");
            bitmapEntries.Add("openTooLong");
            bitmapEntries.Add("disabled");
            bitmapEntries.Add("closeLock", "closed_lock.png");
            bitmapEntries.Add("closeUnlock", "closed_unlock.png");
        }
        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        {
            get
            {
                return ObtainImage("closeUnlock");
            }
        }
        /// <summary>
        /// The first match wins: alarm, then a disabled reader, then open too long, then the closed
        /// and locked combinations. The closed-and-unlocked case falls through to NormalImage,
        /// which is closed_unlock.png. For example, an enabled, open, locked door shows
        /// open_lock.png.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
                return;
            }
            if (!HasActive(State.readerEnabled))
            {
                SetImageSourceAsync(ObtainImage("disabled"));
                return;
            }
            if (HasActive(State.openToLong))
            {
                SetImageSourceAsync(ObtainImage("openTooLong"));
                return;
            }
            if (!HasActive(State.closed) && HasActive(State.locked))
            {
                SetImageSourceAsync(ObtainImage("openLock"));
                return;
            }
            if (!HasActive(State.closed) && !HasActive(State.locked))
            {
                SetImageSourceAsync(ObtainImage("openUnlock"));
                return;
            }
            if (HasActive(State.closed) && HasActive(State.locked))
            {
                SetImageSourceAsync(ObtainImage("closeLock"));
                return;
            }
            SetImageSourceAsync(NormalImage);
        }
        /// <summary>
        /// Takes the base order and, for unlockTemp only, sets its value to DelayTime. This relies
        /// on the base returning a NumericOrder for that kind; for example, DelayTime 10 gives an
        /// unlock order carrying 10.
        /// </summary>
        public override Order ObtainOrder(OrderKind kindOfOrder)
        {           
            Order order = base.ObtainOrder(kindOfOrder);
            if (kindOfOrder == OrderKind.unlockTemp)
            {
                (order as NumericOrder).Value = DelayTime;
            }
            return order;
        }
    }
}
