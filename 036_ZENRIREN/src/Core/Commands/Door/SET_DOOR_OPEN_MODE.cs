/*
 * Builds a SET_DOOR_OPEN_MODE frame whose single payload byte after the password packs the door
 * number into the high nibble and an open-mode code into the low nibble.
 */
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Sets the door open mode of the door with the given doorNb parameter
    /// </summary>
    internal sealed class SET_DOOR_OPEN_MODE : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_DOOR_OPEN_MODE; } }

        private IValbeBexSettableDoor Door { get; set; }

        protected override byte[] Data
        {
            get
            {
                // Door.Nb goes into bits 4 to 7. The byte cast keeps only the low eight bits of
                // the shifted value, so door numbers of 16 or more lose their top bits.
                byte doorModeByte = (byte)(Door.Nb << 4);

                // Each mode ORs a fixed code into the low nibble; for example, door 2 in
                // NORMAL_MODE gives 0x20 | 0x0C = 0x2C. A mode not listed here leaves the low
                // nibble 0.
                switch (Door.OpenMode)
                {
                    case DOOR_OPEN_MODE.NORMAL_MODE:
                        doorModeByte |= 0x0C;
                        break;

                    case DOOR_OPEN_MODE.LATCH_MDOE:
                        doorModeByte |= 0x03;
                        break;

                    case DOOR_OPEN_MODE.PRESENT_CARD_NORMAL_OPEN:
                        doorModeByte |= 0x0D;
                        break;

                    case DOOR_OPEN_MODE.NORMAL_OPEN_AUTO:
                        doorModeByte |= 0x07;
                        break;
                }

                return new byte[] { (byte)Password, (byte)(Password >> 8), doorModeByte };
            }
        }

        public SET_DOOR_OPEN_MODE(int addr, IValbeBexSettableDoor door, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            Door = door;
            MakeFrame();
        }
    }
}
