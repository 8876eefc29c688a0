/*
 * Builds a FORCE_OPEN_DOOR frame: two password bytes, a flag of 0x01, then the same door bit sent
 * twice.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Forces open the door with the given doorNb parameter
    /// </summary>
    internal sealed class FORCE_OPEN_DOOR : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.FORCE_OPEN_DOOR; } }

        protected override byte[] Data
        {
            get
            {
                byte doorbyte = 0;
                // Doors 1 to 4 map to bits 7, 5, 3 and 1, every second bit from the top, so door 3
                // gives 0x08. Any other DoorNb leaves 0x00, so no door bit is set.
                switch (DoorNb)
                {
                    case 1:
                        doorbyte = (byte)0x80;
                        break;

                    case 2:
                        doorbyte = (byte)0x20;
                        break;

                    case 3:
                        doorbyte = (byte)0x08;
                        break;

                    case 4:
                        doorbyte = (byte)0x02;
                        break;
                }
                return new byte[] { (byte)Password, (byte)(Password >> 8), 0x01, doorbyte, doorbyte };
            }
        }

        /// <summary>
        /// Gets or sets the door number that is subject to this commend
        /// </summary>
        public int DoorNb { get; private set; }

        public FORCE_OPEN_DOOR(int addr, int doorNb, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            // DoorNb must be assigned before MakeFrame because Data switches on it.
            DoorNb = doorNb;
            MakeFrame();
        }
    }
}
