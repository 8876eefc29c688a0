/*
 * Builds a SET_DOOR_SWITCH frame for a door's exit button: two password bytes, the door number,
 * then a type byte. The type byte is 0x10 when ButtonType is NO and 0x00 for any other value.
 */
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Sets the exit button associated with the door with the given doorNb parameter
    /// </summary>
    internal sealed class SET_EXIT_BUTTON : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_DOOR_SWITCH; } }

        private IValbeBexSettableDoor Door { get; set; }

        protected override byte[] Data
        {
            get
            {
                // For example, door 1 with an NO button gives data Plow, Phigh, 0x01, 0x10.
                int doorType1 = Door.ButtonType == NO_NC.NO ? 0x10 : 0x00;
                return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)Door.Nb, (byte)doorType1 };
            }
        }

        public SET_EXIT_BUTTON(int addr, IValbeBexSettableDoor door, bool readByte, int pass = 0xffff, bool hasSchedule = true)
            : base(addr, readByte, pass)
        {
            Door = door;
            MakeFrame();
        }
    }
}
