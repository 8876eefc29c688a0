/*
 * Builds an OPEN_DOOR frame of two password bytes followed by one door bit. It uses the same bit
 * table as FORCE_OPEN_DOOR but sends no flag byte and does not repeat the door byte.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Opens the door with the given doorNb parameter
    /// </summary>
    internal class OPEN_DOOR : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.OPEN_DOOR; } }

        protected override byte[] Data
        {
            get
            {
                byte doorbyte = 0;
                // For example, door 2 yields data Plow, Phigh, 0x20. A DoorNb outside 1 to 4 sends
                // 0x00.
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
                return new byte[] { (byte)Password, (byte)(Password >> 8), doorbyte };
            }
        }

        /// <summary>
        /// Gets or sets the door number that is subject to this commend
        /// </summary>
        public int DoorNb { get; private set; }

        public OPEN_DOOR(int addr, int doorNb, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            DoorNb = doorNb;
            MakeFrame();
        }
    }
}
