/*
 * Analog input of a LANController. The multiplier constructor sets only a SimpleMultiplier
 * algorithm. The named constructor sets only the Min, Low, High and Max thresholds, to 1, 2, 3 and
 * 4.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LANControllerAnalogInput : AnalogInput
    {
        public LANControllerAnalogInput() {}

        public LANControllerAnalogInput(double multiplier)
        {
            SetCalculationOutputAlgorithm(new SimpleMultiplier(multiplier));
        }

        public LANControllerAnalogInput(string name, int nb, long parentId) : base(name, nb, parentId)
        {
            Min = 1;
            Low = 2;
            High = 3;
            Max = 4;
        }
    }
}
