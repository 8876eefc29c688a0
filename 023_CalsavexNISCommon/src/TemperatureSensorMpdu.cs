using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// TemperatureSensor Analog input class
    /// </summary>
    [Serializable]
    public class TemperatureSensorMpdu : AnalogInput
    { 
        /// <summary>
        /// Parameterless constructor for XML serialization.
        /// </summary>
        public TemperatureSensorMpdu() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="multiplier">Value</param>
        public TemperatureSensorMpdu(double multiplier) : base()
        {
            // Readings go through a single multiplier, for example 0.5 turns 50 into 25.
            SetCalculationOutputAlgorithmMPDU(new SimpleMultiplierMPDU(multiplier));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Temperature sensor name</param>
        /// <param name="nb">Temperature sensor Nb</param>
        /// <param name="parentId">Temperature sensor parent</param>
        public TemperatureSensorMpdu(string name, int nb, long parentId) : base(name, nb, parentId)
        {
            // Default thresholds rise Min 20, Low 25, High 30, Max 35.
            Min = 20;
            Low = 25;
            High = 30;
            Max = 35;
        }

        /// <summary>
        /// Return all available log types
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Connect and disconnect logs match the -60 handling in MPDUSocket.
                List<LogType> possibleState = new List<LogType>
                (
                    new[]
                    {
                        LogType.INPUT_CONNECT,
                        LogType.INPUT_DISCONNECT,
                    }
                );
                possibleState.AddRange(base.PossibleLogTypes);

                return possibleState;
            }
        }
        
    }
}
