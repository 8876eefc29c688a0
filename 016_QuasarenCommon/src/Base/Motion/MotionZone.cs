/*
 * Holds a motion detection zone and converts it to and from bytes: a two-byte marker, the id byte
 * at 2, the enabled byte at 3, the eight-byte DateTime.ToBinary timestamp at 4, a two-byte region
 * count at 12, the serialized regions from 14, then a length byte and the ASCII name. FromBinary
 * mirrors ToArray and hands each region to MotionRegion.Create, stepping ahead by that region's
 * Size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasaren.Common.Static;
using Newtonsoft.Json;

namespace Quasaren.Common.Base.Motion
{
	public struct MotionZone
	{
		/// <summary>
		/// Marker checked first by FromBinary; data not starting with it is rejected.
		/// </summary>
		private static readonly int prefix = 23117;
		private static readonly int OFFSET_INDEX = 2;
		private static readonly int OFFSET_ENABLE = 3;
		private static readonly int OFFSET_TIME = 4;
		private static readonly int OFFSET_REGIONS_COUNT = 12;
		private static readonly int OFFSET_REGIONS = 14;
		private static readonly int HEADER_SIZE = OFFSET_REGIONS;

		public int id;
		public bool enabled;
		public DateTime timestamp;
		private string name;
		public List<MotionRegion> regions;

		public string Name
		{
			get
			{
				// Unnamed zones get a display name built from the zone text and the id.
				if (string.IsNullOrEmpty(name))
					return StaticTexts.text_zone + id.ToString();
				else
					return name;
			}
		}

		public byte[] ToArray()
		{
			//Load each code
			List<byte[]> bytesList = new List<byte[]>();
			// Example: two rectangles of 9 bytes each and the name "Hall" give 9 + 9 + 4 + 1 = 23,
			// so the array is 14 + 23 = 37 bytes.
			int length = 0;
			if (regions != null)
			{
				foreach (var region in regions)
				{
					var bytes = region.ToArray();
					if (bytes != null)
					{
						bytesList.Add(bytes);
						length += bytes.Length;
					}
				}
			}

			// One byte is reserved for the name length even with no name; the new array starts
			// zeroed, so a null name is written as length 0.
			if (name != null)
				length += name.Length + 1;
			else
				length += 1;

			//Create byte array
			var result = new byte[HEADER_SIZE + length];

			ArrayFunctions.WriteValueInt16(result, 0, (short) prefix);
			// Only the low byte of id is stored, so 300 is read back as 44.
			result[OFFSET_INDEX] = (byte) id;
			result[OFFSET_ENABLE] = (byte) (enabled ? 1 : 0);
			ArrayFunctions.WriteValue(result, OFFSET_TIME, timestamp.ToBinary(), 8);
			ArrayFunctions.WriteValueInt16(result, OFFSET_REGIONS_COUNT, (short)bytesList.Count);

			//Copy each code
			int offset = OFFSET_REGIONS;
			foreach (var bytes in bytesList)
			{
				Array.Copy(bytes, 0, result, offset, bytes.Length);
				offset += bytes.Length;
			}

			if (name != null)
			{
				byte len = (byte)name.Length;
				result[offset++] = len;
				Array.Copy(System.Text.Encoding.ASCII.GetBytes(name), 0, result, offset, len);
			}


			return result;
		}

		public int FromBinary(byte[] data, int offset = 0)
		{
			int startoffset = offset;
			var prefixVal = ArrayFunctions.ReadValueInt16(data, startoffset);
			// A return of 0 tells Create the data is not a zone.
			if (prefixVal != prefix)
				return 0;

			offset = startoffset + OFFSET_INDEX;
			id = data[offset];

			offset = startoffset + OFFSET_ENABLE;
			enabled = (data[offset] == 1 ? true : false);

			offset = startoffset + OFFSET_TIME;
			var msTime = ArrayFunctions.ReadValue(data, offset, 8);
			timestamp = DateTime.FromBinary(msTime);

			offset = startoffset + OFFSET_REGIONS_COUNT;
			int codesCount = ArrayFunctions.ReadValueInt16(data, offset);

			offset = startoffset + OFFSET_REGIONS;
			if (codesCount > 0)
			{
				// Parsed regions are appended to any list already present, and the count check
				// below includes those earlier entries.
				if (regions == null) regions = new List<MotionRegion>();
				while (true)
				{
					// Create returns null for any type other than Rectangle, so reading stops
					// when it meets one.
					var codeObj = MotionRegion.Create(data, offset);
					if (codeObj == null)
						break;
					offset += codeObj.Size;

					if (codeObj.RegionType == MotionRegionType.Unkown)
						break;
					else
						regions.Add(codeObj);

					if (regions.Count >= codesCount)
						break;
				}

			}

			// The name is optional: it is read only when bytes remain after the regions and the
			// stated length fits in the array.
			if (offset < data.Length)
			{
				byte len = data[offset++];
				if (len > 0 && offset + len <= data.Length)
				{
					name = System.Text.Encoding.ASCII.GetString(data, offset, len);
				}
			}

			return offset - startoffset;
		}

		static public MotionZone Create(byte[] data, int offset = 0)
		{
			MotionZone instance = new MotionZone();
			// On a marker mismatch a default zone is returned: id 0, disabled, no regions and no
			// name.
			if (instance.FromBinary(data, offset) > 0)
				return instance;
			else
				return new MotionZone();
		}

		public override string ToString()
		{
			return string.Format("enable:{0}, id:{1}, timestamp:{2}", enabled, id, timestamp);
		}
	}
}
