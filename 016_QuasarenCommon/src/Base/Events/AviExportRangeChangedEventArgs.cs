/*
 * Carries the start and end of an export time range to event handlers; both are fixed in the
 * constructor and their order is not checked.
 */
#region USING

using System;

#endregion USING

namespace Quasaren.Common.Base.Events
{
	public class AviExportRangeChangedEventArgs : EventArgs
	{
		#region properties

		public DateTime TimeFrom { get; private set; }
		public DateTime TimeTo { get; private set; }

		#endregion properties

		#region constructor/destructor

		public AviExportRangeChangedEventArgs(DateTime _timeFrom, DateTime _timeTo)
		{
			TimeFrom = _timeFrom;
			TimeTo = _timeTo;
		}

		#endregion constructor/destructor
	}
}
