/*
 * Builds a RESET_DOOR frame that carries the door's bit in both forms: the clear mask used by
 * FORCE_CLOSE_DOOR and the set bit used by FORCE_OPEN_DOOR.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Resets the door with the given doorNb parameter
    /// </summary>
    internal sealed class RESET_DOOR : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.RESET_DOOR; } }

        protected override byte[] Data
        {
            get
            {
                byte doorbyte1 = 0;
                // doorbyte1 is the set bit for the door: bit 7, 5, 3 or 1 for doors 1 to 4.
                switch (DoorNb)
                {
                    case 1:
                        doorbyte1 = (byte)0x80;
                        break;

                    case 2:
                        doorbyte1 = (byte)0x20;
                        break;

                    case 3:
                        doorbyte1 = (byte)0x08;
                        break;

                    case 4:
                        doorbyte1 = (byte)0x02;
                        break;
                }

                byte doorbyte2 = 0;
                // doorbyte2 is the complement of doorbyte1, so each pair sums to 0xFF; for
                // example, door 3 gives 0x08 and 0xF7. A DoorNb outside 1 to 4 leaves both bytes
                // at 0.
                switch (DoorNb)
                {
                    case 1:
                        doorbyte2 = (byte)0x7F;
                        break;

                    case 2:
                        doorbyte2 = (byte)0xDF;
                        break;

                    case 3:
                        doorbyte2 = (byte)0xF7;
                        break;

                    case 4:
                        doorbyte2 = (byte)0xFD;
                        break;
                }

                // The complement mask is sent first and the set bit second, the reverse of the
                // order they are computed in; door 3 gives Plow, Phigh, 0xF7, 0x08.
                return new byte[] { (byte)Password, (byte)(Password >> 8), doorbyte2, doorbyte1 };
            }
        }

        /// <summary>
        /// Gets or sets the door number that is subject to this commend
        /// </summary>
        public int DoorNb { get; private set; }

        public RESET_DOOR(int addr, int doorNb, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            DoorNb = doorNb;
            MakeFrame();
        }
    }
}
