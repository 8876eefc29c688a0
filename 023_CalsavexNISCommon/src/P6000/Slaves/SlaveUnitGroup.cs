/*
 * Serializable record of one slave unit: its id, its slave type and whether it is the main unit.
 * The constructor treats a unit as not main unless isMain is passed as true.
 */
using System;
using Torlaren.Integrations.Polon.Common;

namespace Calsavex.NIS.Common.P6000.Slaves
{
    [Serializable]
    public class SlaveUnitGroup
    {
        public ushort SlaveUnitId { get; set; }
        public bool isMainSlaveUnit { get; set; }
        public SlaveTypes SlaveType { get; set; }

        public SlaveUnitGroup()
        {
        }

        public SlaveUnitGroup(ushort slaveUnitId, SlaveTypes type, bool isMain = false)
        {
            this.SlaveUnitId = slaveUnitId;
            this.isMainSlaveUnit = isMain;
            this.SlaveType = type;
        }
    }
}
