/*
 * A serializable record of one I/O device input read from JSON. The JSON constructor copies event
 * number, area number, negation and object id, turning a missing event or area number into 0.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class VaryaIODeviceInput : IComparable
	{
		public string OID { get; set; }
		public VaryaIODeviceInput()
		{
		}

		public string ParentDeviceType { get; set; }
		public int ParentDeviceNumber { get; set; }
		public int EventNumber { get; set; }
		public int AreaNumber { get; set; }
		public int Negation { get; set; }

		public VaryaIODeviceInput(VaryaJSONInputIODevice jsonIODevice)
		{
			EventNumber = jsonIODevice.EventNumber.HasValue ? jsonIODevice.EventNumber.Value : 0;
			AreaNumber = jsonIODevice.AreaNumber.HasValue ? jsonIODevice.AreaNumber.Value : 0;
			Negation = jsonIODevice.Negation;
			OID = jsonIODevice.ObjectId;
		}
		public int CompareTo(object obj)
		{
			return 1;
		}
	}
}
