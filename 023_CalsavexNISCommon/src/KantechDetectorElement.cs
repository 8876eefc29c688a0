/*
 * Draws a Kantech detector as either the alarm or the normal picture, each swapped for a monitored
 * variant while the monitored state is active.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class KantechDetectorElement : AlarmableElement, IImages
	{
		public KantechDetectorElement()
			: base()
		{
			ImagePath = "KantechDetector\\";
			ImageFolder = "Default";
		}

		public KantechDetectorElement(Detector detector)
			: this()
		{
			appObject = detector;
		}

		protected override void InitImages()
		{
			bitmapEntries.Add("noCom");
			bitmapEntries.Add("alarm");
			bitmapEntries.Add("alarmMonit", "alarm_monit.png");
			bitmapEntries.Add("bypass");
			bitmapEntries.Add("normalMonit", "normal_monit.png");
			bitmapEntries.Add("normal");
		}

		/// <summary>
		/// Used by both image properties; e.g. monitored and alarmed gives alarm_monit.png, while
		/// unmonitored and quiet gives the base class's normal image.
		/// </summary>
		bool IsMonitored { get { return HasActive(State.monitored); } }

		protected override BitmapImage NormalImage
		{
			get
			{
				if (IsMonitored == false) return base.NormalImage;
				else return ObtainImage("normalMonit");
			}
		}

		protected override BitmapImage AlarmImage
		{
			get
			{
				if (IsMonitored == false) return base.AlarmImage;
				else return ObtainImage("alarmMonit");
			}
		}

		protected override void RedrawAction()
		{
			// Only alarm is tested here; bypass and every other state draw the normal picture.
			if (HasActive(State.alarm))
			{
				SetImageSourceAsync(AlarmImage);
			}
			else
			{
				SetImageSourceAsync(NormalImage);
			}
		}
	}
}
