/*
 * Builds the program-card payload under command byte 0x01, with no password bytes: a leading 2,
 * eight zero bytes, then 1 for YES and 0 for any other value.
 */
using System;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class SET_PROGRAM_CARD : VALBEBEX_COMMAND_FRAME_BASE
    {
        private YES_NO _yn;
        protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.SET_PROGRAM_CARD;
        protected override Byte[] Data => new byte[] { 2, 0, 0, 0, 0, 0, 0, 0, 0, (byte)(_yn == YES_NO.YES ? 1 : 0) };

        public SET_PROGRAM_CARD(int addr, YES_NO yn, bool readByte, int pass = 65535) : base(addr, readByte, pass)
        {
            _yn = yn;

            MakeFrame();
        }
    }
}
