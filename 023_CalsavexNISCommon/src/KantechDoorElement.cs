/*
 * Draws a Kantech door from its alarm, reader, open and lock states, and adds a configurable delay
 * to temporary-unlock orders. The delay is a user-editable property, and ObtainOrder copies it
 * into the order the base class builds.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class KantechDoorElement : AlarmableElement, IImages
	{
		/// <summary>
		/// Default delay, copied into unlockTemp orders; the setter stores any value without a
		/// range check.
		/// </summary>
		private double delayTime = 10;

		public KantechDoorElement()
			: base()
		{
			ImagePath = "KantechDoor\\";
			ImageFolder = "Default";
		}

		public KantechDoorElement(Door door)
			: this()
		{
			appObject = door;
		}

		[UserPropertyNumeric("DelayTime", 1, 255, 1)]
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

		protected override BitmapImage NormalImage
		{
			get
			{
				return ObtainImage("closeUnlock");
			}
		}

		protected override void RedrawAction()
		{
			// Priority is alarm, reader disabled, open too long, then the open/lock combinations;
			// a disabled reader therefore hides open-too-long.
			if (HasActive(State.alarm))
			{
				SetImageSourceAsync(AlarmImage);
			}
			else if (!HasActive(State.readerEnabled))
			{
				SetImageSourceAsync(ObtainImage("disabled"));
			}
			else if (HasActive(State.openToLong))
			{
				SetImageSourceAsync(ObtainImage("openTooLong"));
			}
			else if (!HasActive(State.closed) && HasActive(State.locked))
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
				// Closed and unlocked lands here, which NormalImage maps to closed_unlock.png.
				SetImageSourceAsync(NormalImage);
			}
		}

		public override Order ObtainOrder(OrderKind kindOfOrder)
		{
			var er = base.ObtainOrder(kindOfOrder);
			// Only unlockTemp orders get the delay, and the cast expects the base to return a
			// NumericOrder for that kind; other orders pass through unchanged.
			if (kindOfOrder == OrderKind.unlockTemp)
			{
				(er as NumericOrder).Value = DelayTime;
			}
			return er;
		}
	}
}
