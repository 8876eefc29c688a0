/*
 * A straight line f(x) = ax + b stored as two public fields. LinearFunctions builds one of these
 * for each pair of neighbouring points and evaluates it.
 */
using System;
namespace Calsavex.NIS.Common
{
    //f(x) = ax + b
    [Serializable]
    public struct Function
    {
        public double a;
        public double b;
        
        public Function(double slope, double intercept)
        {
            a = slope;
            b = intercept;
        }

        /// <summary>
        /// Расчитывает значение по OY
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double GetYValue(double x)
        {
            // Example: a = 2, b = 1 and x = 3 give 7.
            return a * x + b;
        }

        public override string ToString()
        {
            return string.Format("f(x) = {0}x + {1}", a, b);
        }
    }
}
