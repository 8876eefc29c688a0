/*
 * Packages carry state changes for zones and partitions: an abstract base holds the number and a
 * flag, and each subclass adds its own status, all set once in the constructor and read-only to
 * outside code.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public abstract class ChangeStatePackage
    {
        /// <summary>
        /// Номер Zone/Partition
        /// </summary>
        public int Number { get; protected set; }
        /// <summary>
        /// Only the zone package sets this; partition packages leave it at the default false.
        /// </summary>
        public bool Val { get; protected set; }
    }


    public class ZoneChangeStatePackage : ChangeStatePackage
    {
        public ZoneStatus State { get; private set; }
        public ZoneChangeStatePackage(int zoneNb, bool val, ZoneStatus state)
            : base()
        {
            Val = val;
            this.State = state;
            this.Number = zoneNb;
        }
    }

    public class PartitionChangeStatePackage : ChangeStatePackage
    {
        /// <summary>
        /// The number doubles as the partition number, as the base comment notes.
        /// </summary>
        public PartitionChangeStatePackage(int partitionNb, DetailPartitionStatus status)
            : base()
        {
            DetailStatus = status;
            this.Number = partitionNb;
        }

        public DetailPartitionStatus DetailStatus { get; private set; }
    }
}
