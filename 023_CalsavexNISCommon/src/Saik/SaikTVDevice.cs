/*
 * A SAIK device created for TV_SIGNAL_DEVICE items; it keeps SaikDevice behaviour except that it
 * offers no orders.
 */
using System;
using System.Collections.Generic;
using Logs.Enum;
using Utilities;
using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
	/// <summary>
	/// Saik TV element
	/// </summary>
	[Serializable]
	public class SaikTVDevice : SaikDevice
	{
		[System.Xml.Serialization.XmlIgnore]
		[IgnorePropertyOnComparasion]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				// The empty list replaces the inherited orders, so no command can be issued on
				// this device.
				return new List<Order>();
			}
		}

		public SaikTVDevice()
		{
		}

		public SaikTVDevice(string name
			, long parentId, SaikJsonDeviceItem it) : base(name,
			parentId, it)
		{
		}
	}
}
