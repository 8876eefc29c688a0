using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Set the door lock delay of the door with the given doorNb parameter
    /// </summary>
    internal sealed class SET_DOOR_LOCK_DELAY : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_DOOR_LOCK_DELAY; } }

        private IValbeBexSettableDoor Door { get; set; }

        /// <summary>
        /// The delay is cut to one byte, so values above 255 wrap around.
        /// </summary>
        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)Door.Nb, (byte)Door.DoorLockDelay }; } }

        public SET_DOOR_LOCK_DELAY(int addr, IValbeBexSettableDoor door, bool readByte, int pass = 0xffff) : base(addr, readByte, pass) { Door = door; MakeFrame(); }
    }
}
