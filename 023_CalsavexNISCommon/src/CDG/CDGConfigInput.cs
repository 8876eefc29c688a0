/*
 * Holds the config of one input and parses it from a 9-byte block. The first four bytes are the
 * mode, the on delay, the off delay and the logical number of the controlled output. The remaining
 * five bytes are state values, appended to ControlStates in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigInput : IRegisterData ,IData
    {
        public int ModbusRegisterAddress { get; set; }
        public LKMode_TypeDef Mode { get; set; }
        public int OnDelay { get; set; }
        /// <summary>
        /// One-based number of the input: the creator gives register address 0 to the first input,
        /// so its Nb is 1.
        /// </summary>
        public int Nb { get { return ModbusRegisterAddress + 1; } }
        public int OffDelay { get; set; }
        public int ControlPKLogNr { get; set; }
        public List<LKState_TypeDef> ControlStates { get; set; }

        public CDGConfigInput()
        {
            if (ControlStates == null)
                ControlStates = new List<LKState_TypeDef>();
        }

        public bool FromArrayConfig(List<byte> data)
        {
            try
            {
                this.Mode = (LKMode_TypeDef)(data.ElementAt(0));
                this.OnDelay = data.ElementAt(1);
                this.OffDelay = data.ElementAt(2);
                this.ControlPKLogNr = data.ElementAt(3);
                // Bytes 4 to 8 complete the 9-byte block that ConfigFromByteArray cuts; a shorter
                // list makes ElementAt throw.
                for (int i = 0; i < 5; i++)
                {
                    byte bt = data.ElementAt(4 + i);
                    this.ControlStates.Add((LKState_TypeDef)((data.ElementAt(4 + i))));
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
