/*
 * Piecewise linear conversion. The constructor turns each pair of neighbouring points into a
 * Function. GetOutputValue picks the segment that ends at the first point at or beyond the input
 * and evaluates that segment's line.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    // list of functions for calculation Y value in each point
    [System.Serializable]
    public class LinearFunctions : BaseCalculateOutputValue
    {
        /// <summary>
        /// Множество линейных функций задающих зависимость выходного значения от входного
        /// </summary>
        public List<Function> Functions { get; set; }

        /// <summary>
        /// Точки, задающие зависимость выходного значения от входного
        /// </summary>
        public List<PointD> Points { get; set; }

        public LinearFunctions() {}

        public LinearFunctions(List<PointD> pointsCoordinates)
        {
            Points = pointsCoordinates;

            InitializeFunctions();
        }

        Function GetFunction(PointD p1, PointD p2)
        {
            // Two neighbouring points with equal X give an infinite or NaN slope, because double
            // division does not throw.
            double a = (p2.Y - p1.Y) / (p2.X - p1.X);
            double b = p1.Y - a * p1.X;

            return new Function(a, b);
        }
        
        void GetFunctions()
        {
            for (int i = 0; i < Points.Count - 1; i++)
            {
                Functions.Add(GetFunction(Points[i], Points[i + 1]));
            }
        }
        
        void InitializeFunctions()
        {
            Functions = new List<Function>();

            GetFunctions();
        }

        /// <summary>
        /// The search expects Points in ascending X. Inputs below the first point use segment 0 and
        /// inputs above the last use the final segment, so the outer lines extrapolate. Example:
        /// with points (0,0), (10,100), (20,150), x = 15 skips 10 and stops at 20, giving index 1.
        /// </summary>
        int GetFunctionIndex(double x)
        {
            int index = 0;
            for (int i = 1; i < Points.Count; i++)
            {
                index = i - 1;

                if (x <= Points[i].X)
                    return index;
            }

            return index;
        }
        
        public override double GetOutputValue(double value)
        {
            int index = GetFunctionIndex(value);

            // In that example segment 1 has a = 5 and b = 50, so 15 gives 125. Fewer than two
            // points leave Functions empty, and this indexer then throws.
            return Functions[index].GetYValue(value);
        }        
    }
}
