/*
 * Mimic element for a StentofonNode; both constructors set the image path and folder before the
 * node is attached.
 */
using System;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Stentofon Node elements present into the mimic
	/// </summary>
	[Serializable]
	public class StentofonNodeElement : ImageDeviceElement, IImages
	{
		public StentofonNodeElement()
		{
			this.ImagePath = "StentofonNode\\";
			this.ImageFolder = "Default";
		}

		public StentofonNodeElement(StentofonNode stentofonNode) : this()
		{
			this.appObject = stentofonNode;
		}

		protected override void InitImages()
		{
			bitmapEntries.Add("normal");
			bitmapEntries.Add("noCom");
		}

		protected override void RedrawAction()
		{
			// Always shows "normal" whatever the node's state; "noCom" is registered but not
			// chosen here.
			this.SetImageSourceAsync(this.ObtainImage("normal"));
		}
	}
}
