/*
 * Analog controller input that keeps a raw reading; one constructor attaches a multiplier
 * calculation, and another sets default thresholds.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4AnalogInput : AnalogInput
    {
        public double RawValue { get; set; }

        public LanControllerV4AnalogInput()
        {
        }

        public LanControllerV4AnalogInput (double multiplier)
        {
           SetCalculationOutputAlgorithmLK4 ( new LanControllerV4SimpleMultiplier ( multiplier ) );
        }

        public LanControllerV4AnalogInput(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
            // Runs after the base constructor, so each named input starts with thresholds ordered
            // 20 < 25 < 30 < 35.
            Min = 20;
            Low = 25;
            High = 30;
            Max = 35;
        }
    }
}
