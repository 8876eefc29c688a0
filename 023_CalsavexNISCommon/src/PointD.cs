/*
 * Mutable pair of double coordinates used as the breakpoints of LinearFunctions.
 */
using System;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public struct PointD
    {
        public double X { get; set; }
        public double Y { get; set; }

        /// <summary>
        /// Chaining to this() lets older C# versions assign auto-properties inside a struct
        /// constructor.
        /// </summary>
        public PointD(double _x, double _y) : this()
        {
            X = _x;
            Y = _y;
        }

        public override string ToString()
        {
            return string.Format("({0},{1})", X, Y); 
        }
    }
}
