/*
 * Serializable read request for one block of consecutive registers on a slave unit, holding the
 * start address, the count, and the slave and register types.
 */
using System;
using Torlaren.Integrations.Polon.Common;

namespace Calsavex.NIS.Common.P6000.Slaves
{
    [Serializable]
    public class SystemSlaveRegistersToRead
    {
        public ushort StartAddress;
        public byte RegistersNb;
        public bool FirstLog;

        public SlaveTypes SlaveType { get; set; }
        public ushort SlaveUnitId { get; set; }
        public Polon6000RegisterType RegisterType { get; set; }

        public SystemSlaveRegistersToRead()
        {
        }

        public SystemSlaveRegistersToRead(ushort slaveUnitId, ushort startAddress, byte registersNb, Polon6000RegisterType registerType, SlaveTypes slaveTypes)
        {
            this.StartAddress = startAddress;
            this.RegistersNb = registersNb;
            this.SlaveUnitId = slaveUnitId;
            // FirstLog starts true here but false through the empty constructor.
            this.FirstLog = true;
            this.RegisterType = registerType;
            this.SlaveType = slaveTypes;
        }

        public override string ToString()
        {
            // For example, StartAddress 10 and RegistersNb 3 give "[ Start adres:10 registers:3
            // ]".
            return string.Format("[ Start adres:{0} registers:{1} ]", StartAddress, RegistersNb);
        }
    }
}
