/*
 * Wraps a camera so event handlers can query its state.
 */
#region USING

using System;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.PTZ;

#endregion USING

namespace Quasaren.Common.Base.Events.Device
{
	public class CameraEventArgs : EventArgs
	{
		#region properties

		private ICamera cam;

		/// <summary>
		/// Read from the camera on each access, not captured when the event was raised.
		/// </summary>
		public bool IsRecording { get { return cam.IsRecording; } }
		/// <summary>
		/// True only when the camera implements ICameraPTZ.
		/// </summary>
		public bool IsPtzControl { get { return cam is ICameraPTZ ? true : false; } }

		#endregion properties

		#region constructor/destructor

		public CameraEventArgs(ICamera cam)
		{
			this.cam = cam;
		}

		#endregion constructor/destructor
	}
}
