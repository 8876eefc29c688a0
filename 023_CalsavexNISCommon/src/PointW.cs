using System;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// PointW class which hold all mathematics informations about one point
    /// </summary>
    [Serializable]
    public struct PointW
    {
        /// <summary>
        /// X value
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y Value
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// PointW constructor witch can be called to initialize PointW struct elements
        /// </summary>
        /// <param name="_x">x value</param>
        /// <param name="_y">y value</param>
        public PointW(double _x, double _y) : this()
        {
            // this() is needed so a struct with auto-properties is fully assigned before they are
            // set.
            X = _x;
            Y = _y;
        }

        /// <summary>
        /// Simple function used for displaying all PointW informations
        /// </summary>
        /// <returns>returns output string</returns>
        public override string ToString()
        {
            // Uses the current culture, so decimals may print with a comma.
            return String.Format("({0},{1})", X, Y);
        }
    }
}
