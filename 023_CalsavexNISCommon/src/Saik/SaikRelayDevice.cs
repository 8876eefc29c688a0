/*
 * A relay-type SAIK device that keeps SaikDevice behaviour except for orders; MakeDevice creates
 * it for RELAY_DEVICE items.
 */
using System;
using System.Collections.Generic;
using Logs.Enum;
using Utilities;
using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
	/// <summary>
	/// Saik Relay device element
	/// </summary>
	[Serializable]
	public class SaikRelayDevice : SaikDevice
	{
		[System.Xml.Serialization.XmlIgnore]
		[IgnorePropertyOnComparasion]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				// The empty list replaces the orders from SaikDevice, so no command can be issued
				// on a relay device.
				return new List<Order>();
			}
		}

		public SaikRelayDevice()
		{
		}

		public SaikRelayDevice(string name
			, long parentId, SaikJsonDeviceItem it) : base(name,
			parentId, it)
		{
		}
	}
}
