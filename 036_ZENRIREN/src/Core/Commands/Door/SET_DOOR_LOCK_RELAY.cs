using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Sets the lock associated relay for the door with the given doorNb parameter
    /// </summary>
    internal sealed class SET_DOOR_LOCK_RELAY : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_DOOR_LOCK_RELAY; } }

        private IValbeBexSettableDoor Door { get; set; }

        /// <summary>
        /// Relay n is sent as bit n-1, so relay 3 becomes 0x04. A relay number of 0 or below gives
        /// a shift outside 0 to 7.
        /// </summary>
        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)Door.Nb, (byte)(1 << (Door.DoorLockRelayNb - 1)) }; } }

        public SET_DOOR_LOCK_RELAY(int addr, IValbeBexSettableDoor door, bool readByte, int pass = 0xffff) : base(addr, readByte, pass) { Door = door; MakeFrame(); }
    }
}
