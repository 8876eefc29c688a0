/*
 * Describes a block of registers to read from one slave unit: a start address and a count held in
 * a byte, so a block holds at most 255 registers.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CDGSlaveRegistersToRead
    {
        public ushort StartAddress;
        public byte RegistersNb;

        public ushort SlaveUnitId { get; set; }

        public CDGSlaveRegistersToRead(ushort slaveUnitId, ushort startAddress, byte registersNb)
        {
            StartAddress = startAddress;
            RegistersNb = registersNb;
            SlaveUnitId = slaveUnitId;
        }

        public CDGSlaveRegistersToRead()
        {
        }

        /// <summary>
        /// Unit 1, address 100 and 10 registers give "[ SlaveUnit:1 StartAdress:100
        /// RegistersNumber:10]".
        /// </summary>
        public override string ToString()
        {
            return String.Format("[ SlaveUnit:{0} StartAdress:{1} RegistersNumber:{2}]", SlaveUnitId, StartAddress,
                RegistersNb);
        }
    }
}
