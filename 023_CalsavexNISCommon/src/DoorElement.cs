/*
 * Draws a door on the map as one picture chosen from its active states, using images under the
 * Door path in the Default folder. RedrawAction walks a fixed priority chain where the first
 * matching state wins, and NormalImage supplies the closed picture as the fallback.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class DoorElement : AlarmableElement, IImages
	{
		public DoorElement()
			: base()
		{
			ImagePath = "Door\\";
			ImageFolder = "Default";
		}

		public DoorElement(Door door)
			: this()
		{
			// The door becomes the object whose active and possible states RedrawAction reads.
			appObject = door;
		}

		protected override BitmapImage NormalImage
		{
			get
			{
				return ObtainImage("close");
			}
		}

		protected override void InitImages()
		{
			bitmapEntries.Add("noCom");
			bitmapEntries.Add("alarm");
			bitmapEntries.Add("open");
			bitmapEntries.Add("openTooLong");
			bitmapEntries.Add("unLock", "unLocked.png");
			bitmapEntries.Add("close", "closed.png");
			bitmapEntries.Add("cardAccess");
			bitmapEntries.Add("openByExitButton");
		}

		protected override void RedrawAction()
		{
			// Alarm outranks every other state, so an alarmed door that is also open shows the
			// alarm picture.
			if (HasActive(State.alarm))
			{
				SetImageSourceAsync(AlarmImage);
			}
			else if (HasActive(State.openToLong))
			{
				SetImageSourceAsync(ObtainImage("openTooLong"));
			}
			else if (appObject.PossibleStates.Contains(State.closed) && !HasActive(State.closed))
			{
				// Reached only when the door can report closed but is not closed now; doors
				// without that possible state skip to the lock check.
				SetImageSourceAsync(ObtainImage("open"));
			}
			else if (appObject.PossibleStates.Contains(State.locked) && !HasActive(State.locked))
			{
				SetImageSourceAsync(ObtainImage("unLock"));
			}
			else if (HasActive(State.accessGranted))
			{
				SetImageSourceAsync(ObtainImage("cardAccess"));
			}
			else if (HasActive(State.openByExitButton))
			{
				SetImageSourceAsync(ObtainImage("openByExitButton"));
			}
			else
			{
				SetImageSourceAsync(NormalImage);
			}
		}
	}
}
