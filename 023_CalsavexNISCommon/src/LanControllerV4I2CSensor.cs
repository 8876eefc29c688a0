/*
 * Analog sensor input of the controller, built like the other analog inputs: one constructor
 * attaches a multiplier calculation, and the named one sets 20/25/30/35 thresholds. High and low
 * alarm log types come before the base list.
 */
using System;
using Logs.Enum;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4I2CSensor : AnalogInput
    {
        

        public LanControllerV4I2CSensor()
        {
        }

        public LanControllerV4I2CSensor (double temperature)
        {
           // The argument named temperature is used as the multiplier of the calculation.
           SetCalculationOutputAlgorithmLK4 ( new LanControllerV4SimpleMultiplier ( temperature ) );
        }

        public LanControllerV4I2CSensor(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
            Min = 20;
            Low = 25;
            High = 30;
            Max = 35;
        }
      
        /// <summary>
        /// Jakie log'i alarmowe mozliwe sa do przypisania do zdarzen dla tego obiektu.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var logList = new List<LogType>()
                                  {
                                      LogType.AlarmHigh,
                                      LogType.AlarmLow
                                  };
                // The base types are appended after the two alarm types, so the order is
                // AlarmHigh, AlarmLow, then the base ones.
                logList.AddRange(base.PossibleLogTypes);
                return logList;
            }
        }
    }
}
