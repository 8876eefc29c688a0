/*
 * Carries whether digital zoom is on, as a public mutable field.
 */
#region USING

using System;

#endregion USING

namespace Quasaren.Common.Base.Events
{
	#region NESTED

	public class DigitalZoomEventArgs : EventArgs
	{
		public bool enabled;

		public DigitalZoomEventArgs(bool enabled)
		{
			this.enabled = enabled;
		}
	}

	#endregion NESTED
}
