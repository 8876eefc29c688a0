/*
 * Holds the Modbus serial settings. SetVal unpacks a packed byte: bit 0 enables Modbus, bit 1 sets
 * event erasing and bits 2 to 7 give the slave address.
 */
namespace Calsavex.NIS.Common.CDG
{
    public class CDGModbusConfig
    {
        public int Value { get; set; }
        public BaudRate_TypeDef ModbusBaudRate { get; set; }
        public Parity_TypeDef ModbusParity { get; set; }
        public bool isModbusEnable { get; set; }
        public bool EraseEvents { get; set; }
        public byte SlaveAddr { get; set; }
        public void SetVal(byte val)
        {
            Value = val;
            isModbusEnable = (Value & 0x01) == 0x01;
            EraseEvents = (Value & 0x02) == 0x02;
            int address = (Value >> 2);
            // An address field of 0 gives 0x40; for example 0x0D sets enable, clears erase and
            // gives address 3.
            if (address == 0)
                SlaveAddr = 0x40;
            else
                SlaveAddr = (byte)address;
        }

    }
}
