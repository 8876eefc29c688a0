/*
 * Builds a SET_DOOR_MODE_INPUT frame from a settable door: two password bytes, then the door
 * number, magnet type and door open timeout, each cast to one byte. The door is stored before
 * MakeFrame because Data reads its properties.
 */
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Sets the door lock input of the door with the given doorNb parameter
    /// </summary>
    internal sealed class SET_DOOR_INPUT : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_DOOR_MODE_INPUT; } }

        private IValbeBexSettableDoor Door { get; set; }

        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)Door.Nb, (byte)Door.MagnetType, (byte)Door.DoorOpenTimeout }; } }

        public SET_DOOR_INPUT(int addr, IValbeBexSettableDoor door, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            Door = door;
            MakeFrame();
        }
    }
}
