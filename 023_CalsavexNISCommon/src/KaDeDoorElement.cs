/*
 * Door element derived from the Kantech door. It chooses its image from the alarm, open-too-long,
 * closed and locked states, and answers a temporary-unlock order itself.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class KaDeDoorElement : KantechDoorElement
    {
        public KaDeDoorElement() { }

        public KaDeDoorElement(Door door) : base(door) { }

        protected override void RedrawAction()
        {
            // Alarm is checked first, so an alarmed door shows the alarm image whatever its open
            // or lock state.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.openToLong))
            {
                SetImageSourceAsync(ObtainImage("openTooLong"));
            }
            else if (!HasActive(State.closed) && HasActive(State.locked) )
            {
                SetImageSourceAsync(ObtainImage("openLock"));
            }
            else if (!HasActive(State.closed) && !HasActive(State.locked))
            {
                SetImageSourceAsync(ObtainImage("openUnlock"));
            }
            else if (HasActive(State.closed) && HasActive(State.locked))
            {
                SetImageSourceAsync(ObtainImage("closeLock"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
        /// <summary>
        /// A temporary unlock yields a plain Order of that kind; every other kind is left to
        /// KantechDoorElement.
        /// </summary>
        public override Common.Order ObtainOrder(OrderKind kindOfOrder)
        {
            switch (kindOfOrder)
            {
                
                case OrderKind.unlockTemp:
                    return new Order(OrderKind.unlockTemp);                

                default:
                    return base.ObtainOrder(kindOfOrder);
            }
        }
    }
}
