/*
 * Holds one output config, parsed from a 6-byte block where each byte is one field: mode, time to
 * on, time to off, on time, off time and pulse count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigOutput : IRegisterData, IData
    {
        public int ModbusRegisterAddress { get; set; }
        public PKMode_Typedef Mode { get; set; }
        /// <summary>
        /// Not set by FromArrayConfig.
        /// </summary>
        public PK_LK_Usage_Typedef LKUsage { get; set; }
        public int TimeToOn { get; set; }
        /// <summary>
        /// One-based number: register address i, set from the output's index, gives Nb i+1.
        /// </summary>
        public int Nb { get { return ModbusRegisterAddress + 1; } }
        public int TimeToOff { get; set; }
        public int TimeOn { get; set; }
        public int TimeOff { get; set; }
        public int Pulses { get; set; }

        public CDGConfigOutput()
        {
        }
        public bool FromArrayConfig(List<byte> data)
        {
            try
            {
                Mode = (PKMode_Typedef)(data.ElementAt(0));
                // Each timing field is a single byte, so its values lie in the range 0 to 255.
                TimeToOn  = data.ElementAt(1);
                TimeToOff  = data.ElementAt(2);
                TimeOn = data.ElementAt(3);
                TimeOff = data.ElementAt(4);
                Pulses = data.ElementAt(5);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
