using System;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// // y = ax + b FUNCTION MPDU STRUCT
    /// </summary>
    [Serializable]
    public struct FunctionMPDU
    {
        /// <summary>
        /// Constatnts original name is a
        /// </summary>
        public double a;

        /// <summary>
        /// Constatnts original name is b
        /// </summary>
        public double b;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="slope">Slope (a)</param>
        /// <param name="intercept">Intercept (b)</param>
        public FunctionMPDU(double slope, double intercept)
        {
            // Slope and intercept of y = a x + b.
            a = slope;
            b = intercept;
        }

        /// <summary>
        /// Get Y value based on input x value
        /// </summary>
        /// <param name="x">Input x value</param>
        /// <returns>Returns y value</returns>
        public double GetYValue(double x)
        {
            // With a = 2 and b = 1, x = 3 gives 7.
            return (a * x + b);
        }

        /// <summary>
        /// Simple function used for displaying all information in formated string
        /// </summary>
        /// <returns>Formated string with all details</returns>
        public override string ToString()
        {
            return String.Format("f(x) = {0}x + {1}", a, b);
        }
    }
}
