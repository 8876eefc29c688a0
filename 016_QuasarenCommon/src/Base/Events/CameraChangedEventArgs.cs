/*
 * Event payload with no data; handlers learn only that the event fired.
 */
#region USING

using System;

#endregion USING

namespace Quasaren.Common.Base.Events
{
	public class CameraChangedEventArgs : EventArgs
	{
		#region properties

		#endregion properties

		#region constructor/destructor

		#endregion constructor/destructor
	}
}
