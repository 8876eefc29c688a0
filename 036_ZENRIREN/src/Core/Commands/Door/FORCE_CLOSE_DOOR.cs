/*
 * Builds a frame under the FORCE_OPEN_DOOR command byte with a flag byte of 0x00 and a door mask
 * that clears one door's bit, sent twice. FORCE_OPEN_DOOR builds the same layout with a flag of
 * 0x01 and the set bit.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Door
{
    /// <summary>
    /// Switches off the door with the given doorNb parameter
    /// </summary>
    internal sealed class FORCE_CLOSE_DOOR : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.FORCE_OPEN_DOOR; } }

        protected override byte[] Data
        {
            get
            {
                byte doorbyte = 0;
                // Each mask is the bitwise complement of the FORCE_OPEN_DOOR bit for the same
                // door; for example, door 1 gives 0x7F, which is ~0x80. A DoorNb outside 1 to 4
                // leaves the byte at zero.
                switch (DoorNb)
                {
                    case 1:
                        doorbyte = (byte)0x7F;
                        break;

                    case 2:
                        doorbyte = (byte)0xDF;
                        break;

                    case 3:
                        doorbyte = (byte)0xF7;
                        break;

                    case 4:
                        doorbyte = (byte)0xFD;
                        break;
                }
                return new byte[] { (byte)Password, (byte)(Password >> 8), 0x00, doorbyte, doorbyte };
            }
        }

        /// <summary>
        /// Gets or sets the door number that is subject to this commend
        /// </summary>
        public int DoorNb { get; private set; }

        public FORCE_CLOSE_DOOR(int addr, int doorNb, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            // DoorNb is set before MakeFrame because Data reads it.
            DoorNb = doorNb;
            MakeFrame();
        }
    }
}
