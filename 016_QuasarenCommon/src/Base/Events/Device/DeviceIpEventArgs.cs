/*
 * Wraps an IP device for event handlers and exposes it read-only; it does not derive from
 * EventArgs.
 */
#region USING

using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;

#endregion USING

namespace Quasaren.Common.Base.Events.Device
{
	public class DeviceIPEventArgs
	{
		public DeviceIPEventArgs(IDeviceIP dev)
		{
			this.dev = dev;
		}

		#region properties

		/// <summary>
		/// Protected so derived types can replace the device after construction.
		/// </summary>
		protected IDeviceIP dev;

		public IDeviceIP Device
		{
			get
			{
				return dev;
			}
		}

		#endregion properties
	}
}
