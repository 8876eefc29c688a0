using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Calculate output of linear function provided
    /// based on form y = ax+b
    /// </summary>
    [Serializable]
    public class LinearFunctionsMPDU : CalculateOutputMPDU
    {
        /// <summary>
        /// List of functions
        /// </summary>
        public List<FunctionMPDU> Functions { get; set; }

        /// <summary>
        /// List of all function points which usually is serialized and saved
        /// </summary>
        public List<PointW> Points { get; set; }

        /// <summary>
        /// Default LinearFunctions constructor
        /// </summary>
        public LinearFunctionsMPDU()
        { }

        /// <summary>
        /// LinearFunctions constructor
        /// </summary>
        /// <param name="pointsCoordinates">List of all coordinates</param>
        public LinearFunctionsMPDU(List<PointW> pointsCoordinates)
        {
            // The list is kept by reference; points must be ordered by ascending X for segment
            // lookup to work.
            Points = pointsCoordinates;
            InitializeFunctions();
        }

        /// <summary>
        /// Get linear function from two input points
        /// </summary>
        /// <param name="p1">First point</param>
        /// <param name="p2">Second point</param>
        /// <returns>Returns function</returns>
        private FunctionMPDU GetFunction(PointW p1, PointW p2)
        {
            // Slope of the segment: (1,2) and (3,6) give a = 2 and b = 0. Equal X values divide by
            // zero and give infinity or NaN without throwing.
            double a = (p2.Y - p1.Y) / (p2.X - p1.X);
            double b = p1.Y - a * p1.X;
            return new FunctionMPDU(a, b);
        }

        /// <summary>
        /// Gett all available function from list of points
        /// </summary>
        private void GetFunctions()
        {
            // N points give N-1 segments; fewer than two points leave Functions empty.
            for (int i = 0; i < Points.Count - 1; i++)
            {
                Functions.Add(GetFunction(Points[i], Points[i + 1]));
            }
        }

        /// <summary>
        /// Initialize list of functions
        /// </summary>
        private void InitializeFunctions()
        {
            Functions = new List<FunctionMPDU>();
            GetFunctions();
        }

        /// <summary>
        /// Get function index based on input value
        /// </summary>
        /// <param name="x">Input value x</param>
        /// <returns>Returns function index</returns>
        private int GetFunctionIndex(double x)
        {
            // Values at or below the first segment's end use segment 0, and values past the last
            // point use the last segment, so both ends extrapolate.
            int index = 0;
            for(int i = 1; i < Points.Count; i++)
            {
                index = i - 1;
                // A value exactly on an inner point belongs to the lower segment.
                if (x <= Points[i].X)
                {
                    return index;
                }
            }

            return index;
        }

        /// <summary>
        /// Get output data
        /// </summary>
        /// <param name="value">input value</param>
        /// <returns>Return output value</returns>
        public override double GetOutputValue(double value)
        {
            int index = GetFunctionIndex(value);
            // Throws when Functions is empty, for example with fewer than two points.
            return Functions[index].GetYValue(value);
        }
    }
}
