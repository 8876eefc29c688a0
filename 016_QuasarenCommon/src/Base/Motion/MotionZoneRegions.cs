/*
 * Defines motion region shapes and their binary form. MotionRegion writes one type byte and
 * reports Size 1; MotionRect appends X, Y, Width and Height as four 16-bit values scaled from the
 * 0..1 range, 9 bytes in all. MotionRegion.Create reads the type byte and returns a MotionRect
 * only for Rectangle, so a polygon is written as a bare type byte and is not read back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Quasaren.Common.Static;
using Newtonsoft.Json;

namespace Quasaren.Common.Base.Motion
{
	/// <summary>
	/// Motion Polygon
	/// </summary>
	[Serializable]
	public class MotionPolygon : MotionRegion
	{
		/// <summary>
		/// Polygon
		/// </summary>
		private List<PointF> regionPoly;

		public MotionPolygon()
		{
			regionType = MotionRegionType.Polygon;
		}

		public MotionPolygon(List<PointF> poly) : this()
		{
			regionPoly = poly;
		}

		public List<PointF> RegionPoly
		{ get { return regionPoly; } set { regionPoly = value; } }

		public override object Region
		{
			get { return regionPoly; }
		}
	}

	/// <summary>
	/// Motion Rectangle
	/// </summary>
	[Serializable]
	public class MotionRect : MotionRegion
	{
		/// <summary>
		/// Receatngle
		/// </summary>
		public RectangleF regionRect;

		public MotionRect()
		{
			regionType = MotionRegionType.Rectangle;
		}

		public MotionRect(RectangleF rect) : this()
		{
			regionRect = rect;
		}

		public RectangleF RegionRect { get { return regionRect; } set { regionRect = value; } }

		/// <summary>
		/// Returns a boxed copy of the rectangle, so changing the returned value does not alter
		/// this region.
		/// </summary>
		public override object Region
		{
			get { return regionRect; }
		}

		/// <summary>
		/// Type byte plus four two-byte values, 1 + 8 = 9, which MotionZone uses to step to the
		/// next region.
		/// </summary>
		public override int Size => base.Size + 8;

		public override byte[] ToArray()
		{
			byte[] bytesBase = base.ToArray();
			if (bytesBase != null)
			{
				var bytes = new byte[bytesBase.Length + 8];
				Array.Copy(bytesBase, bytes, bytesBase.Length);

				int offset = bytesBase.Length;

				// Each value is clamped and scaled to 0..65535, then stored through a short cast;
				// the reader casts back to ushort, so 65535 stored as -1 reads back as 65535.
				ArrayFunctions.WriteValueInt16(bytes, offset, (short)ConvertFromNormalizedFloat(regionRect.X)); offset += 2;
				ArrayFunctions.WriteValueInt16(bytes, offset, (short)ConvertFromNormalizedFloat(regionRect.Y)); offset += 2;
				ArrayFunctions.WriteValueInt16(bytes, offset, (short)ConvertFromNormalizedFloat(regionRect.Width)); offset += 2;
				ArrayFunctions.WriteValueInt16(bytes, offset, (short)ConvertFromNormalizedFloat(regionRect.Height));
				return bytes;
			}
			else
				return null;
		}

		public Boolean FromBinary(byte[] data, int offset = 0)
		{
			// The first byte must be the Rectangle type; otherwise the rectangle is left unchanged
			// and false is returned.
			if (data[offset] != (byte)MotionRegionType.Rectangle) return false;
			offset++;

			regionRect.X = ConvertToNormalizedFloat((ushort)ArrayFunctions.ReadValueInt16(data, offset)); offset += 2;
			regionRect.Y = ConvertToNormalizedFloat((ushort)ArrayFunctions.ReadValueInt16(data, offset)); offset += 2;
			regionRect.Width = ConvertToNormalizedFloat((ushort)ArrayFunctions.ReadValueInt16(data, offset)); offset += 2;
			regionRect.Height = ConvertToNormalizedFloat((ushort)ArrayFunctions.ReadValueInt16(data, offset));

			return true;
		}

		static public MotionRect Create(byte[] data, int offset = 0)
		{
			// Null data or an offset at or past the end yields null instead of an exception.
			if (data != null && data.Length - offset > 0)
			{
				MotionRect instance = new MotionRect();
				if (instance.FromBinary(data, offset))
					return instance;
			}
			return null;
		}

		/// <summary>
		/// Below 0 becomes 0 and above 1 becomes 65535; in between the product is truncated, so 0.5
		/// gives 32767.
		/// </summary>
		ushort ConvertFromNormalizedFloat(float val)
		{
			if (val < 0) return 0;
			else if (val > 1) return 65535;
			else return (ushort)(65535 * val);
		}

		float ConvertToNormalizedFloat(ushort val)
		{
			// Inverse scaling: 32767 gives about 0.499992, so a round trip keeps about 1/65535
			// precision.
			return (float)((double)val * 1 / (double)65535);

		}
	}

	/// <summary>
	/// Motion Region
	/// </summary>
	[Serializable]
	public abstract class MotionRegion
	{
		/// <summary>
		/// Subclass constructors set this; it is the first byte ToArray writes.
		/// </summary>
		protected MotionRegionType regionType = MotionRegionType.Unkown;

		public abstract object Region { get; }

		public MotionRegionType RegionType => regionType;

		protected MotionRegion()
		{

		}

		public virtual byte[] ToArray()
		{
			var bytes = new byte[1];
			bytes[0] = (byte)regionType;
			return bytes;
		}

		static public MotionRegion Create(byte[] data, int offset)
		{
			// Any type other than Rectangle, including Polygon and Bitmap, falls through to null.
			if (data != null && data.Length - offset > 0)
				switch ((MotionRegionType)data[offset])
				{
					case MotionRegionType.Rectangle:
						return MotionRect.Create(data, offset);
					case MotionRegionType.Polygon:
						break;
					case MotionRegionType.Bitmap:
						break;
				}

			return null;
		}

		public virtual int Size => 1;
	}

	/// <summary>
	/// List of motion regions
	/// </summary>
	[Serializable]
	public class MotionRegionContainer: List<MotionRegion>
	{
		
	}
}
