using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Static;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Core.Commands.Reader
{
    /// <summary>
    /// Sets how a reader authenticates
    /// </summary>
    internal sealed class SET_READER : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_READER; } }

        private IValbeBexSettableReader Reader { get; set; }

        /// <summary>
        /// Layout: password, reader number, controlled-time mode, uncontrolled-time mode, the
        /// threaten code as three BCD bytes (03 03 03 for five characters or fewer), the card count
        /// byte (the multi-card value plus one, 0 for a single card) and the first-card byte (00
        /// off, C0 first card without timeout, 30 first card every day) with 0C added for remote
        /// confirmation.
        /// </summary>
        protected override byte[] Data
        {
            get
            {
                var threatenCode = new byte[3];
                if (Reader.ThreatenCode.Length <= 5)
                    ValbeBexStaticTools.MemSet(threatenCode, 0x03);
                else
                    threatenCode = ValbeBexStaticTools.StringToBCD(3, Reader.ThreatenCode);

                int multiCard = (int)Reader.MultiCardAut;
                byte cardCount = (byte)(multiCard + (multiCard > 0 ? 1 : 0));

                byte firstCard = 0x00;
                if (Reader.FirstCardAut == FIRST_CARD_AUTHENTICATION.FirstWithoutTimeout)
                    firstCard = 0xC0;
                else if (Reader.FirstCardAut != FIRST_CARD_AUTHENTICATION.OFF)
                    firstCard = 0x30;
                if (Reader.RemoteAut)
                    firstCard |= 0x0C;

                return new byte[] {
                    (byte)Password, (byte)(Password >> 8), (byte)Reader.Nb,
                    (byte)Reader.AutModeControlTime, (byte)Reader.AutModeUnControltime,
                    threatenCode[0], threatenCode[1], threatenCode[2],
                    cardCount, firstCard
                };
            }
        }

        public SET_READER(int addr, IValbeBexSettableReader reader, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            Reader = reader;
            MakeFrame();
        }
    }
}
