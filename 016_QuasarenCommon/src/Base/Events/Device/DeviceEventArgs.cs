/*
 * Describes a device in an event, built either from a bare name, type and id or from a device
 * object.
 */
#region USING

using System;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices;

#endregion USING

namespace Quasaren.Common.Base.Events.Device
{
	public class DeviceEventArgs : EventArgs
	{
		#region properties

		public string name;

		public DeviceType type;

		public int id;

		public IDevice Device;

		#endregion properties

		#region constructor/destructor

		public DeviceEventArgs(string name, DeviceType type, int id)
		{
			this.name = name;
			this.type = type;
			this.id = id;
		}

		/// <summary>
		/// Copies name, type and QuasarenId from the device and keeps the device itself; the other
		/// constructor leaves Device null.
		/// </summary>
		public DeviceEventArgs(IDevice dev)
		{
			name = dev.Name;
			type = dev.Type;
			id = dev.QuasarenId;
			this.Device = dev;
		}

		#endregion constructor/destructor
	}
}
