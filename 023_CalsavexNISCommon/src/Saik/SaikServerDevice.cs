/*
 * A SAIK device for OMNIMASTER and TOUCH_SCREEN items; it behaves like SaikDevice except that it
 * offers no orders.
 */
using System;
using System.Collections.Generic;
using Translation;
using Logs.Enum;
using Utilities;
using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
	/// <summary>
	/// Saik Server device element
	/// </summary>
	[Serializable]
	public class SaikServerDevice : SaikDevice
	{
		[System.Xml.Serialization.XmlIgnore]
		[IgnorePropertyOnComparasion]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				// The empty list replaces the inherited orders, so no command can be issued on
				// these device types.
				return new List<Order>();
			}
		}

		public SaikServerDevice()
		{
		}

		public SaikServerDevice(string name
			, long parentId, SaikJsonDeviceItem it) : base(name,
			parentId, it)
		{
		}
	}
}
