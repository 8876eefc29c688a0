#region USING

using System;
using System.Xml.Serialization;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Static;
using Newtonsoft.Json;

#endregion USING

namespace Quasaren.Common.Base.Fisheye
{
	/// <summary>
	/// Parameters om Fisheye
	/// </summary>
	[System.Serializable]
	public struct FisheyeParameters
	{
		/// <summary>
		/// Horizontal size of video display size in pixels
		/// </summary>
		private int view_h;

		/// <summary>
		/// Vertical size of video display size in pixels
		/// </summary>
		private int view_v;

		/// <summary>
		/// X coordinate of fisheye center in pixels
		/// </summary>
		private int cx;

		/// <summary>
		/// Y coordinate of fisheye center in pixels
		/// </summary>
		private int cy;

		/// <summary>
		/// Diameter of fisheye circle in pixels
		/// </summary>
		private int diameter;

		/// <summary>
		/// Value displaying how far is camera position form the center of objective
		/// </summary>
		private int focalLength;

		/// <summary>
		/// Projection of fishEye
		/// </summary>
		private FisheyeProjection projection;

		/// <summary>
		/// Mount type of fishEye
		/// </summary>
		private int mount;

		/// <summary>
		/// Width of visible fisheye image
		/// </summary>
		public int Width
		{
			get { return view_h; }
			set { view_h = value; }
		}

		/// <summary>
		/// Height of visible fisheye image
		/// </summary>
		public int Height
		{
			get { return view_v; }
			set { view_v = value; }
		}

		/// <summary>
		/// X coordinate of fisheye center in pixels
		/// </summary>
		public int CenterX
		{
			get { return cx; }
			set { cx = value; }
		}

		/// <summary>
		/// Y coordinate of fisheye center in pixels
		/// </summary>
		public int CenterY
		{
			get { return cy; }
			set { cy = value; }
		}

		/// <summary>
		/// Diameter of fisheye circle in pixels
		/// </summary>
		public int Diameter
		{
			get { return diameter; }
			set { diameter = value; }
		}

		/// <summary>
		/// Value displaying how far is camera position form the center of objective
		/// </summary>
		public int FocalLength
		{
			get { return focalLength; }
			set { focalLength = value; }
		}

		/// <summary>
		/// Projection of fishEye
		/// </summary>
		public FisheyeProjection Projection
		{
			get { return projection; }
			set { projection = value; }
		}

		/// <summary>
		/// Mount type of fishEye
		/// </summary>
		public FisheyeMount Mount
		{
			get { return (FisheyeMount)mount; }
			set { mount = (int)value; }
		}

		[XmlIgnore]
		[JsonIgnore]
		/// <summary>
		/// Circle radious in pixels
		/// </summary>
		public double Radius
		{
			get { return diameter / 2.0; }
		}

		[XmlIgnore]
		[JsonIgnore]
		/// <summary>
		/// Fisheye focal center normalized to <0,1>
		/// </summary>
		public double FocalCenter
		{
			get
			{
				// For example a radius of 500 and focal length 100 give (500 - 100) / 500 = 0.8; a
				// zero diameter divides by zero.
				return ((Radius - focalLength) / Radius);
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Proportion of vertical and horizontal display resolution
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public double Fish_prop
		{
			// Returns NaN or infinity when the width is 0, which is why the constructors set width
			// and height.
			get { return ((double)view_v / (double)view_h); }
		}

		[XmlIgnore]
		[JsonIgnore]
		/// <summary>
		/// Normalized cx
		/// </summary>
		public double Fish_cx
		{
			get { return ((double)cx / (double)view_h); }
		}

		[XmlIgnore]
		[JsonIgnore]
		/// <summary>
		/// Normalized cy
		/// </summary>
		public double Fish_cy
		{
			get { return ((double)cy / (double)view_v); }
		}

		[XmlIgnore]
		[JsonIgnore]
		/// <summary>
		/// Normalized diameter
		/// </summary>
		public double Fish_diameter
		{
			// Normalized by height, not width.
			get { return ((double)diameter / (double)view_v); }
		}

		[XmlIgnore]
		[JsonIgnore]
		/// <summary>
		/// Polish fish_radius_x
		/// </summary>
		public double Fish_radius_x
		{
			get { return (((double)diameter / (double)view_h) / 2.0); }
		}

		[XmlIgnore]
		[JsonIgnore]
		/// <summary>
		/// Polish fish_radius_y
		/// </summary>
		public double Fish_radius_y
		{
			get { return (((double)diameter / (double)view_v) / 2.0); }
		}

		[XmlIgnore]
		[JsonIgnore]
		/// <summary>
		/// Polish fish_focal
		/// </summary>
		public double Fish_focal
		{
			get { return ((double)focalLength / this.Radius); }
		}

		public FisheyeParameters(int width, int height, int centerX, int centerY, int diameter, int focalLength)
			: this()
		{
			//default ctor sets all to 0, next just sets width and height are (oddly) crucial
			Width = width;
			Height = height;
			CenterX = centerX;
			CenterY = centerY;
			Diameter = diameter;
			FocalLength = focalLength;
		}

		public FisheyeParameters(int width, int height, int focalLength)
			: this()
		{
			//default ctor sets all to 0, next just sets width and height are (oddly) crucial
			Width = width;
			Height = height;
			// Assumes a circle centred in the frame whose diameter equals the frame height, e.g.
			// 1920x1080 gives centre 960,540 and diameter 1080.
			CenterX = width / 2;
			CenterY = height / 2;
			Diameter = height;
			FocalLength = focalLength;
		}

		public byte[] ToBinary()
		{
			return Serialize.StructureToByteArray(this);
		}

		public void FromBinary(byte[] data)
		{
			// Boxed because the helper takes a ref object; the result is assigned back to this
			// struct.
			object tmpObj = this;
			Serialize.ByteArrayToStructure(data, ref tmpObj, true);
			this = (FisheyeParameters)tmpObj;
		}
	}

	/// <summary>
	/// Position of fisheye in 3d space
	/// </summary>
	[System.Serializable]
	public class FisheyePosition : IConfigurationSave
	{
		/// <summary>
		/// Angle to value in degrees
		/// </summary>
		private const double ToDegreeFactor = 57.29577951308232;

		/// <summary>
		/// Angle rotation around Z axis in radians
		/// </summary>
		private double rotationAngle = 0;

		/// <summary>
		/// Angle between XY plane and camera view line in radians
		/// </summary>
		private double tiltAngle = 0;

		/// <summary>
		/// Maximum zoom
		/// </summary>
		public const double MAX_ZOOM = 2;

		/// <summary>
		/// Minimum zoom
		/// </summary>
		public const double MIN_ZOOM = 0.03333333333333333;

		/// <summary>
		/// Angle rotation around Z axis in radians
		/// </summary>
		public double RotationAngle
		{
			get { return rotationAngle; }
			set
			{
				// A full 2π span wraps the value around, while any narrower span clamps it to the
				// limits.
				double boundary = RotationAngleTo - RotationAngleFrom;
				const double halfturn = Math.PI * 2;

				if (boundary == halfturn)
				{
					if (value < 0)
						rotationAngle = (halfturn + Modulo(value, halfturn));
					else
						rotationAngle = Modulo(value, halfturn);
				}
				else
				{
					if (value < RotationAngleFrom)
						rotationAngle = RotationAngleFrom;
					else if (value > RotationAngleTo)
						rotationAngle = RotationAngleTo;
					else
						rotationAngle = value;
				}
			}
		}

		/// <summary>
		/// Angle rotation around Z axis in degrees
		/// </summary>
		[XmlIgnore]
		public double RotationAngleDegree
		{
			get { return RotationAngle * ToDegreeFactor; }
		}

		/// <summary>
		/// Minimum limit for rotation
		/// </summary>
		public double RotationAngleFrom { get; set; } = 0;

		/// <summary>
		/// Maximum limit for rotation
		/// </summary>
		public double RotationAngleTo { get; set; } = Math.PI*2;

		/// <summary>
		/// Angle between XY plane and camera view line in radians
		/// </summary>
		public double TiltAngle
		{
			get { return tiltAngle; }
			set
			{
				if (value < TiltAngleMin)
					tiltAngle = TiltAngleMin;
				else if (value > TiltAngleMax)
					tiltAngle = TiltAngleMax;
				else
					tiltAngle = value;

				// Reaching zero tilt at maximum zoom snaps everything back to the flat view,
				// including rotation.
				if (!IsEnabled3dView)//back to 2d view
					ResetPosition();
			}
		}//~

		/// <summary>
		/// Angle between XY plane and camera view line in degrees
		/// </summary>
		[XmlIgnore]
		public double TiltAngleDegree
		{
			get { return TiltAngle*ToDegreeFactor; }
		}

		/// <summary>
		/// Distance to camera view point in view sphere radios
		/// </summary>
		private double zoom = MAX_ZOOM;

		/// <summary>
		/// Return true if the current position means 3d view
		/// </summary>
		[XmlIgnore]
		public bool IsEnabled3dView
		{
			// The flat view is exactly maximum zoom with zero tilt; rotation does not count.
			get {if (Zoom == MAX_ZOOM && TiltAngle == 0) return false; return true; }
		}//~

		/// <summary>
		/// Distance to camera view point in view sphere radios
		/// </summary>
		public double Zoom
		{
			get { return zoom; }
			set
			{
				if (value > MAX_ZOOM)
					value = MAX_ZOOM;
				else if (value < MIN_ZOOM) 
					value = MIN_ZOOM;
				zoom = value;

				if (!IsEnabled3dView)//back to 2d view
					ResetPosition();
			}
		}//~

		/// <summary>
		/// Minimum value for tilt angle
		/// </summary>
		public double TiltAngleMin {get;set;} = 0;
		public double TiltAngleMax {get;set;} = Math.PI / 2;

		/// <summary>
		/// Reset rotation angles
		/// </summary>
		public void ResetPosition()
		{
			rotationAngle = 0;
			tiltAngle = 0;
			zoom = MAX_ZOOM;
		}

		/// <summary>
		/// Modulo function
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static double Modulo(double a, double b)
		{
			int pow = 1000000;
			// Works on integer millionths, so precision stops at 1e-6 and an argument above about
			// 2147 overflows int.
			int iA = (int)(a * pow);
			int iB = (int)(b * pow);

			return (((iA % iB) * 1.0) / pow);
		}

		/// <summary>
		/// Sums FisheyePosition
		/// </summary>
		/// <param name="a">First position</param>
		/// <param name="b">Second position</param>
		/// <returns>Result of adding</returns>
		public static FisheyePosition operator +(FisheyePosition a, FisheyePosition b)
		{
			// Each sum goes through the clamping setters, so the result stays within the default
			// limits, not the operands' limits.
			FisheyePosition c = new FisheyePosition();
			c.TiltAngle = a.TiltAngle + b.TiltAngle;
			c.RotationAngle = a.RotationAngle + b.RotationAngle;
			// Zoom is set last; if it lands on MAX_ZOOM while tilt is 0, the rotation just set is
			// reset.
			c.Zoom = a.Zoom + b.Zoom;

			return c;
		}

		/// <summary>
		/// Substrats FisheyePosition
		/// </summary>
		/// <param name="a">First position</param>
		/// <param name="b">Second position</param>
		/// <returns>Position of substracting</returns>
		public static FisheyePosition operator -(FisheyePosition a, FisheyePosition b)
		{
			FisheyePosition c = new FisheyePosition();
			c.TiltAngle = a.TiltAngle - b.TiltAngle;
			c.RotationAngle = a.RotationAngle - b.RotationAngle;
			c.Zoom = a.Zoom - b.Zoom;

			return c;
		}

		/// <summary>
		/// Checks if two positions are equal
		/// </summary>
		/// <param name="a">Fisheye position</param>
		/// <param name="b">Fisheye position</param>
		/// <returns></returns>
		public static bool Equals(FisheyePosition a, FisheyePosition b)
		{
			// Exact double comparison; values that differ by rounding count as different.
			if (a.RotationAngle != b.RotationAngle) return false;
			if (a.TiltAngle != b.TiltAngle) return false;
			if (a.Zoom != b.Zoom) return false;

			return true;
		}

		/// <summary>
		/// Presents position after converting
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format("x: {0:0.00}, y: {1:0.00}, z: {2:0.00}", this.RotationAngleDegree, this.TiltAngleDegree, this.Zoom);
		}


	}
}
