using System;
using System.Linq;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// SimpleMultiplier class use simple multiplayer to for calculation output value
    /// </summary>
    [Serializable]
    public class SimpleMultiplierMPDU : CalculateOutputMPDU
    {
        /// <summary>
        /// SimpleMultiplier multipler value (example 0.019 00118, etc.)
        /// </summary>
        public double Multiplier { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public SimpleMultiplierMPDU()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="multiplier">Multiplier value</param>
        public SimpleMultiplierMPDU(double multiplier)
        {
            // A multiplier of 0, the default, makes every output 0.
            Multiplier = multiplier;
        }

        /// <summary>
        /// Function for calculating value by simple multiplying
        /// </summary>
        /// <param name="value">input value from device received by other CalculeOutputClusters</param>
        /// <returns>Returns calculated output value</returns>
        public override double GetOutputValue(double value)
        { 
            // For example 100 times 0.019 gives 1.9.
            return value * Multiplier;
        }

        /// <summary>
        /// CompareTo function for comparing two objects
        /// </summary>
        /// <param name="obj">input object type of SimpleMultiplier</param>
        /// <returns>Returns comparation result</returns>
        public override int CompareTo(object obj)
        {
            // Null or another type orders this object after the argument.
            if (obj != null && obj is SimpleMultiplierMPDU)
            {
                return (Multiplier.CompareTo((obj as SimpleMultiplierMPDU).Multiplier));
            }
            else
                return 1;
        }
    }
}
