/*
 * Scales a raw input by a fixed factor: GetOutputValue returns the value times Multipier.
 * TemperatureSensor uses 0.1.
 */
using System;
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// простой умножитель входного значения
    /// </summary>
    [Serializable]
    public class SimpleMultiplier : BaseCalculateOutputValue
    {
        public double Multipier { get; set; }

        public SimpleMultiplier() {}

        public SimpleMultiplier(double multiplier)
        {
            Multipier = multiplier;
        }

        public override double GetOutputValue(double value)
        {
            return value * Multipier;
        }

        /// <summary>
        /// Orders by Multipier, so 0.1 against 0.5 gives -1. Null or any other type gives 1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj != null && obj is SimpleMultiplier)
                return Multipier.CompareTo((obj as SimpleMultiplier).Multipier);
            else
                return 1;
        }
    }
}
