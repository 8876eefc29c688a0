/*
 * Mimic element for a StentofonStation that picks its image from the station's call state.
 */
using System;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Stentofon Station elements present into the mimic
	/// </summary>
	[Serializable]
	public class StentofonStationElement : ImageDeviceElement, IImages
	{
		protected override void InitImages()
		{
			bitmapEntries.Add("noCom");
			bitmapEntries.Add("normal");
			bitmapEntries.Add("busy");
			bitmapEntries.Add("activeCall");
		}

		public StentofonStationElement()
		{
			this.ImagePath = "StentofonStation\\";
			this.ImageFolder = "Default";
		}

		public StentofonStationElement(StentofonStation stentofonStation) : this()
		{
			this.appObject = stentofonStation;
		}

		/// <summary>
		/// An active call takes precedence over busy, so a station that is both busy and in a call
		/// shows "activeCall". With neither state active it shows "normal".
		/// </summary>
		protected override void RedrawAction()
		{
			if (HasActive(State.activeCall))
			{
				this.SetImageSourceAsync(this.ObtainImage("activeCall"));
			}
			else
			{
				if (HasActive(State.busy))
				{
					this.SetImageSourceAsync(this.ObtainImage("busy"));
				}
				else
				{
					this.SetImageSourceAsync(this.ObtainImage("normal"));
				}
			}
		}
	}
}
