/*
 * Analog input whose parameterless constructor scales readings by 0.1, so a raw 235 becomes 23.5.
 * The named constructor only sets the thresholds 1 to 4.
 */
using System;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class TemperatureSensor : AnalogInput
    {
        public TemperatureSensor() 
        {
            SetCalculationOutputAlgorithm(new SimpleMultiplier(0.1));
        }

        public TemperatureSensor(string name, int nb, long parentId) : base(name, nb, parentId) 
        {
            Min = 1;
            Low = 2;
            High = 3;
            Max = 4;
        }
    }
}
