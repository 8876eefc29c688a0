/*
 * Draws an Integra door as one picture chosen by state priority from the IntegraDoor path in the
 * Default folder, with the closed picture as the fallback.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class IntegraDoorElement : AlarmableElement, IImages
    {
		public IntegraDoorElement()
			: base()
		{
			ImagePath = "IntegraDoor\\";
			ImageFolder = "Default";
		}

		public IntegraDoorElement(IntegraDoor door)
			: this()
		{
			// The door supplies the active states read by RedrawAction.
			appObject = door;
		}

		protected override void InitImages()
		{
			bitmapEntries.Add("noCom");
			bitmapEntries.Add("alarm");
			bitmapEntries.Add("open");
			bitmapEntries.Add("openTooLong");
			bitmapEntries.Add("close", "closed.png");
			bitmapEntries.Add("cardAccess");
		}

		protected override BitmapImage NormalImage
		{
			get
			{
				return ObtainImage("close");
			}
		}

		protected override void RedrawAction()
		{
			if (HasActive(State.openToLong))
			{
				SetImageSourceAsync(ObtainImage("openTooLong"));
			}
			else if (!HasActive(State.closed))
			{
				// Unlike the plain door, this tests closed without checking possible states, so a
				// door that never reports closed shows open unless open-too-long is active.
				SetImageSourceAsync(ObtainImage("open"));
			}
			else if (HasActive(State.accessGranted))
			{
				SetImageSourceAsync(ObtainImage("cardAccess"));
			}
			else
			{
				SetImageSourceAsync(NormalImage);
			}
		}
	}
}
