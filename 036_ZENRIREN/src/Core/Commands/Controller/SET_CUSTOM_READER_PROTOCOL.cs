using ZENRIREN.Core.Entities;
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    /// <summary>
    /// Sets the card bit layout the readers decode
    /// </summary>
    internal sealed class SET_CUSTOM_READER_PROTOCOL : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_CUSTOM_READER_PROTOCOL; } }

        private CardFormat Format { get; set; }

        /// <summary>
        /// Layout: password, total bits, the three parity positions counted from the other end
        /// (position p of 26 bits is sent as 27 - p, 0 stays 0), valid bits and a zero.
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                return new byte[] {
                    (byte)Password, (byte)(Password >> 8), (byte)Format.TotalBits,
                    Mirror(Format.ParityBit1), Mirror(Format.ParityBit2), Mirror(Format.ParityBit3),
                    (byte)Format.ValidBits, 0
                };
            }
        }

        private byte Mirror(int parityBit)
        {
            return (byte)(parityBit != 0 ? Format.TotalBits - parityBit + 1 : 0);
        }

        public SET_CUSTOM_READER_PROTOCOL(int addr, CardFormat format, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            Format = format;
            MakeFrame();
        }
    }
}
