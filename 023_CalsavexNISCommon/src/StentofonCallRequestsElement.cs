/*
 * Text element that lists the call requests of the logged-in user's station, one request per line.
 */
using Calsavex.NIS.Common.ClientSide;
using System;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class StentofonCallRequestsElement : TextElementBase<StentofonStation>
	{
		protected override void SetCurrentText(StentofonStation station)
		{
			this.currentText = string.Join(Environment.NewLine, station.CallRequests);
		}

		public override void Init(VisualElementInitParameters initParameters)
		{
			base.Init(initParameters);
			// If the id does not resolve to a StentofonStation, the as-cast gives null and the
			// text stays unset.
			StentofonStation stentofonStation = ClientSide.ClientSide.Instance.GetCurrentAppObject(LoggedUser.Instance.StentofonStationId) as StentofonStation;
			if (stentofonStation != null)
			{
				this.SetTexts(stentofonStation);
			}
		}

		protected override void SetDefaultScale()
		{
			// Sizes the element as a box 300 wide and 220 high, relative to
			// Visualization.DEFAULT_HEIGHT.
			this.originalScaleY = 220.0 / Visualization.DEFAULT_HEIGHT;
			this.relativeWidthToHeight = 300.0 / 220.0;
		}
	}
}
