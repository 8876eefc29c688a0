/*
 * Builds the 22-byte payload that carries one card's data and its index, sent under command byte
 * 0xBC. The constructor stores the card and index before it builds the frame.
 */
using System;
using ZENRIREN.Core.Entities;
using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Static;

namespace ZENRIREN.Core.Commands.Card
{
    internal sealed class ADD_MODIFY_CARD : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.ADD_MODIFY_CARD;

        private CardData ValbeBexCardData { get; set; }
        private int Index { get; set; }

        protected override Byte[] Data
        {
            get
            {
                var pinCode = ValbeBexStaticTools.ToBcd(ValbeBexCardData.PinCode, 4);
                var dateEnd = ValbeBexStaticTools.ToBcd(ValbeBexCardData.DateTimeEnd, 4);

                // The layout is: the password's low byte and then its next byte; a constant 3; the
                // index as three little-endian bytes (70000 becomes 0x70, 0x11, 0x01); the card
                // number as five big-endian bytes; three card fields; the end-date BCD bytes in
                // reverse index order; a constant 0x32; and pin BCD bytes 2 down to 0, so pin byte
                // 3 is never sent.
                return new byte[] {
                    (Byte)Password, (Byte)(Password >> 8),
                    3,
                    (Byte)(Index),(Byte)(Index >> 8), (Byte)(Index >> 16),
                    (Byte)(ValbeBexCardData.CardNumber >> 32),(Byte)(ValbeBexCardData.CardNumber >> 24),(Byte)(ValbeBexCardData.CardNumber >> 16), (Byte)(ValbeBexCardData.CardNumber >> 8), (Byte)(ValbeBexCardData.CardNumber),
                    ValbeBexCardData.AccessGroupIndex, ValbeBexCardData.FirstCard, ValbeBexCardData.CanExpire,
                    dateEnd[3], dateEnd[2],dateEnd[1], dateEnd[0],
                    0x32,
                    pinCode[2], pinCode[1], pinCode[0]
                };
            }
        }

        public ADD_MODIFY_CARD(int addr, int nCard, CardData cardData, bool readByte, int pass=65535) : base(addr, readByte, pass)
        {
            ValbeBexCardData = cardData;
            Index = nCard;
            MakeFrame();
        }
    }

}
