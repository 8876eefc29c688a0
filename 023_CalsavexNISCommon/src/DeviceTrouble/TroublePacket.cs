/*
 * Serializable message carrying a device id, an action and a trouble description, which
 * HandleDevice applies to a device's trouble cache.
 */
using System;
using Calsavex.NIS.Common.Essential;
namespace Calsavex.NIS.Common.DeviceTrouble
{
	[System.Serializable]
	public class TroublePacket
	{
		public long id { get; private set; }

		public UpdateTroubleAction action { get; private set; }

		public string description { get; private set; }

		public TroublePacket(long _id, UpdateTroubleAction _action, string _description)
		{
			id = _id;
			action = _action;
			description = _description;
		}

		/// <summary>
		/// A null device is ignored, the packet id is not checked against the device, and any other
		/// action value does nothing.
		/// </summary>
		public void HandleDevice(IDeviceTrouble device)
		{
			if (device == null)
			{
				return;
			}
			switch (action)
			{
			case UpdateTroubleAction.add:
				device.troubleCahe.setTrouble(description);
				break;
			case UpdateTroubleAction.remove:
				device.troubleCahe.unsetTrouble(description);
				break;
			case UpdateTroubleAction.clear:
				device.troubleCahe.clear();
				break;
			}
		}
	}
}
