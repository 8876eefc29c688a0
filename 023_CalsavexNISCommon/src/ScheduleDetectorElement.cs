/*
 * Draws a detector built from a KaDeDetectorBase as open, alarm, armed or normal, using pictures
 * from the Detector path in the Default folder.
 */
using System;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class ScheduleDetectorElement : AlarmableElement, IImages
	{
		public ScheduleDetectorElement()
			: base()
		{
			ImagePath = "Detector\\";
			ImageFolder = "Default";
		}

		public ScheduleDetectorElement(KaDeDetectorBase detector)
			: this()
		{
			appObject = detector;
		}

		protected override void InitImages()
		{
			bitmapEntries.Add("noCom");
			bitmapEntries.Add("armed");
			bitmapEntries.Add("alarm");
			bitmapEntries.Add("open");
			bitmapEntries.Add("normal");
		}

		protected override void RedrawAction()
		{
			// Open or violation outranks alarm, so an open detector in alarm shows the open
			// picture; violation has no picture of its own and shares it.
			if (HasActive(State.open) || HasActive(State.violation))
			{
				SetImageSourceAsync(ObtainImage("open"));
			}
			else if (HasActive(State.alarm))
			{
				SetImageSourceAsync(AlarmImage);
			}
			else if (HasActive(State.armed))
			{
				SetImageSourceAsync(ObtainImage("armed"));
			}
			else
			{
				SetImageSourceAsync(NormalImage);
			}
		}
	}
}
