/*
 * Abstract image element that shows "on" while State.on is active and "off" otherwise. Its
 * appObject must be a SimpleElemWithNb, because the tooltip casts to that type to show the number.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Controls;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public abstract class OnOffElement : ImageDeviceElement, IImages
	{
		protected override void RedrawAction()
		{
			if (HasActive(State.on))
			{
				this.SetImageSourceAsync(this.ObtainImage("on"));
			}
			else
			{
				this.SetImageSourceAsync(this.ObtainImage("off"));
			}
		}

		protected override void InitImages()
		{
			bitmapEntries.Add("noCom");
			bitmapEntries.Add("on");
			bitmapEntries.Add("off");
		}

		protected override ToolTip GetToolTip()
		{
			return ZonesHelper.GetToolTip(_AppObject.Name + Environment.NewLine + Translation.Texts.Number + ": " + ((SimpleElemWithNb)appObject).Nb);
		}
	}
}
