using System;


namespace QUASARENCommon.PTZ
{

	/// <summary>
	/// This static class provides all calculation required for ptz with x , y on video widget
	/// </summary>
	public static class GeometricCalculator
	{
		public static double CalculatePTZAxis(double PositionOnAxis, double AxisLength, double MinValue = 0)
		{
			double LastPTZPositon = 0;
			int HalfAxisLength = (int)Math.Round(AxisLength / 2);

			// Maps the position around the axis centre, e.g. axis 640 and position 480 give
			// (480-320)/320 = 0.5.
			LastPTZPositon = (PositionOnAxis - HalfAxisLength) / HalfAxisLength;


			if (LastPTZPositon < -1)
			{
				LastPTZPositon = -1;
			}
			else if (LastPTZPositon > 1)
			{
				LastPTZPositon = 1;
			}
			// Dead zone: with MinValue 0.1, position 330 gives 0.03125, so 0 is returned.
			if (MinValue > 0 && (Math.Abs(LastPTZPositon) < MinValue))
			{
				return 0;
			}
			return LastPTZPositon;
		}
	}
}
