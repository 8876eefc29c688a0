/*
 * Models a temperature analog input with preset alarm thresholds and two rounding log types placed
 * in front of the inherited ones.
 */
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class TemperatureI2CMpdu : AnalogInput
    {
        public TemperatureI2CMpdu()
        {
        }

        public TemperatureI2CMpdu(double temperature)
        {
            // The given temperature becomes the factor of a simple multiplier used as the output
            // calculation.
            SetCalculationOutputAlgorithmMPDU(new SimpleMultiplierMPDU(temperature));
        }

        public TemperatureI2CMpdu(string name, int nb, long parentId) : base(name, nb, parentId)
        {
            // The thresholds rise in steps of 5: Min 20, Low 25, High 30, Max 35.
            Min = 20;
            Low = 25;
            High = 30;
            Max = 35;
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>
                {
                    LogType.LowerRounding,
                    LogType.UpperRounding
                };

                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
    }
}
