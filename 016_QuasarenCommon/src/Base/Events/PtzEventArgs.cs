/*
 * Carries whether PTZ control is enabled as a public field.
 */
#region USING

using System;

#endregion USING

namespace Quasaren.Common.Base.Events
{
	public class PtzEventArgs : EventArgs
	{
		public bool enabled;

		public PtzEventArgs(bool enabled)
		{
			this.enabled = enabled;
		}
	}
}
