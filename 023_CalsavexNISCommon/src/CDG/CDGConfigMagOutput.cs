/*
 * Holds the magnet-output config and parses its 5-byte block. The block is a state byte, then the
 * delay and the pulse as big-endian 16-bit values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigMagOutput : IRegisterData, IData
    {
        public int ModbusRegisterAddress { get; set; }
        /// <summary>
        /// One-based number; the creator gives this output the address one past the last ordinary
        /// output.
        /// </summary>
        public int Nb { get { return ModbusRegisterAddress + 1; } }
        public CDGConfigMagOutputState State { get; set; }
        public int Delay { get; set; }
        public int Pulse { get; set; }

        public CDGConfigMagOutput()
        {
        }
        public bool FromArrayConfig(List<byte> data)
        {
            try
            {
                this.State = (CDGConfigMagOutputState)(data.ElementAt(0));
                // The high byte comes first: bytes 0x01 and 0x2C give 256 + 44 = 300.
                Delay = ((data.ElementAt(1) << 8) + data.ElementAt(2));
                Pulse = ((data.ElementAt(3) << 8) + data.ElementAt(4));
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
